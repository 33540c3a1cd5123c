/*
 * Validates a patient that is complete except for at most one broken field per case, and checks
 * that the errors name exactly that field, or none.
 */
using System;
using System.IO;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Validators;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.Entities.Tests
{
    public class cPatientValidatorTests
    {
        /// <summary>
        /// The path is set in the static constructor so it is in place before any test of the class
        /// builds a validator.
        /// </summary>
        static cPatientValidatorTests()
        {
            // The texts the build lays beside the tests, where first run puts them for the program.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
        }

        [Theory]
        [InlineData(null)]
        [InlineData("FirstName")]
        [InlineData("Gender")]
        [InlineData("DateOfBirth")]
        public void Validate_RefusesTheMissingOrWrongField(string ptBrokenField)
        {
            var loPatient = new cPatient { FirstName = "Anna", LastName = "Muster", Gender = eGender.Female, DateOfBirth = new LocalDate(1980, 5, 17) };
            if (ptBrokenField == "FirstName") loPatient.FirstName = "";
            if (ptBrokenField == "Gender") loPatient.Gender = eGender.eUnknown;
            // Tomorrow's date puts the date of birth in the future.
            if (ptBrokenField == "DateOfBirth") loPatient.DateOfBirth = LocalDate.FromDateTime(DateTime.Now).PlusDays(1);

            var loResult = new cPatientValidator().Validate(loPatient);

            // The whole list of property names is compared, so an extra error on another field
            // also fails the case.
            Assert.Equal(ptBrokenField == null ? new string[0] : new[] { ptBrokenField }, loResult.Errors.Select(x => x.PropertyName).ToArray());
        }
    }
}

/*
 * FluentValidation rules for a patient: first and last name are required, the gender must be
 * known, and the date of birth must not be later than today's local date.
 */
using System;
using FluentValidation;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities.Validators
{
	public class cPatientValidator : AbstractValidator<cPatient>
	{
		public cPatientValidator()
		{
			RuleFor(obj => obj.FirstName).NotEmpty().WithMessage(MylifeTranslationDesigner.GetString("PleaseEnterAFirstnameValidation"));
			RuleFor(obj => obj.LastName).NotEmpty().WithMessage(MylifeTranslationDesigner.GetString("PleaseEnterALastnameValidation"));
			RuleFor(obj => obj.Gender).NotEqual(eGender.eUnknown).WithMessage(ErrorMessages.Gender);
			RuleFor(obj => obj.DateOfBirth).Must(DateNotInFuture).WithMessage(MylifeTranslationDesigner.GetString("BirthdateValidation"));
		}

		/// <summary>
		/// A null birthdate makes the lifted &lt;= comparison false, so the rule fails for a
		/// missing date as well as for a future one.
		/// </summary>
		private bool DateNotInFuture(LocalDate? poBirthdate)
		{
			var loNow = new LocalDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			return poBirthdate <= loNow;
		}
	}
}

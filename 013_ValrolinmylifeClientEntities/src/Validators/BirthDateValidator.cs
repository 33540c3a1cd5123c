/*
 * Checks a nullable birth date once at construction and keeps the outcome: a missing date or a
 * date after today's local date yields a translated error message. Any other date yields no
 * message and counts as valid.
 */
using System;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities.Validators
{
    public readonly struct BirthDateValidator
    {
        public bool IsValid { get; }

        public string ErrorMessage { get; }

        public BirthDateValidator(LocalDate? poBirthDate)
        {
            // Clears every auto-property backing field first, because the constructor calls an
            // instance method before both properties are assigned.
            this = default;
            ErrorMessage = GetValidationResult(poBirthDate);
            IsValid = string.IsNullOrEmpty(ErrorMessage);
        }

        private string GetValidationResult(LocalDate? poBirthDate)
        {
            if (!poBirthDate.HasValue)
            {
                return MylifeTranslation.BirthDateNullOrEmptyValidation;
            }

            // Today's local date is itself accepted. A date one day later fails.
            if (poBirthDate.Value > new LocalDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))
            {
                return MylifeTranslation.BirthdateValidation;
            }

            return string.Empty;
        }
    }
}

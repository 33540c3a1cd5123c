/*
 * Validation helpers: a localized header for any error list that exists, and a WithMessage
 * overload that formats its arguments.
 */
using System.Collections.Generic;
using FluentValidation;
using FluentValidation.Results;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	public static class cFluentValidationExtensions
	{
		public static string GetValidationErrorsHeader(this IEnumerable<ValidationFailure> pValidationResults)
		{
			// A list that is not null but empty still yields the header text.
			if (pValidationResults == null)
			{
				return string.Empty;
			}

			return MylifeTranslationDesigner.GetString("ValidationHeader");
		}

		/// <summary>
		/// Message with format arguments: {0}, {1}... are filled when the rule is built.
		/// </summary>
		public static IRuleBuilderOptions<T, TProperty> WithMessage<T, TProperty>(this IRuleBuilderOptions<T, TProperty> poRule, string ptFormat, params object[] paArguments)
		{
			return DefaultValidatorOptions.WithMessage(poRule, string.Format(ptFormat, paArguments));
		}
	}
}

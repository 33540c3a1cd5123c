using System.Collections.Generic;
using FluentValidation.Results;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	public static class cFluentValidationExtensions
	{
		public static string GetValidationErrorsHeader(this IEnumerable<ValidationFailure> pValidationResults)
		{
			// Null means never validated, so no header; an empty list still gets the header.
			if (pValidationResults == null)
			{
				return string.Empty;
			}

			return MylifeTranslationDesigner.GetString("ValidationHeader");
		}
	}
}

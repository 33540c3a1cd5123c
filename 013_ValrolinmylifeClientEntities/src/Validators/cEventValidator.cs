/*
 * Validates an event with FluentValidation: the event type must not be the Undefined value, and
 * the user comment may be at most 100 characters long.
 */
using FluentValidation;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Entities.Validators
{
	public class cEventValidator : AbstractValidator<cEvent>
	{
		/// <summary>
		/// Public and static so other code can use the same length limit as this validator.
		/// </summary>
		public static readonly int MaxNoteLength = 100;

		public cEventValidator()
		{
			RuleFor( obj => obj.EventTypeId )
				.Must(val => val != (int)Valrolin.mylife.Core.Common.eEventType.Undefined );
			RuleFor( obj => obj.UserComment.Length )
				.LessThanOrEqualTo( MaxNoteLength );
		}
	}
}

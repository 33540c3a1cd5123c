/*
 * Holds the selected range kind and optional start and end dates. TimeSpanBetween derives the span
 * from the two dates.
 */
namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    using System;
    using System.Windows;

    public class SelectedDateServiceModel : DependencyObject
    {
        private eDateRangeKind metest;

        public SelectedDateServiceModel()
        {  
        }

        /// <summary>
        /// The kind and both nullable dates are value types, so the copy shares no state with the
        /// source model.
        /// </summary>
        public SelectedDateServiceModel(SelectedDateServiceModel poModelToCopy)
        {
            SelectedKindOfDateRange = poModelToCopy.SelectedKindOfDateRange;
            DateFrom = poModelToCopy.DateFrom;
            DateTo = poModelToCopy.DateTo;
        }

        public eDateRangeKind SelectedKindOfDateRange { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public TimeSpan TimeSpanBetween
        {
            get
            {
                // Throws when either date is unset. For example, from midnight on the 1st to
                // midnight on the 8th gives seven days.
                return DateTo.Value - DateFrom.Value;
            }
        }
    }
}

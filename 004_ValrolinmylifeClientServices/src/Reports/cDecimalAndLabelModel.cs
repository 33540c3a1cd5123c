/*
 * Holds one decimal value with a main label and an optional second label for report views. Changes
 * to Value and both labels raise MvvmLight change notifications, while EventKindId is a plain
 * property without notification.
 */
using System;
using Valrolin.mylife.Core.Common;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cDecimalAndLabelModel : ViewModelBase
    {
        private Decimal mdValue;
        private String mtLabel;
        private String mtLabel2;


        /// <summary>
        /// Assigns through the properties, so each value passes through Set.
        /// </summary>
        public cDecimalAndLabelModel(String ptLabel, Decimal pdValue, String ptLabel2)
        {
            Label = ptLabel;
            Value = pdValue;
            Label2 = ptLabel2;
        }

        /// <summary>
        /// Leaves Label2 null and EventKindId at 0.
        /// </summary>
        public cDecimalAndLabelModel(String ptLabel, Decimal pdValue)
        {
            Label = ptLabel;
            Value = pdValue;
        }

        /// <summary>
        /// Because Label2 is optional, an Int32 in third position picks this overload, while a
        /// string there picks the first one.
        /// </summary>
        public cDecimalAndLabelModel(String ptLabel, Decimal pdValue, Int32 piEventKindId, String ptLabel2 = null)
        {
            Label = ptLabel;
            Value = pdValue;
            Label2 = ptLabel2;
            EventKindId = piEventKindId;
        }

        public Decimal Value
        {
            get
            {
                return mdValue;
            }
            set
            {
                // Set stores the value and raises PropertyChanged for Value only when it differs
                // from the stored field.
                Set(() => Value, ref mdValue, value);
            }
        }

        public String Label
        {
            get
            {
                return mtLabel;
            }
            set
            {
                Set(() => Label, ref mtLabel, value);
            }
        }

        public String Label2
        {
            get
            {
                return mtLabel2;
            }
            set
            {
                Set(() => Label2, ref mtLabel2, value);
            }
        }
        public Int32 EventKindId { get; set; }
    }
}

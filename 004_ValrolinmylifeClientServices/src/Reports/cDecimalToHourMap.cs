/*
 * Pairs an hour of the day with a decimal value and two labels for hourly report series. Value and
 * both labels raise MvvmLight change notifications.
 */
using System;
using NodaTime;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cDecimalToHourMap : ViewModelBase
    {
        private LocalDate mdtDate;
        private Decimal mdValue;
        private String mtLabel;
        private String mtAdditionalLabel;


        /// <summary>
        /// Value is written to its field directly, without notification, while both labels go
        /// through their setters.
        /// </summary>
        public cDecimalToHourMap(Int32 piHour, Decimal pdValue,String ptLabel, String ptAdditionalLabel)
        {
            mdValue = pdValue;
            this.Hour = piHour;
            Label = ptLabel;
            AdditionalLabel = ptAdditionalLabel;
        }

        /// <summary>
        /// Attribute: Hour
        /// </summary>
        public int Hour { get; set; }

        /// <summary>
        /// Attribute: Value
        /// </summary>
        public Decimal Value
        {
            get { return mdValue; }
            // Set raises PropertyChanged only when the new value differs from the stored one.
            set { Set(() => Value, ref mdValue, value); }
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

        public String AdditionalLabel
        {
            get
            {
                return mtAdditionalLabel;
            }
            set
            {
                Set(() => AdditionalLabel, ref mtAdditionalLabel, value);
            }
        }
    }
}

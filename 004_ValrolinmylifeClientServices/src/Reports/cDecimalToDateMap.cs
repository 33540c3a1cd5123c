/*
 * Pairs a calendar date with a decimal value and two optional labels for date-based report series.
 * Each settable property has MvvmLight notification, and DateAsDateTime gives a read-only DateTime
 * view of the date.
 */
using System;
using NodaTime;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cDecimalToDateMap : ViewModelBase
    {
        private LocalDate mdtDate;
        private Decimal mdValue;
        private String mtLabel;
        private String mtAdditionalLabel;


        /// <summary>
        /// Writes the fields directly, so no PropertyChanged is raised here, and both labels start
        /// out null.
        /// </summary>
        public cDecimalToDateMap(LocalDate pdtDate, Decimal pdValue)
        {
            mdValue = pdValue;
            mdtDate = pdtDate;
        }

        /// <summary>
        /// Attribute: Date
        /// </summary>
        public LocalDate Date
        {
            get { return mdtDate; }
            set { Set(() => Date, ref mdtDate, value); }
        }

        public DateTime DateAsDateTime
        {
            // Built on every read from Date's year, month and day at 00:00:00 with
            // DateTimeKind.Local. Setting Date raises a notification named Date only.
            get { return new DateTime(Date.Year, Date.Month, Date.Day, 0, 0, 0, DateTimeKind.Local); }
        }

        /// <summary>
        /// Attribute: Value
        /// </summary>
        public Decimal Value
        {
            get { return mdValue; }
            set { Set(() => Value, ref mdValue, value); }
        }


        public String Label
        {
            get { 
                return mtLabel;
            }
            set
            {
                Set(()=> Label, ref mtLabel,value);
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

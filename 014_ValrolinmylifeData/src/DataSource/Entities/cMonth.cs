/*
 * Holds a year and month as one serializable value that can be ordered and compared for equality.
 * It can be built from NodaTime ticks, an Instant, a DateTime or plain numbers. Every constructor
 * ends up in the (year, month) constructor. Next returns a new value and leaves this one
 * unchanged.
 */
using System;
using System.Runtime.Serialization;
using NodaTime;

namespace Valrolin.mylife.Data.DataSource.Entities
{
    [Serializable]
    [DataContract]
    public class cMonth : IComparable<cMonth>
    {
        [DataMember(Name = "piYear", IsRequired = true)]
        public int Year { get; private set; }

        [DataMember(Name = "piMonth", IsRequired = true)]
        public int Month { get; private set; }

        /// <summary>
        /// The ticks are read as Unix-epoch ticks, and the month is taken in UTC, not local time.
        /// </summary>
        public cMonth(long plNodaTimeTicks)
            : this(Instant.FromUnixTimeTicks(plNodaTimeTicks))
        {
        }

        public cMonth(Instant poInstant)
            : this(poInstant.ToDateTimeUtc())
        {
        }

        public cMonth(DateTime poDateTime)
            : this(poDateTime.Year, poDateTime.Month)
        {
        }

        /// <summary>
        /// There is no range check, so a month outside 1 to 12 is stored as given.
        /// </summary>
        public cMonth(int piYear, int piMonth)
        {
            Year = piYear;
            Month = piMonth;
        }

        /// <summary>
        /// Computes the next month from the one represented by the instance.
        /// Doesn't change the instance itself.
        /// </summary>
        /// <returns>cMonth</returns>
        public cMonth Next()
        {
            // December rolls over to January of the next year, so 12/2020 gives 1/2021.
            if (Month == 12)
                return new cMonth(Year + 1, 1);
            else
                return new cMonth(Year, Month + 1);
        }

        public static bool operator <=(cMonth poMonth1, cMonth poMonth2)
        {
            // Neither operator checks for null, so a null operand throws. Equal months satisfy
            // both <= and >=.
            return poMonth1.Year < poMonth2.Year ||
                   (poMonth1.Year == poMonth2.Year && !(poMonth1.Month > poMonth2.Month));
        }

        public static bool operator >=(cMonth poMonth1, cMonth poMonth2)
        {
            return poMonth1.Year > poMonth2.Year ||
                   (poMonth1.Year == poMonth2.Year && !(poMonth1.Month < poMonth2.Month));
        }

        int IComparable<cMonth>.CompareTo(cMonth poMonth)
        {
            // Year decides first, and month only breaks a tie, so 1/2021 sorts after 12/2020. This
            // method is reachable only through the IComparable<cMonth> interface.
            int liYearCompareResult = Year.CompareTo(poMonth.Year);
            if (liYearCompareResult == 0)
                return Month.CompareTo(poMonth.Month);
            else
                return liYearCompareResult;
        }

        public override int GetHashCode()
        {
            return Year << 4 + Month;
        }

        public override bool Equals(object poObject)
        {
            // Only Year and Month are compared, so an instance of a derived type with the same
            // values also counts as equal.
            if (poObject == null || !(poObject is cMonth)) return false;
            var lcMonth = (cMonth)poObject;
            return (lcMonth.Year == Year && lcMonth.Month == Month);
        }

        public override string ToString()
        {
            // Month comes first with no zero padding, so March 2024 prints as 3/2024.
            return Month.ToString() + @"/" + Year.ToString();
        }
    }
}

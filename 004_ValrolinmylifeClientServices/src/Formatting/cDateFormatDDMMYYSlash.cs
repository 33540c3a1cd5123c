/*
 * Formats a NodaTime LocalDate as day/month/year, with a two-digit year in the short form and four
 * digits in the long form, under the name DD/MM/YY.
 */
using NodaTime;

namespace Valrolin.mylife.Client.Services.Formatting
{
    public class cDateFormatDDMMYYSlash : IDateFormattingStrategy
    {
        public static string FormatName { get { return "DD/MM/YY"; } }
        public string Name { get { return cDateFormatDDMMYYSlash.FormatName; } }

        public string GetFormattedDateShort(LocalDate pDate)
        {
            // The backslashes make each slash a literal character instead of the culture's date
            // separator.
            return pDate.ToString("dd\\/MM\\/yy", null);
        }

        public string GetFormattedDateLong(LocalDate pDate)
        {
            return pDate.ToString("dd\\/MM\\/yyyy", null);
        }

        public string GetNameEscaped
        {
            get
            {
                return @"dd\/MM\/yy";
            }
        }
    }
}

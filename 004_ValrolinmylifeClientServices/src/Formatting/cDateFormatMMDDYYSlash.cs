/*
 * Formats a NodaTime LocalDate month first, as month/day/year, with a two-digit year for the short
 * form and four digits for the long form, under the name MM/DD/YY.
 */
using NodaTime;

namespace Valrolin.mylife.Client.Services.Formatting
{
    public class cDateFormatMMDDYYSlash : IDateFormattingStrategy
    {
        public static string FormatName { get { return "MM/DD/YY"; } }
        public string Name { get { return cDateFormatMMDDYYSlash.FormatName; } }

        public string GetFormattedDateShort(LocalDate pDate)
        {
            // The escaped slashes stay literal instead of taking the culture's date separator.
            return pDate.ToString("MM\\/dd\\/yy", null);
        }

        public string GetFormattedDateLong(LocalDate pDate)
        {
            return pDate.ToString("MM\\/dd\\/yyyy", null);
        }

        public string GetNameEscaped
        {
            get
            {
                return @"MM\/dd\/yy";
            }
        }
    }
}

/*
 * Formats a NodaTime LocalDate year first with hyphens, using a two-digit year in the short form
 * and a four-digit year in the long form, so only the long form matches the ISO 8601 calendar date
 * layout.
 */
using NodaTime;

namespace Valrolin.mylife.Client.Services.Formatting
{
    public class cDateFormatYYMMDDHyphen : IDateFormattingStrategy
    {
        public static string FormatName { get { return "YY-MM-DD"; } }

        public string Name { get { return cDateFormatYYMMDDHyphen.FormatName; } }

        public string GetFormattedDateShort(LocalDate pDate)
        {
            return pDate.ToString("yy-MM-dd", null);
        }

        public string GetFormattedDateLong(LocalDate pDate)
        {
            return pDate.ToString("yyyy-MM-dd", null);
        }

        public string GetNameEscaped
        {
            get
            {
                return @"yy-MM-dd";
            }
        }
    }
}

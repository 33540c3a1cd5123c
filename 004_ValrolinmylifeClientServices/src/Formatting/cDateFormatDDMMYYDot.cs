/*
 * Formats a NodaTime LocalDate as day, month and year joined by dots, with a two-digit year in the
 * short form and a four-digit year in the long form, under the name DD.MM.YY.
 */
using NodaTime;

namespace Valrolin.mylife.Client.Services.Formatting
{
    public class cDateFormatDDMMYYDot : IDateFormattingStrategy
    {
        public static string FormatName { get { return "DD.MM.YY"; } }
        public string Name { get { return cDateFormatDDMMYYDot.FormatName; } }

        public string GetFormattedDateShort(LocalDate pDate)
        {
            return pDate.ToString("dd.MM.yy", null);
        }

        public string GetFormattedDateLong(LocalDate pDate)
        {
            return pDate.ToString("dd.MM.yyyy", null);
        }

        public string GetNameEscaped
        {
            get
            {
                return @"dd.MM.yy";
            }
        }
    }
}

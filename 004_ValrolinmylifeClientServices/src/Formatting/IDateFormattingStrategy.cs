/*
 * Contract for a named date formatter that turns a NodaTime LocalDate into a short or long text
 * form.
 */
using NodaTime;

namespace Valrolin.mylife.Client.Services.Formatting
{
    public interface IDateFormattingStrategy
    {
        string Name { get; }

        string GetNameEscaped { get; }
        string GetFormattedDateShort(LocalDate pDate);

        string GetFormattedDateLong(LocalDate pDate);
    }
}

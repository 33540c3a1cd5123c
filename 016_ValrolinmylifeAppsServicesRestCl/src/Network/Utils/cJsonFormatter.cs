/*
 * Pretty-prints a JSON string character by character. It inserts a line break and four-space
 * indentation after opening brackets and commas and before closing brackets, and a space after
 * colons. A single flag tracks whether the scan is inside a string literal, so brackets, commas
 * and colons inside strings are copied unchanged. The input is not parsed or validated.
 * Extensions.ForEach supplies the loop that repeats the indent string.
 */
using System;
using System.Linq;
using System.Text;

namespace Valrolin.mylife.Apps.Services.RestCloud.Network.Utils
{
    internal class cJsonFormatter
    {
        const string moIndentString = "    ";

        public static string FormatJson(string poStr)
        {
            var loIndent = 0;
            var loQuoted = false;
            var loStrBuilder = new StringBuilder();

            for (var loId = 0; loId < poStr.Length; loId++)
            {
                var loChar = poStr[loId];

                switch (loChar)
                {
                    case '{':
                    case '[':
                        loStrBuilder.Append(loChar);

                        if (!loQuoted)
                        {
                            loStrBuilder.AppendLine();
                            // Depth is incremented first, so the line after an opening bracket
                            // gets one more level; going from depth 0 to 1 appends four spaces.
                            Enumerable.Range(0, ++loIndent).ForEach(loItem => loStrBuilder.Append(moIndentString));
                        }

                        break;

                    case '}':
                    case ']':

                        if (!loQuoted)
                        {
                            loStrBuilder.AppendLine();
                            // Depth is decremented before indenting, so the closing bracket lines
                            // up with the line that opened its block.
                            Enumerable.Range(0, --loIndent).ForEach(loItem => loStrBuilder.Append(moIndentString));
                        }

                        loStrBuilder.Append(loChar);

                        break;

                    case '"':

                        loStrBuilder.Append(loChar);

                        var loEscaped = false;
                        var loIndex = loId;

                        // Counts the backslashes directly before the quote. An odd count, as in
                        // \", marks the quote escaped. An even count, as in \\", means the
                        // backslashes escape each other and the quote is real.
                        while (loIndex > 0 && poStr[--loIndex] == '\\')
                            loEscaped = !loEscaped;

                        // Only unescaped quotes toggle the in-string state that every other case
                        // checks.
                        if (!loEscaped)
                            loQuoted = !loQuoted;

                        break;

                    case ',':

                        loStrBuilder.Append(loChar);

                        if (!loQuoted)
                        {
                            loStrBuilder.AppendLine();
                            // Commas keep the current depth, so each array element or object
                            // member starts a new line at the same indent.
                            Enumerable.Range(0, loIndent).ForEach(loItem => loStrBuilder.Append(moIndentString));
                        }

                        break;

                    case ':':

                        loStrBuilder.Append(loChar);

                        if (!loQuoted)
                            loStrBuilder.Append(" ");

                        break;

                    default:
                        loStrBuilder.Append(loChar);
                        break;
                }
            }

            return loStrBuilder.ToString();
        }
    }

    /// <summary>
    /// Runs the action on each item in enumeration order; FormatJson uses it to append the indent
    /// string once per level.
    /// </summary>
    internal static class Extensions
    {
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> poArray, Action<T> poAction)
        {
            foreach (var loItem in poArray)
            {
                poAction(loItem);
            }
        }

    }
}

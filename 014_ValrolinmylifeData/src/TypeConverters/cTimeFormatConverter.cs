using Valrolin.mylife.Core.Common.Time;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert eTimeFormat to int and vice versa.
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class cTimeFormatConverter
    {
        /// <summary>
        /// ToTimeFormat
        /// </summary>
        public eTimeFormat ToTimeFormat(int pValue)
        {
            // The cast never validates, so an int with no matching member still comes back as an
            // eTimeFormat value.
            return (eTimeFormat)pValue;
        }

        /// <summary>
        /// ToInt
        /// </summary>
        public int ToInt(eTimeFormat pTimeFormat)
        {
            // The stored number is the enum's underlying value, so renumbering eTimeFormat changes
            // the meaning of data already stored.
            return (int)pTimeFormat;
        }
    }
}

using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert Activities to int and vice versa.
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class eActivitiesTypeConverter : ITypeConverter
    {
        /// <summary>
        /// ToActivity
        /// </summary>
        public eActivities ToActivity(int pValue)
        {
            // The cast does not check the value, so an undefined number still reaches
            // GetTranslation.
            return (eActivities)pValue;
        }

        /// <summary>
        /// ToInt
        /// </summary>
        public int ToInt(eActivities peActivity)
        {
            // The stored number is the enum's underlying value; renumbering eActivities changes
            // the meaning of stored activities.
            return (int)peActivity;
        }

        /// <summary>
        /// GetTranslation
        /// </summary>
        public string GetTranslation(eActivities peActivity)
        {
            return cActivitiesExtensions.GetTranslation(peActivity);
        }

        /// <summary>
        /// GetTranslation
        /// </summary>
        public string GetTranslation(int piActivity)
        {
            // Converts the stored number first so both overloads share one translation path.
            return GetTranslation(this.ToActivity(piActivity));
        }
    }
}

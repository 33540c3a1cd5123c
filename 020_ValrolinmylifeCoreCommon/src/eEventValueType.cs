using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Kind of value an event type takes; stored as int with the event type.
    /// EnumEventValueType_Num marks the built-in (manufacturer) event types.
    /// </summary>
    public enum eEventValueType
    {
        Boolean = 0,
        Integer = 1,
        Double = 2,
        SelectionList = 3,
        EnumEventValueType_Num = 4
    }

    public static class cEventValueTypeExtensions
    {
        /// <summary>
        /// Only numbers can have a minimum and maximum.
        /// </summary>
        public static bool IsRangeConstraintCapable(this eEventValueType peValueType)
        {
            return peValueType == eEventValueType.Integer || peValueType == eEventValueType.Double;
        }

        /// <summary>
        /// True when the text is a number of the value type (integer or decimal).
        /// </summary>
        public static bool IsValidConstraintValue(this eEventValueType peValueType, string ptValue)
        {
            switch (peValueType)
            {
                case eEventValueType.Integer:
                    return int.TryParse(ptValue, out _);
                case eEventValueType.Double:
                    return decimal.TryParse(ptValue, out _);
                default:
                    return false;
            }
        }

        public static string GetTranslation(this eEventValueType peValueType)
        {
            switch (peValueType)
            {
                case eEventValueType.Integer:
                    return MylifeTranslationDesigner.GetString("Number");
                case eEventValueType.Double:
                    return MylifeTranslationDesigner.GetString("DecimalNumber");
                case eEventValueType.SelectionList:
                    return MylifeTranslationDesigner.GetString("Selection");
                default:
                    return MylifeTranslationDesigner.GetString(peValueType.ToString());
            }
        }
    }
}

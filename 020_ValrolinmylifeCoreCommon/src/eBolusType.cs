namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Why a bolus was given; stored as text by the event values encoder.
    /// </summary>
    public enum eBolusType
    {
        Unknown = 0,
        Meal = 1,
        Correction = 2,
        MealWithCorrection = 3
    }
}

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
        MealWithCorrection = 3,
        // A pump's standard bolus, given without a stated reason.
        Normal = 4,
        // No bolus is stored with this type; statistics leave it out of the typed-bolus counts.
        Unspecified = 5
    }
}

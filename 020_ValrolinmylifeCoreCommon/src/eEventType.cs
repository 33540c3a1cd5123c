namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Event type ids as the events carry them in EventTypeId (the ids of 004's
    /// cManufacturerEventTypes; the blood-glucose ids are 1, 2 and 27).
    /// </summary>
    public enum eEventType
    {
        Undefined = 0,
        Glucose_controlsol = 1,
        Glucose = 2,
        Bolus = 5,
        ExtendedBolus = 6,
        CombinedBolus = 7,
        Food = 8,
        PreMeal = 10,
        PostMeal = 11,
        BasalRate = 17,
        Basal = 22,
        CGM = 27
    }
}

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
        TotalDailyInsulin = 3,
        TemporaryBasal = 4,
        Bolus = 5,
        ExtendedBolus = 6,
        CombinedBolus = 7,
        Food = 8,
        Exercise = 9,
        PumpDeactivated = 12,
        PumpActivated = 13,
        Alarm = 14,
        DateChanged = 15,
        TimeChanged = 16,
        BasalRate = 17,
        Indication = 18,
        InsulinSetChange = 19,
        PrimingFinished = 20,
        Rewind = 21,
        Basal = 22,
        NeedlePriming = 24,
        CGM = 27,
        // Battery status and device information records: no importer in the tree writes these ids.
        BatteryStatus = 30,
        DeviceInformation = 31
    }
}

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Event type ids of the manufacturer event list (see cManufacturerEventTypes).
    /// </summary>
    public enum eManufacturerEventTypes
    {
        DeviceDateSet = 15,
        DeviceTimeSet = 16
    }
}

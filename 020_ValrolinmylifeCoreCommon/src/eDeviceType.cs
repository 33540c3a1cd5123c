namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Device type ids as devices and uploads carry them in DeviceTypeId (the ids of 014's
    /// cDefaultValues device type list). Generic and Xsiboo have no entry in that list.
    /// </summary>
    public enum eDeviceType
    {
        Generic = 0,
        Pump = 1,
        OmniPod = 2,
        Xsiboo = -1
    }
}

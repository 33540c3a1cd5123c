namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Omnipod setting, taken over as int from the device's settings; no member is named in the code.
    /// </summary>
    public enum eTemporaryBasalType
    {
    }

    /// <summary>
    /// Omnipod setting, taken over as int from the device's settings; no member is named in the code.
    /// </summary>
    public enum eExtendedBolusType
    {
    }
}

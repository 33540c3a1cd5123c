namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Settings service versions the pump reports (ASCII), from which on the pump has the
    /// newer settings such as the bolus and basal caps.
    /// </summary>
    public static class cQuarovoPumpServiceVersions
    {
        public const string SETTINGS_SERVICE_VERSION151 = "01.05.01";
        public const string SETTINGS_SERVICE_VERSION152 = "01.05.02";
    }
}

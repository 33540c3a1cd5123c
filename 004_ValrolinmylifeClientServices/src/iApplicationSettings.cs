namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Zero means no adapter type has been chosen yet.
    /// </summary>
    public enum eQuarovoPumpBlueToothAdapterType
    {
        NotSpecified = 0,
        QuarovoPumpBleAdapter = 1,
        StandardBleAdapter = 2
    }

    public interface iApplicationSettings
    {
        eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothConnectionAdapterType { get; set; }
        string UserDataDirectoryPath { get; set; }
    }
}

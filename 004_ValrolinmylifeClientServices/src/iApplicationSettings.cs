/*
 * Declares the pump Bluetooth adapter choices, with DoNotUse as the zero default, and settings
 * holding that choice and the user data directory path.
 */
namespace Valrolin.mylife.Client.Services
{
    public enum eQuarovoPumpBlueToothAdapterType
    {
        DoNotUse = 0,
        BLED112 = 1,
        WindowsBlueToothLeApi = 2
    }

    public interface iApplicationSettings
    {
        eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothConnectionAdapterType { get; set; }
        string UserDataDirectoryPath { get; set; }
    }
}

/*
 * Declares two parameterless void callback types for the start and the end of a device import.
 */
namespace Valrolin.mylife.Client.Services
{
    public delegate void DeviceImportCompletedDelegate();

    public delegate void DeviceImportStartedDelegate();
}

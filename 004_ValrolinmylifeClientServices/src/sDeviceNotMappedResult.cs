/*
 * A read-only pair of GUIDs holding the selected patient's id and the device owner's id. Both are
 * set only through the constructor.
 */
namespace Valrolin.mylife.Client.Services
{
    public struct sDeviceNotMappedResult
    {
        public System.Guid SelectedPatientId { get; }
        public System.Guid DeviceOwnerId { get; }

        public sDeviceNotMappedResult(System.Guid poSelectedPatientId, System.Guid poDeviceOwnerId)
        {
            SelectedPatientId = poSelectedPatientId;
            DeviceOwnerId = poDeviceOwnerId;
        }
    }
}

/*
 * Copies device type records between the transfer object and the client entity without changing
 * any value. The copied fields are the id, name, type, manufacturer and
 * SIDiaryDeviceTypeMappingId.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cDeviceTypeFactory
{
    public cDeviceType FromDataTransport(cDeviceTypeDTO pValue)
    {
        cDeviceType loDeviceType = new cDeviceType
        {
            DeviceTypeId = pValue.DeviceTypeId,
            Name = pValue.Name,
            Type = pValue.Type,
            Manufacturer = pValue.Manufacturer,
            SIDiaryDeviceTypeMappingId = pValue.SIDiaryDeviceTypeMappingId
        };

        return loDeviceType;
    }

    /// <summary>
    /// This is the exact inverse of FromDataTransport: the same five fields are copied back, so a
    /// round trip keeps them unchanged.
    /// </summary>
    public cDeviceTypeDTO ToDataTransport(cDeviceType pValue)
    {
        cDeviceTypeDTO loDevice = new cDeviceTypeDTO
        {
            DeviceTypeId = pValue.DeviceTypeId,
            Name = pValue.Name,
            Type = pValue.Type,
            Manufacturer = pValue.Manufacturer,
            SIDiaryDeviceTypeMappingId = pValue.SIDiaryDeviceTypeMappingId,
        };

        return loDevice;
    }
}

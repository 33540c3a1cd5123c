/*
 * Builds import entries for records from other devices. Each entry is created with the event
 * types, date-time service, formatting and prepared data that the factory was given at
 * construction. Every entry it creates shares the same prepared-data instance.
 */
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    public class cOtherDeviceImportEntryFactory
    {
        private readonly cGenericTypeCollection<cEventType> moEventTypes;
        private readonly cDateTimeService moDateTimeService;
        private readonly iFormatting moFormatting;

        private cOtherDevicePrepareData moPreparedData;

        public cOtherDeviceImportEntryFactory(cGenericTypeCollection<cEventType> moEventTypes, cDateTimeService moDateTimeService, iFormatting moFormatting, cOtherDevicePrepareData poPreparedData)
            
        {
            this.moEventTypes = moEventTypes;
            this.moDateTimeService = moDateTimeService;
            this.moFormatting = moFormatting;
            this.moPreparedData = poPreparedData;
        }

        /// <summary>
        /// Returns a new entry per record; nothing is cached or reused between calls.
        /// </summary>
        public cDeviceImportEntry GetEntry(cDeviceImportMeterData poImportEntry)
        {
            return new cOtherDeviceImportEntry(poImportEntry, moDateTimeService, moFormatting, moEventTypes,  moPreparedData);
        }
    }
}

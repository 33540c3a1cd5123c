/*
 * Converts filter settings between the client entity cFilterSettings and the transport object
 * cFilterSettingsDTO, copying each field one to one with no value conversion. The two methods
 * mirror each other, so a field added to one must also be added to the other, or a round trip
 * loses it.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cFilterSettingsFactory
    {


        /// <summary>
        /// Builds a new entity from the DTO. The argument is dereferenced without a null check, so
        /// it must not be null. The identifier moves from Id on the DTO to ID on the entity.
        /// </summary>
        public cFilterSettings FromDataTransport(cFilterSettingsDTO pFilterSetting)
        {
            return new cFilterSettings
            {
                Name = pFilterSetting.Name,
                NightTime = pFilterSetting.NightTime,
                BeforeBreakfast = pFilterSetting.BeforeBreakfast,
                AfterBreakfast = pFilterSetting.AfterBreakfast,
                BeforeLunch = pFilterSetting.BeforeLunch,
                AfterLunch = pFilterSetting.AfterLunch,
                BeforeDinner = pFilterSetting.BeforeDinner,
                AfterDinner = pFilterSetting.AfterDinner,
                AllDay = pFilterSetting.AllDay,
                ShowDeviceGlucoseEntries = pFilterSetting.ShowDeviceGlucoseEntries,
                ShowManualGlucoseEntries = pFilterSetting.ShowManualGlucoseEntries,
                ID = pFilterSetting.Id
            };
        }



        /// <summary>
        /// Reverse of FromDataTransport, with the same non-null precondition. ID on the entity goes
        /// back into the DTO's Id.
        /// </summary>
        public cFilterSettingsDTO ToDataTransport(cFilterSettings pFilterSetting)
        {
            return new cFilterSettingsDTO
            {
                Name = pFilterSetting.Name,
                NightTime = pFilterSetting.NightTime,
                BeforeBreakfast = pFilterSetting.BeforeBreakfast,
                AfterBreakfast = pFilterSetting.AfterBreakfast,
                BeforeLunch = pFilterSetting.BeforeLunch,
                AfterLunch = pFilterSetting.AfterLunch,
                BeforeDinner = pFilterSetting.BeforeDinner,
                AfterDinner = pFilterSetting.AfterDinner,
                AllDay = pFilterSetting.AllDay,
                ShowDeviceGlucoseEntries = pFilterSetting.ShowDeviceGlucoseEntries,
                ShowManualGlucoseEntries = pFilterSetting.ShowManualGlucoseEntries,
                Id = pFilterSetting.ID
            };
        }


    }
}

/*
 * Converts event type definitions between the transport form and cEventType, and keeps each type's
 * icon as a PNG file on disk. Incoming icon bytes are written to a per-patient, per-type file
 * whose path is stored on the entity. Outgoing conversion reads the bytes back from that path.
 * Manufacturer types take their icon from a supplied bitmap, which is saved only when its file is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cEventTypeFactory
    {
        private readonly iApplicationService moApplicationService;

        private readonly cDataTransportTypeConverters moConverters;
        public cEventTypeFactory(iApplicationService poApplicationService, cDataTransportTypeConverters poConverters)
        {
            this.moApplicationService = poApplicationService;
            this.moConverters = poConverters;
        }

        public cEventType FromDataTransport(Guid poPatientId, cEventTypeDTO poEventType)
        {
            var loEventType = new cEventType()
            {
                Id = poEventType.Id,
                IsUserDefined = poEventType.IsUserDefined,
                ValueType = this.moConverters.EventValueTypeConverter.ToEventValueType(poEventType.ValueType),
                ValueList = this.moConverters.ListConverter.ToList(poEventType.ValueList),
                MinValue = poEventType.MinValue,
                MaxValue = poEventType.MaxValue,
                Unit = poEventType.Unit,
                Description = poEventType.Description,
                DescriptionLabel = poEventType.DescriptionLabel
            };

            // A null or empty icon leaves IconTempFilePath unset, so ToDataTransport later sends
            // no icon for this type.
            if (poEventType.EventIcon != null && poEventType.EventIcon.Length > 0)
            {
                // An existing file for the same patient and type is overwritten.
                loEventType.IconTempFilePath = this.SaveEventIconToFile(poPatientId, poEventType.Id, poEventType.EventIcon);
            }

            return loEventType;
        }

        public cEventTypeDTO ToDataTransport(cEventType poEventType)
        {
            var loEventType = new cEventTypeDTO()
            {
                Id = poEventType.Id,
                IsUserDefined = poEventType.IsUserDefined,
                ValueType = this.moConverters.EventValueTypeConverter.ToInt(poEventType.ValueType),
                ValueList = this.moConverters.ListConverter.ToString(poEventType.ValueList),
                MinValue = poEventType.MinValue,
                MaxValue = poEventType.MaxValue,
                Unit = poEventType.Unit,
                Description = poEventType.Description,
                DescriptionLabel = poEventType.DescriptionLabel
            };

            // EventIcon is filled only when a path is set. File.ReadAllBytes throws if that file
            // has since been removed.
            if (string.IsNullOrEmpty(poEventType.IconTempFilePath) == false)
            { 
                loEventType.EventIcon = File.ReadAllBytes(poEventType.IconTempFilePath);
            }

            return loEventType;
        }

        public cEventType GetManufacturerEvent(int piEventTypeId, string ptDescriptionLabel, Bitmap poIconToUse)
        {
            // Guid.Empty takes the place of a patient id, so one icon file per type id is shared
            // by all patients.
            var lsIconFilePath = GetIconFilePathFor(Guid.Empty, piEventTypeId);

            // An existing file is kept even if poIconToUse differs; the bitmap is written only
            // when the file is missing.
            if (File.Exists(lsIconFilePath) == false)
            {
                var loDirectoryInfo = new FileInfo(lsIconFilePath).Directory;

                if (loDirectoryInfo.Exists == false)
                {
                    loDirectoryInfo.Create();
                }

                poIconToUse.Save(lsIconFilePath);
            }

            return new cEventType()
            {
                Id = piEventTypeId,
                DescriptionLabel = ptDescriptionLabel,
                Description = string.Empty,
                IsUserDefined = false,
                Unit = string.Empty,
                ValueList = new List<string>(),
                ValueType = Core.Common.eEventValueType.EnumEventValueType_Num,
                IconTempFilePath = lsIconFilePath                
            };
        }

        private string SaveEventIconToFile(Guid poPatientId, int piEventTypeId, byte[] paIcon)
        {
            var lsIconFilePath = GetIconFilePathFor(poPatientId, piEventTypeId);
            Directory.CreateDirectory(Path.GetDirectoryName(lsIconFilePath));
            File.WriteAllBytes(lsIconFilePath, paIcon);
            return lsIconFilePath;
        }

        /// <summary>
        /// The name is "{patientId}_{typeId}.png", so type 42 for a patient becomes "&lt;patient
        /// guid&gt;_42.png" in the folder. An empty folder from the service switches to a fallback
        /// under LOCALAPPDATA.
        /// </summary>
        private string GetIconFilePathFor(Guid poPatientId, int piEventTypeId)
        {
            var lsFolde = this.moApplicationService.GetCurrentUserIconDirectory();
            if (lsFolde == String.Empty)
            {
                lsFolde = System.Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\Valrolin\\mylife\\EventTypeIcons\\";
            }
            return Path.Combine(lsFolde, $"{poPatientId}" + "_" + $"{piEventTypeId}.png");
        }
    }

}

/**
 * @file    DTObject.cs
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace MacUploader
{
    /**
     * Device data transfer object class.
     */
    public class cDeviceDTO : cDataTransferObjectBase
    {

        /**
         * The device id.
         */
        [DataMember(Name = "DeviceId", IsRequired = true)]
        public Guid DeviceId { get; set; }

        /**
         * The device type id.
         */
        [DataMember(Name = "DeviceTypeId", IsRequired = true)]
        public int DeviceTypeId { get; set; }

        /**
         * The device final serial number.
         */
        [DataMember(Name = "SerialNumber", IsRequired = true)]
        public string SerialNumber { get; set; }

        /**
         * The patient id.
         */
        [DataMember(Name = "PatientId", IsRequired = true)]
        public Guid PatientId { get; set; }

        /**
         * The current Add Date of the device.
         */
        [DataMember(Name = "AddDate", IsRequired = true)]
        public long AddDate { get; set; }

        /**
         * The current Remove Date of the device.
         */
        [DataMember(Name = "RemoveDate")]
        public long? RemoveDate { get; set; }

        /**
         * The Device Import Id of the device.
         */
        [DataMember(Name = "LastDeviceImportId")]
        public Guid? LastDeviceImportId { get; set; }

        /// <summary>
        /// Plain backing field; the property adds no checks.
        /// </summary>
        private bool _active;

        /**
         * Indicator whether the device is active.
         */
        [DataMember(Name = "Active", IsRequired = false)]
        public bool Active
        {
            // Returns the stored value with no transformation.
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        private string _version;

        /// <summary>
        /// IsRequired = false, so serialized data without this member leaves the property null.
        /// </summary>
        [DataMember(Name = "Version", IsRequired = false)]
        public string Version
        {
            // Returns the stored value as is, null included.
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }


        /* pumpBase, Settings & Histroy */

        private string _pumpBaseServiceVersion;

        /// <summary>
        /// The serialized name is fixed by Name, so renaming the property does not change the wire
        /// format.
        /// </summary>
        [DataMember(Name = "PumpBaseServiceVersion", IsRequired = false)]
        public string PumpBaseServiceVersion
        {
            // Null unless a value was set or deserialized.
            get
            {
                return _pumpBaseServiceVersion;
            }
            set
            {
                _pumpBaseServiceVersion = value;
            }
        }



        /// <summary>
        /// Backing field, null until set.
        /// </summary>
        private string _settingsServiceVersion;

        /// <summary>
        /// Optional like the other service versions; a missing member leaves it null without a
        /// deserialization error.
        /// </summary>
        [DataMember(Name = "SettingsServiceVersion", IsRequired = false)]
        public string SettingsServiceVersion
        {
            // Plain read of the backing field.
            get
            {
                return _settingsServiceVersion;
            }
            // Stores the value as given, with no checks on format.
            set
            {
                _settingsServiceVersion = value;
            }
        }



        /// <summary>
        /// Backing field, null until set.
        /// </summary>
        private string _historyServiceVersion;

        /// <summary>
        /// Optional string; the DataMember name must stay the same as the name the server sends.
        /// </summary>
        [DataMember(Name = "HistoryServiceVersion", IsRequired = false)]
        public string HistoryServiceVersion
        {
            // Plain read, null when absent.
            get
            {
                return _historyServiceVersion;
            }
            // Assigns without checks.
            set
            {
                _historyServiceVersion = value;
            }
        }
    }
}

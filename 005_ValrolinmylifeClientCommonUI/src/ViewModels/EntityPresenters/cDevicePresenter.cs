using GalaSoft.MvvmLight;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    public class cDevicePresenter : ViewModelBase
    {
        private bool mbIsInEditingState;
        private cDeviceType moSelectedDeviceType;
        private string mtDeviceName;
        private readonly cDevice moDevice;
        private string mtManufacturer;
        private readonly cGenericTypeCollection<cDeviceType> moDeviceTypes;
        private bool mbValidationFailed;
        private string mtLastImport;

        public cDevicePresenter(cDevice poDevice, cGenericTypeCollection<cDeviceType> poDeviceTypes)
        {
            moDevice = poDevice;
            moDeviceTypes = poDeviceTypes;
            try
            {
                // Any exception thrown by these indexer lookups, for example for an id missing
                // from the collection, sends control to the fallback below.
                mtDeviceName = moDeviceTypes[moDevice.DeviceTypeId].Name;
                moSelectedDeviceType = moDeviceTypes[moDevice.DeviceTypeId];
                mtManufacturer = moDeviceTypes[moDevice.DeviceTypeId].Manufacturer;
            }
            catch (System.Exception)
            {
                // The fallback type keeps the device's own id, so the device is not changed; only
                // the displayed name and selected type use the translated "unknown" texts.
                var toDeviceType = new cDeviceType();
                toDeviceType.DeviceTypeId = moDevice.DeviceTypeId;
                toDeviceType.Manufacturer = MylifeTranslationDesigner.GetString("Unknown");
                toDeviceType.Name = MylifeTranslationDesigner.GetString("UnkownInThisVersion");
                toDeviceType.Type = MylifeTranslationDesigner.GetString("Unknown");
                mtDeviceName = MylifeTranslationDesigner.GetString("UnkownInThisVersion");
                moSelectedDeviceType = toDeviceType;
            }
            // Runs after the lookup on both the success and the fallback path.
            moDevice.CleanAll();
        }


        public cDevice Device
        {
            get { return moDevice; }
        }

        public string DeviceName
        {
            get { return mtDeviceName; }
            set { 
                Set(() => this.DeviceName, ref mtDeviceName, value);
            }
        }

        public List<cDeviceType> DevicesTypesList
        {
            get { return this.moDeviceTypes.TypeDefinitions; }
        }

        public string LastImport
        {
            get {  return mtLastImport; }
            set { mtLastImport = value; }
        }

        public bool ValidationFailed
        {
            get { return this.mbValidationFailed; }
            set
            {
                Set(() => this.ValidationFailed, ref this.mbValidationFailed, value);
            }
        }

        public bool IsInEditingState
        {
            get { return this.mbIsInEditingState; }
            set
            {
                Set(() => this.IsInEditingState, ref this.mbIsInEditingState, value);
            }
        }

        public bool IsModified { get; set; }

        public cDeviceType SelectedDeviceType
        {
            get { return this.moSelectedDeviceType; }

            set
            {
                // Assignments made outside editing mode, such as from a binding, are dropped, and
                // the field and the device stay unchanged.
                if (!this.IsInEditingState)
                {
                    return;
                }

                //set and check whether the value changed
                if (!Set(() => this.SelectedDeviceType, ref this.moSelectedDeviceType, value))
                {
                    // Set returns false when the new value equals the current one, so nothing is
                    // written to the device.
                    return;
                }
                //only happens if a wrong device name shall be set to the current device
                if (null == this.moSelectedDeviceType)
                {
                    return;
                }
                // The device is changed at once, before any save. The next line indexes the
                // collection again, so a non-null type whose id is missing from the collection
                // throws here.
                this.Device.DeviceTypeId = moSelectedDeviceType.DeviceTypeId;
                // Goes through the DeviceName setter so that bound views are notified of the new
                // name.
                DeviceName = moDeviceTypes[moSelectedDeviceType.DeviceTypeId].Name;
      
            }
        }

        public string NameAndSerialFormatted
        {
            // For a device named "Pump X" with serial "123", gives "Pump X / 123".
            get { return this.DeviceName + " / " +this.Device.SerialNumber; }
        }
        public void CancelEdit()
        {
            this.IsInEditingState = false;
        }

        public bool SaveChanges()
        {
            this.ValidationFailed = false;
            if (string.IsNullOrWhiteSpace(this.Device.SerialNumber))
            {
                // Editing state is left on when validation fails, so the user can correct the
                // serial and save again.
                ValidationFailed = true;
                return false;
            }
            this.IsInEditingState = false;
            // A plain auto property with no change notification, and nothing in this class resets
            // it.
            this.IsModified = true;
            return true;
        }

        public void Edit()
        {
            this.IsInEditingState = true;
        }
    }
}

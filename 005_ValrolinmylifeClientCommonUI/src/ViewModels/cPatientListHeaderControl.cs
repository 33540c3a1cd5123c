/*
 * Holds one visibility flag per patient list column and mirrors every change into a cTableSetup.
 * The setup is not passed to the constructor: InitializeProperties must run first, since it stores
 * the setup that SetPropertyFor writes to and loads all flags from it. After that, each property
 * setter goes through SetPropertyFor. On an actual change, it updates the column in the setup and
 * then invokes the callback given to the constructor with that setup.
 */
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.ToggleSwitch;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels
{
    /// <summary>
    ///     View model for the column visibility of the patient list.
    /// </summary>
    public class cPatientListHeaderControl : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Backing fields start false and are overwritten only from the setup in
        /// InitializeProperties or through the property setters.
        /// </summary>
        private bool mbDateOfBirth;

        private bool mbDevice1AndSerialNo;

        private bool mbDevice2AndSerialNo;

        private bool mbDevice3AndSerialNo;

        private bool mbDevice4AndSerialNo;

        private bool mbDevice5AndSerialNo;

        private bool mbDiabetesTherapyType;

        private bool mbDiabetesType;

        private bool mbEmailAddress;

        private bool mbFirstName;

        private bool mbGender;

        private bool mbHeight;

        private bool mbInsulin;

        private bool mbLastName;

        private bool mbLongActingInsulin;

        private bool mbMiddleName;

        private bool mbNameOfPhysician;

        private bool mbNotes;

        private bool mbPatientID;

        private bool mbPhoneNumber1;

        private bool mbPhoneNumber2;

        private bool mbShortActingInsulin;

        private bool mbWeight;

        /// <summary>
        /// Invoked once per effective change with the current table setup; it is called without a
        /// null check, so it must not be null.
        /// </summary>
        private readonly Action<cTableSetup> moActionOnSettingsChanged;

        /// <summary>
        /// Null until InitializeProperties runs; a setter that changes a value before then calls
        /// UpdateVisibilityToLast on a null reference and throws.
        /// </summary>
        private cTableSetup moTableSetup;

        #endregion
        
        /// <summary>
        /// The callback is stored as given and nothing else is set up here, so all flags stay false
        /// until InitializeProperties.
        /// </summary>
        public cPatientListHeaderControl(Action<cTableSetup> poActionOnSettingsChanged)
        {
            moActionOnSettingsChanged = poActionOnSettingsChanged;
        }

        #region Properties

        public bool DateOfBirth
        {
            get => mbDateOfBirth;
            set => SetPropertyFor(() => DateOfBirth, ref mbDateOfBirth, value, ePatientListCol.DateOfBirth);
        }

        public bool Device1AndSerialNo
        {
            get => mbDevice1AndSerialNo;
            // The five device flags map to columns Device1 to Device5; PropertyChanged uses the
            // property name, while the setup key comes from the column.
            set => SetPropertyFor(() => Device1AndSerialNo, ref mbDevice1AndSerialNo, value, ePatientListCol.Device1);
        }

        public bool Device2AndSerialNo
        {
            get => mbDevice2AndSerialNo;
            set => SetPropertyFor(() => Device2AndSerialNo, ref mbDevice2AndSerialNo, value, ePatientListCol.Device2);
        }

        public bool Device3AndSerialNo
        {
            get => mbDevice3AndSerialNo;
            set => SetPropertyFor(() => Device3AndSerialNo, ref mbDevice3AndSerialNo, value, ePatientListCol.Device3);
        }

        public bool Device4AndSerialNo
        {
            get => mbDevice4AndSerialNo;
            set => SetPropertyFor(() => Device4AndSerialNo, ref mbDevice4AndSerialNo, value, ePatientListCol.Device4);
        }

        public bool Device5AndSerialNo
        {
            get => mbDevice5AndSerialNo;
            set => SetPropertyFor(() => Device5AndSerialNo, ref mbDevice5AndSerialNo, value, ePatientListCol.Device5);
        }

        public bool DiabetesTherapyType
        {
            get => mbDiabetesTherapyType;
            set => SetPropertyFor(() => DiabetesTherapyType, ref mbDiabetesTherapyType, value, ePatientListCol.DiabetesTherapyType);
        }

        public bool DiabetesType
        {
            get => mbDiabetesType;
            set => SetPropertyFor(() => DiabetesType, ref mbDiabetesType, value, ePatientListCol.DiabetesType);
        }

        public bool EmailAddress
        {
            get => mbEmailAddress;
            set => SetPropertyFor(() => EmailAddress, ref mbEmailAddress, value, ePatientListCol.EmailAddress);
        }

        public bool FirstName
        {
            get => mbFirstName;
            set => SetPropertyFor(() => FirstName, ref mbFirstName, value, ePatientListCol.FirstName);
        }

        public bool Gender
        {
            get => mbGender;
            set => SetPropertyFor(() => Gender, ref mbGender, value, ePatientListCol.Gender);
        }

        public bool Height
        {
            get => mbHeight;
            set => SetPropertyFor(() => Height, ref mbHeight, value, ePatientListCol.Height);
        }

        public bool Insulin
        {
            get => mbInsulin;
            set => SetPropertyFor(() => Insulin, ref mbInsulin, value, ePatientListCol.Insulin);
        }

        public bool LastName
        {
            get => mbLastName;
            set => SetPropertyFor(() => LastName, ref mbLastName, value, ePatientListCol.LastName);
        }

        public bool LongActingInsulin
        {
            get => mbLongActingInsulin;
            set => SetPropertyFor(() => LongActingInsulin, ref mbLongActingInsulin, value, ePatientListCol.LongActingInsulin);
        }

        public bool MiddleName
        {
            get => mbMiddleName;
            set => SetPropertyFor(() => MiddleName, ref mbMiddleName, value, ePatientListCol.MiddleName);
        }

        public bool NameOfPhysician
        {
            get => mbNameOfPhysician;
            set => SetPropertyFor(() => NameOfPhysician, ref mbNameOfPhysician, value, ePatientListCol.NameOfPhysician);
        }

        public bool Notes
        {
            get => mbNotes;
            set => SetPropertyFor(() => Notes, ref mbNotes, value, ePatientListCol.Notes);
        }

        public bool PatientID
        {
            get => mbPatientID;
            set => SetPropertyFor(() => PatientID, ref mbPatientID, value, ePatientListCol.PatientID);
        }

        public bool PhoneNumber1
        {
            get => mbPhoneNumber1;
            set => SetPropertyFor(() => PhoneNumber1, ref mbPhoneNumber1, value, ePatientListCol.PhoneNumber1);
        }

        public bool PhoneNumber2
        {
            get => mbPhoneNumber2;
            set => SetPropertyFor(() => PhoneNumber2, ref mbPhoneNumber2, value, ePatientListCol.PhoneNumber2);
        }

        public bool ShortActingInsulin
        {
            get => mbShortActingInsulin;
            set => SetPropertyFor(() => ShortActingInsulin, ref mbShortActingInsulin, value, ePatientListCol.ShortActingInsulin);
        }

        public bool Weight
        {
            get => mbWeight;
            set => SetPropertyFor(() => Weight, ref mbWeight, value, ePatientListCol.Weight);
        }

        #endregion

        /// <summary>
        ///     Initialize all bools with values read from DB
        /// </summary>
        /// <param name="poSetup"></param>
        public void InitializeProperties(cTableSetup poSetup)
        {
            // Replacing the setup here redirects all later writes and callbacks to the new
            // instance; the previous one is no longer touched.
            moTableSetup = poSetup;

            // Fields are assigned directly, so loading raises no per-property notification, writes
            // nothing back and never invokes the callback. The keys read here must match the
            // poColumn.AsText() keys that SetPropertyFor writes, or a toggle would update a
            // different entry from the one it was loaded from.
            mbPatientID = moTableSetup.IsVisible(nameof(ePatientListCol.PatientID), false);
            mbFirstName = moTableSetup.IsVisible(nameof(ePatientListCol.FirstName), false);
            mbMiddleName = moTableSetup.IsVisible(nameof(ePatientListCol.MiddleName), false);
            mbLastName = moTableSetup.IsVisible(nameof(ePatientListCol.LastName), false);
            mbGender = moTableSetup.IsVisible(nameof(ePatientListCol.Gender), false);
            mbDateOfBirth = moTableSetup.IsVisible(nameof(ePatientListCol.DateOfBirth), false);
            mbDiabetesType = moTableSetup.IsVisible(nameof(ePatientListCol.DiabetesType), false);
            // From here on, keys come from AsText(), the form every setter uses.
            mbWeight = moTableSetup.IsVisible(ePatientListCol.Weight.AsText(), false);
            mbHeight = moTableSetup.IsVisible(ePatientListCol.Height.AsText(), false);
            mbEmailAddress = moTableSetup.IsVisible(ePatientListCol.EmailAddress.AsText(), false);
            mbPhoneNumber1 = moTableSetup.IsVisible(ePatientListCol.PhoneNumber1.AsText(), false);
            mbPhoneNumber2 = moTableSetup.IsVisible(ePatientListCol.PhoneNumber2.AsText(), false);
            mbNameOfPhysician = moTableSetup.IsVisible(ePatientListCol.NameOfPhysician.AsText(), false);
            mbDiabetesTherapyType = moTableSetup.IsVisible(ePatientListCol.DiabetesTherapyType.AsText(), false);
            mbInsulin = moTableSetup.IsVisible(ePatientListCol.Insulin.AsText(), false);
            mbLongActingInsulin = moTableSetup.IsVisible(ePatientListCol.LongActingInsulin.AsText(), false);
            mbShortActingInsulin = moTableSetup.IsVisible(ePatientListCol.ShortActingInsulin.AsText(), false);
            mbNotes = moTableSetup.IsVisible(ePatientListCol.Notes.AsText(), false);
            mbDevice1AndSerialNo = moTableSetup.IsVisible(ePatientListCol.Device1.AsText(), false);
            mbDevice2AndSerialNo = moTableSetup.IsVisible(ePatientListCol.Device2.AsText(), false);
            mbDevice3AndSerialNo = moTableSetup.IsVisible(ePatientListCol.Device3.AsText(), false);
            mbDevice4AndSerialNo = moTableSetup.IsVisible(ePatientListCol.Device4.AsText(), false);
            mbDevice5AndSerialNo = moTableSetup.IsVisible(ePatientListCol.Device5.AsText(), false);

            // A null property name tells bindings that every property may have changed, replacing
            // the notifications skipped above with one refresh of all flags.
            RaisePropertyChanged(null);
        }
        
        /// <summary>
        /// Set compares the values, assigns the field and raises PropertyChanged for the named
        /// property, returning false when they are equal; in that case the setup and the callback
        /// are left alone. For example, setting Weight from false to true stores true, raises
        /// PropertyChanged for Weight, writes true for the Weight column and invokes the callback
        /// once, while setting it to true again does nothing further.
        /// </summary>
        private void SetPropertyFor(Expression<Func<bool>> poPropertyExpression, ref bool pbField, bool pbNewValue, ePatientListCol poColumn)
        {
            if (!Set(poPropertyExpression, ref pbField, pbNewValue))
            {
                return;
            }

            // Uses UpdateVisibilityToLast rather than the UpdateVisibility that the activities
            // header calls, and runs before the callback, so the callback receives the setup with
            // the change already applied.
            moTableSetup.UpdateVisibilityToLast(poColumn.AsText(), pbNewValue);
            moActionOnSettingsChanged(moTableSetup);
        }
    }
}

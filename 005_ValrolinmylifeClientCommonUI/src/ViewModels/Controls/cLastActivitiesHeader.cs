/*
 * Keeps one visibility flag per column of an activities table in step with a cTableSetup given to
 * the constructor. The constructor reads every flag from that setup. Each property setter goes
 * through SetPropertyFor, which, on an actual change, records the new visibility in the same setup
 * and then raises TableSetupChangedEvent with it. Bindings therefore drive the table setup, and
 * listeners hear about each effective toggle through the event.
 */
using GalaSoft.MvvmLight;
using Valrolin.mylife.Core.Common.Tables;
using System;
using System.Linq.Expressions;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cLastActivitiesHeader : ViewModelBase
    {
        #region Private fields

        private bool mbDateOfBirth;

        private bool mbDeviceAndSerialNo;

        private bool mbDiabetesTherapyType;

        private bool mbDiabetesType;

        private bool mbEmailAddress;

        private bool mbFirstName;

        private bool mbGender;

        private bool mbLastName;

        private bool mbNameOfPhysician;

        private bool mbPatientID;

        private bool mbPhoneNumber;

        private bool mbActivity;
        
        private bool mbDate;
        /// <summary>
        /// Supplied by the caller and never replaced; the setters mutate this instance in place,
        /// and the event hands out this same reference.
        /// </summary>
        private readonly cTableSetup moActivitiesTable;

        #endregion

        public event EventHandler<cTableSetup> TableSetupChangedEvent;

        public cLastActivitiesHeader(cTableSetup pActivitiesTable)
        {
            moActivitiesTable = pActivitiesTable;
            // Loads straight into the backing fields rather than through the properties, so
            // building the object neither writes back to the table setup nor raises
            // PropertyChanged or TableSetupChangedEvent.
            LoadPropertyValues();
        }

        protected virtual void OnTableSettingsChangedEvent()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            var changedEvent = TableSetupChangedEvent;
            changedEvent?.Invoke(this, moActivitiesTable);
        }

        private void LoadPropertyValues()
        {
            // Keys are the column's AsText() form, the same form SetPropertyFor writes with, so a
            // flag read here and a later write address the same entry in the setup.
            mbDate = moActivitiesTable.IsVisible(eActivityCol.Date.AsText(), false);
            mbActivity = moActivitiesTable.IsVisible(eActivityCol.Activity.AsText(), false);

            mbDateOfBirth = moActivitiesTable.IsVisible(eActivityCol.DateOfBirth.AsText(), false);
            mbDeviceAndSerialNo = moActivitiesTable.IsVisible(eActivityCol.DeviceAndSerialNo.AsText(), false);
            mbDiabetesTherapyType = moActivitiesTable.IsVisible(eActivityCol.DiabetesTherapyType.AsText(), false);
            mbDiabetesType = moActivitiesTable.IsVisible(eActivityCol.DiabetesType.AsText(), false);
            mbEmailAddress = moActivitiesTable.IsVisible(eActivityCol.EmailAddress.AsText(), false);
            mbFirstName = moActivitiesTable.IsVisible(eActivityCol.FirstName.AsText(), false);
            mbGender = moActivitiesTable.IsVisible(eActivityCol.Gender.AsText(), false);
            mbLastName = moActivitiesTable.IsVisible(eActivityCol.LastName.AsText(), false);
            mbNameOfPhysician = moActivitiesTable.IsVisible(eActivityCol.NameOfPhysician.AsText(), false);
            mbPhoneNumber = moActivitiesTable.IsVisible(eActivityCol.PhoneNumber.AsText(), false);
        }

        #region Properties

        public bool DateOfBirth
        {
            get => mbDateOfBirth;
            set => SetPropertyFor(() => DateOfBirth, ref mbDateOfBirth, value, eActivityCol.DateOfBirth);
        }

        public bool DeviceAndSerialNo
        {
            get => mbDeviceAndSerialNo;
            set => SetPropertyFor(() => DeviceAndSerialNo, ref mbDeviceAndSerialNo, value, eActivityCol.DeviceAndSerialNo);
        }

        public bool DiabetesTherapyType
        {
            get => mbDiabetesTherapyType;
            set => SetPropertyFor(() => DiabetesTherapyType, ref mbDiabetesTherapyType, value, eActivityCol.DiabetesTherapyType);
        }

        public bool DiabetesType
        {
            get => mbDiabetesType;
            set => SetPropertyFor(() => DiabetesType, ref mbDiabetesType, value, eActivityCol.DiabetesType);
        }

        public bool EmailAddress
        {
            get => mbEmailAddress;
            set => SetPropertyFor(() => EmailAddress, ref mbEmailAddress, value, eActivityCol.EmailAddress);
        }

        public bool FirstName
        {
            get => mbFirstName;
            set => SetPropertyFor(() => FirstName, ref mbFirstName, value, eActivityCol.FirstName);
        }

        public bool Gender
        {
            get => mbGender;
            set => SetPropertyFor(() => Gender, ref mbGender, value, eActivityCol.Gender);
        }

        public bool LastName
        {
            get => mbLastName;
            set => SetPropertyFor(() => LastName, ref mbLastName, value, eActivityCol.LastName);
        }

        public bool NameOfPhysician
        {
            get => mbNameOfPhysician;
            set => SetPropertyFor(() => NameOfPhysician, ref mbNameOfPhysician, value, eActivityCol.NameOfPhysician);
        }

        public bool PhoneNumber
        {
            get => mbPhoneNumber;
            set => SetPropertyFor(() => PhoneNumber, ref mbPhoneNumber, value, eActivityCol.PhoneNumber);
        }

        public bool Activity
        {
            get => mbActivity;
            set => SetPropertyFor(() => Activity  , ref mbActivity, value, eActivityCol.Activity);
        }

        /// <summary>
        /// Property, field and column are named differently here; the lambda must name
        /// DateOfActivity so PropertyChanged reports that name, while the setup entry comes from
        /// eActivityCol.Date.
        /// </summary>
        public bool DateOfActivity
        {
            get => mbDate;
            set => SetPropertyFor(() => DateOfActivity, ref mbDate, value, eActivityCol.Date);
        }
        #endregion



        public cTableSetup ActivitiesTable
        {
            get { return moActivitiesTable; }
        }

        /// <summary>
        /// Set compares the old and new value, assigns through the ref field and raises
        /// PropertyChanged for the property named in the expression, returning false when nothing
        /// changed. For example, setting Gender to true while it is already true returns at once,
        /// with no table update and no event.
        /// </summary>
        private void SetPropertyFor(Expression<Func<bool>> poPropertyExpression, ref bool pbField, bool pbNewValue, eActivityCol peColumn)
        {
            if (!Set(poPropertyExpression, ref pbField, pbNewValue))
            {
                return;
            }

            // Runs only after the field is assigned and PropertyChanged is raised, so event
            // handlers see the new visibility both on this object and in the table setup.
            moActivitiesTable.UpdateVisibility(peColumn.AsText(), pbNewValue);
            OnTableSettingsChangedEvent();
        }
    }
}

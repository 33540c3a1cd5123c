/*
 * Models a patient as a view-model entity. Each property is backed by a private field, and most
 * setters pass the new value to the base class through SetProperty with a lambda naming the
 * property. Devices and PatientConsentConfirmedDate are the exceptions and assign their fields
 * directly. A shared Null instance stands in for "no patient", and the GetValidator override
 * supplies a cPatientValidator.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using NodaTime;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Client.Entities.Validators;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
    /// <summary>
    /// Patient object and database mapping.
    /// A Patient is a cEntityViewModelBase and thus supports property changed
    /// notifications as well as synchronisation with the server database.
    /// </summary>
    public class cPatient : cEntityViewModelBase
    {
        /// <summary>
        /// A patient built with the implicit constructor starts with defaults: Guid.Empty for the
        /// ids, null for the strings, profile, therapy and device list, and default(DateTime) for
        /// both sync timestamps.
        /// </summary>
        private Guid moOnlineId;
        private Guid moOnlineUserId;
        private Guid moId;
        private string mtFirstName;
        private string mtMiddleName;
        private string mtLastName;
        private string mtEmailAddress;
        private string mtPhoneNumber1;
        private string mtPhoneNumber2;
        private string mtStreet;
        private string mtNotes;
        private LocalDate? mdtDateOfBirth;
        private eGender meGender;
        private sHeight moHeight;
        private sWeight moWeight;
        private cPatientProfile moPatientProfile;
        private cPatientTherapy moPatientTherapy;
        private List<cDevice> maDevices;
        private DateTime mdtLastClientSyncTimeStamp;
        private DateTime mdtLastServerSyncTimeStamp;
        private Instant? mdtPatientConsentConfirmedDate;

        /// <inheritdoc/>
        protected override IValidator GetValidator()
        {
            // Creates a new validator object on every call, so no validator state is kept between
            // calls.
            return new cPatientValidator();
        }

        #region static Members
        /// <summary>
        /// Created once for the type. The initializer writes the private fields directly, so no
        /// SetProperty calls happen for it. Its names are empty strings rather than null and its
        /// device list is empty, but PatientProfile and PatientTherapy stay null, so any code that
        /// reads through them must handle this object.
        /// </summary>
        private static readonly cPatient moNullPatient = new cPatient()
        {
            moId = Guid.Empty,
            mtFirstName = String.Empty,
            mtLastName = String.Empty,
            moPatientProfile = null,
            moPatientTherapy = null,
            maDevices = new List<cDevice>()
        };

        /// <summary>
        /// Null-Object for a patient.
        /// </summary>
        public static cPatient Null
        {
            // Returns the same instance on every read, so a change made to it is seen wherever
            // cPatient.Null is used, and comparing by reference against it works.
            get
            {
                return moNullPatient;
            }
        }
        #endregion

        public Guid OnlineId
        {
            get
            {
                return moOnlineId;
            }
            set
            {
                // Each SetProperty setter passes its own property in the lambda and its own
                // backing field by ref. A setter copied without updating both would pair one
                // property's name with another property's field.
                SetProperty(() => OnlineId, ref moOnlineId, value);
            }
        }
        public Guid OnlineUserId
        {
            get
            {
                return moOnlineUserId;
            }
            set
            {
                SetProperty(() => OnlineUserId, ref moOnlineUserId, value);
            }
        }
        public Guid Id
        {
            get
            {
                return moId;
            }
            set
            {
                SetProperty(() => Id, ref moId, value);
            }
        }
        public string FirstName
        {
            get
            {
                return mtFirstName;
            }
            set
            {
                SetProperty(() => FirstName, ref mtFirstName, value);
            }
        }
        public string MiddleName
        {
            get
            {
                return mtMiddleName;
            }
            set
            {
                SetProperty(() => MiddleName, ref mtMiddleName, value);
            }
        }
        public string LastName
        {
            get
            {
                return mtLastName;
            }
            set
            {
                SetProperty(() => LastName, ref mtLastName, value);
            }
        }
        public string EmailAddress
        {
            get
            {
                return mtEmailAddress;
            }
            set
            {
                SetProperty(() => EmailAddress, ref mtEmailAddress, value);
            }
        }
        public string PhoneNumber1
        {
            get
            {
                return mtPhoneNumber1;
            }
            set
            {
                SetProperty(() => PhoneNumber1, ref mtPhoneNumber1, value);
            }
        }
        public string PhoneNumber2
        {
            get
            {
                return mtPhoneNumber2;
            }
            set
            {
                SetProperty(() => PhoneNumber2, ref mtPhoneNumber2, value);
            }
        }
        public string Street
        {
            get
            {
                return mtStreet;
            }
            set
            {
                SetProperty(() => Street, ref mtStreet, value);
            }
        }

        public string Notes
        {
            get
            {
                return mtNotes;
            }
            set
            {
                SetProperty(() => Notes, ref mtNotes, value);
            }
        }
        /// <summary>
        /// Nullable, so a patient can exist with no date of birth stored.
        /// </summary>
        public LocalDate? DateOfBirth
        {
            get
            {
                return mdtDateOfBirth;
            }
            set
            {
                SetProperty(() => DateOfBirth, ref mdtDateOfBirth, value);
            }
        }
        public eGender Gender
        {
            get
            {
                return meGender;
            }
            set
            {
                SetProperty(() => Gender, ref meGender, value);
            }
        }

        public sHeight Height
        {
            get
            {
                return moHeight;
            }
            set
            {
                SetProperty(() => Height, ref moHeight, value);
            }
        }

        public sWeight Weight
        {
            get
            {
                return moWeight;
            }
            set
            {
                SetProperty(() => Weight, ref moWeight, value);
            }
        }

        public cPatientProfile PatientProfile
        {
            get
            {
                return moPatientProfile;
            }
            set
            {
                SetProperty(() => PatientProfile, ref moPatientProfile, value);
            }
        }
        public cPatientTherapy PatientTherapy
        {
            get
            {
                return moPatientTherapy;
            }
            set
            {
                SetProperty(() => PatientTherapy, ref moPatientTherapy, value);
            }
        }

        /// <summary>
        /// Both sync timestamps are kept as DateTime, while DateOfBirth and
        /// PatientConsentConfirmedDate use NodaTime types.
        /// </summary>
        public DateTime LastClientSyncTimeStamp
        {
            get
            {
                return mdtLastClientSyncTimeStamp;
            }
            set
            {
                SetProperty(() => LastClientSyncTimeStamp, ref mdtLastClientSyncTimeStamp, value);
            }
        }

        public DateTime LastServerSyncTimeStamp
        {
            get
            {
                return mdtLastServerSyncTimeStamp;
            }
            set
            {
                SetProperty(() => LastServerSyncTimeStamp, ref mdtLastServerSyncTimeStamp, value);
            }
        }

        /// <summary>
        /// Assigns the field directly and bypasses SetProperty. The list is null for a patient that
        /// was never given one; IsCGMModeActive handles that case.
        /// </summary>
        public List<cDevice> Devices
        {
            get
            {
                return maDevices;
            }
            set
            {
                maDevices = value;
            }
        }
        /// <summary>
        /// Also bypasses SetProperty, and stays null until a date is set.
        /// </summary>
        public Instant? PatientConsentConfirmedDate
        {
            get
            {
                return mdtPatientConsentConfirmedDate;
            }
            set
            {
                mdtPatientConsentConfirmedDate = value;
            }
        }
    }
}

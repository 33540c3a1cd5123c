/*
 * Stores one patient's therapy record (type codes, diagnosis and therapy dates, insulin names,
 * physician and notes) in private fields behind plain get/set properties, and compares two records
 * field by field. The setters keep whatever they get: there is no range check on the integer codes
 * and no check that TherapyStart comes before TherapyEnd, and null is accepted for every string
 * and date.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Data transfer object for a therapy object.
    /// </summary>
    public class cPatientTherapyDTO : cDataTransferObjectBase
    {
        #region private members

        /// <summary>
        /// These are Guid keys, and both take part in equality, so two records with equal content
        /// but different ids differ.
        /// </summary>
        private Guid moPatientTherapyId;
        private Guid moPatientId;
        /// <summary>
        /// These are integer codes; no values are checked or mapped here, so any int is stored and
        /// serialized as given.
        /// </summary>
        private int miDiabetesTherapyType;
        private int miDiabetesType;
        /// <summary>
        /// These dates are nullable. Null is stored as is, and == treats two nulls as equal but
        /// null and any date as unequal.
        /// </summary>
        private DateTime? mdtDiagnosisDate;
        /// <summary>
        /// These are free-text fields, and null and the empty string are kept apart, so they
        /// compare unequal.
        /// </summary>
        private string mtInsulin;
        private string mtLongActingInsulin;
        private string mtNameOfPhysician;
        private string mtShortActingInsulin;
        private DateTime? mdtTherapyEnd;
        private DateTime? mdtTherapyStart;
        private string mtNotes;

        #endregion private members

        #region public properties

        /// <summary>
        /// Gets and sets the PatientTherapyId.
        /// </summary>
        [DataMember(Name = "PatientTherapyId")]
        public Guid PatientTherapyId
        {
            // Each property reads and writes its field directly with no side effects, so the
            // serialized value is exactly the field's value.
            get
            {
                return moPatientTherapyId;
            }
            set
            {
                moPatientTherapyId = value;
            }
        }

        /// <summary>
        /// Gets and sets the PatientId.
        /// </summary>
        [DataMember(Name = "PatientId")]
        public Guid PatientId
        {
            get
            {
                return moPatientId;
            }
            set
            {
                moPatientId = value;
            }
        }

        /// <summary>
        /// Gets and sets the DiabetesTherapyType.
        /// </summary>
        [DataMember(Name = "DiabetesTherapyType")]
        public int DiabetesTherapyType
        {
            // The DataMember names in this class are string literals rather than nameof. Renaming
            // a property therefore keeps the serialized element name unless the literal is changed
            // with it.
            get
            {
                return miDiabetesTherapyType;
            }
            set
            {
                miDiabetesTherapyType = value;
            }
        }

        /// <summary>
        /// Gets and sets the DiabetesType.
        /// </summary>
        [DataMember(Name = "DiabetesType")]
        public int DiabetesType
        {
            get
            {
                return miDiabetesType;
            }
            set
            {
                miDiabetesType = value;
            }
        }

        /// <summary>
        /// Gets and sets the DiagnosisDate.
        /// </summary>
        [DataMember(Name = "DiagnosisDate")]
        public DateTime? DiagnosisDate
        {
            // The getter hands back the nullable value, so callers must check HasValue before
            // reading Value.
            get
            {
                return mdtDiagnosisDate;
            }
            set
            {
                mdtDiagnosisDate = value;
            }
        }

        /// <summary>
        /// Gets and sets the Insulin.
        /// </summary>
        [DataMember(Name = "Insulin")]
        public string Insulin
        {
            get
            {
                return mtInsulin;
            }
            // Insulin is stored apart from the long- and short-acting fields, and setting one
            // never fills or clears the others.
            set
            {
                mtInsulin = value;
            }
        }

        /// <summary>
        /// Gets and sets the LongActingInsulin.
        /// </summary>
        [DataMember(Name = "LongActingInsulin")]
        public string LongActingInsulin
        {
            get
            {
                return mtLongActingInsulin;
            }
            set
            {
                mtLongActingInsulin = value;
            }
        }

        /// <summary>
        /// Gets and sets the NameOfPhysician.
        /// </summary>
        [DataMember(Name = "NameOfPhysician")]
        public string NameOfPhysician
        {
            get
            {
                return mtNameOfPhysician;
            }
            set
            {
                mtNameOfPhysician = value;
            }
        }

        /// <summary>
        /// Gets and sets the ShortActingInsulin.
        /// </summary>
        [DataMember(Name = "ShortActingInsulin")]
        public string ShortActingInsulin
        {
            get
            {
                return mtShortActingInsulin;
            }
            set
            {
                mtShortActingInsulin = value;
            }
        }

        /// <summary>
        /// Gets and sets the TherapyEnd.
        /// </summary>
        [DataMember(Name = "TherapyEnd")]
        public DateTime? TherapyEnd
        {
            get
            {
                return mdtTherapyEnd;
            }
            // TherapyEnd may be set earlier than TherapyStart or left null, because nothing here
            // orders the two.
            set
            {
                mdtTherapyEnd = value;
            }
        }

        /// <summary>
        /// Gets and sets the TherapyStart.
        /// </summary>
        [DataMember(Name = "TherapyStart")]
        public DateTime? TherapyStart
        {
            get
            {
                return mdtTherapyStart;
            }
            set
            {
                mdtTherapyStart = value;
            }
        }

        /// <summary>
        /// Gets and sets the Notes.
        /// </summary>
        [DataMember(Name = "Notes")]
        public string Notes
        {
            get
            {
                return mtNotes;
            }
            // Notes is stored as given, with no trimming or length limit.
            set
            {
                mtNotes = value;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Compare two <see cref="cPatientTherapyDTO"/> objects.
        /// </summary>
        /// <param name="poTherapy1"><see cref="cPatientTherapyDTO"/> object to compare.</param>
        /// <param name="poTherapy2"><see cref="cPatientTherapyDTO"/> object to compare.</param>
        /// <returns>True, if the two values are equal, otherwise false.</returns>
        public static bool ObjectsAreEqual(cPatientTherapyDTO poTherapy1, cPatientTherapyDTO poTherapy2)
        {
            // The same reference, or both null, is equal right away.
            if (poTherapy1 == poTherapy2)
            {
                return true;
            }
            // Only one side is null here, so the records differ.
            if ((poTherapy1 == null) || (poTherapy2 == null))
            {
                return false;
            }

            // All twelve fields are compared. Guid and int fields match by value, the nullable
            // dates by lifted == (both null is equal, one null is unequal), and strings by ordinal
            // content. Example: two records that are equal except for Notes being null on one side
            // and the empty string on the other return false.
            return poTherapy1.PatientTherapyId == poTherapy2.PatientTherapyId
                && poTherapy1.PatientId == poTherapy2.PatientId
                && poTherapy1.DiabetesTherapyType == poTherapy2.DiabetesTherapyType
                && poTherapy1.DiabetesType == poTherapy2.DiabetesType
                && poTherapy1.DiagnosisDate == poTherapy2.DiagnosisDate
                && poTherapy1.Insulin == poTherapy2.Insulin
                && poTherapy1.LongActingInsulin == poTherapy2.LongActingInsulin
                && poTherapy1.NameOfPhysician == poTherapy2.NameOfPhysician
                && poTherapy1.ShortActingInsulin == poTherapy2.ShortActingInsulin
                && poTherapy1.TherapyEnd == poTherapy2.TherapyEnd
                && poTherapy1.TherapyStart == poTherapy2.TherapyStart
                && poTherapy1.Notes == poTherapy2.Notes;
        }

        #endregion
    }
}

/*
 * Models a patient's diabetes therapy as a view-model entity: diagnosis and therapy dates,
 * diabetes and therapy types, insulin names, physician name and notes. The constructor fills the
 * private fields directly, so during construction only Notes passes through SetProperty. Later
 * changes to any property go through SetProperty. EmptyTherapy builds a placeholder with NoInput
 * types, empty strings and no dates, and the two TherapyNeeds flags are derived from the therapy
 * type.
 */
using System;
using NodaTime;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
	/// <summary>
	/// PatientTherapy object and database mapping.
	/// A Patient is a cEntityViewModelBase and thus supports property changed
	/// notifications as well as synchronisation with the server database.
	/// </summary>
	public class cPatientTherapy : cEntityViewModelBase
	{
		public cPatientTherapy(Guid poId, Guid poPatientId, eDiabetesTherapyType pDiabetesTherapyType, LocalDate? pDiagnosisDate,
			eDiabetesType pDiabetesType, string pInsulin, string pLongActingInsulin, string pShortActingInsulin,
			string pNameOfPhysician, LocalDate? pTherapyEnd, LocalDate? pTherapyStart, string ptNotes)
		{
			mdtDiagnosisDate = pDiagnosisDate;
			meDiabetesType = pDiabetesType;
			moId = poId;
			moDiabetesTherapyType = pDiabetesTherapyType;
			mtInsulin = pInsulin;
			mtLongActingInsulin = pLongActingInsulin;
			moPatientId = poPatientId;
			mtNameOfPhysician = pNameOfPhysician;
			mtShortActingInsulin = pShortActingInsulin;
			mdTherapyEnd = pTherapyEnd;
			mdTherapyStart = pTherapyStart;
			// Notes is set through its property rather than its field, so it goes through
			// SetProperty while the other values do not.
			Notes = ptNotes;
		}

		private LocalDate? mdtDiagnosisDate;
		private LocalDate? mdTherapyEnd;
		private LocalDate? mdTherapyStart;
		private eDiabetesType meDiabetesType;
		private eDiabetesTherapyType moDiabetesTherapyType;
		private Guid moId;
		private Guid moPatientId;
		private string mtInsulin;
		private string mtLongActingInsulin;
		private string mtNameOfPhysician;
		private string mtShortActingInsulin;
		private string mtNotes;


		[NotNavigable]
		public static cPatientTherapy EmptyTherapy
		{
			get
			{
				// Builds a new object on every read with a fresh Guid.NewGuid id, so two reads
				// give different instances with different ids. PatientId is Guid.Empty, which ties
				// it to no patient.
				return new cPatientTherapy(Guid.NewGuid(),
				                           Guid.Empty,
				                           eDiabetesTherapyType.NoInput,
				                           null,
				                           eDiabetesType.NoInput,
				                           String.Empty,
				                           String.Empty,
				                           String.Empty,
				                           String.Empty,
				                           null,
				                           null,
										   string.Empty);
			}
		}

		public eDiabetesTherapyType DiabetesTherapyType
		{
			get
			{
				return moDiabetesTherapyType;
			}
			set
			{
				SetProperty(() => DiabetesTherapyType, ref moDiabetesTherapyType, value);
			}
		}

		public eDiabetesType DiabetesType
		{
			get
			{
				return meDiabetesType;
			}
			set
			{
				SetProperty(() => DiabetesType, ref meDiabetesType, value);
			}
		}

		public LocalDate? DiagnosisDate
		{
			get
			{
				return mdtDiagnosisDate;
			}
			set
			{
				SetProperty(() => DiagnosisDate, ref mdtDiagnosisDate, value);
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

		public string Insulin
		{
			get
			{
				return mtInsulin;
			}
			set
			{
				SetProperty(() => Insulin, ref mtInsulin, value);
			}
		}

		public string LongActingInsulin
		{
			get
			{
				return mtLongActingInsulin;
			}
			set
			{
				SetProperty(() => LongActingInsulin, ref mtLongActingInsulin, value);
			}
		}

		public string NameOfPhysician
		{
			get
			{
				return mtNameOfPhysician;
			}
			set
			{
				SetProperty(() => NameOfPhysician, ref mtNameOfPhysician, value);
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

		public Guid PatientId
		{
			get
			{
				return moPatientId;
			}
			set
			{
				SetProperty(() => PatientId, ref moPatientId, value);
			}
		}

		public string ShortActingInsulin
		{
			get
			{
				return mtShortActingInsulin;
			}
			set
			{
				SetProperty(() => ShortActingInsulin, ref mtShortActingInsulin, value);
			}
		}

		public LocalDate? TherapyEnd
		{
			get
			{
				return mdTherapyEnd;
			}
			set
			{
				SetProperty(() => TherapyEnd, ref mdTherapyEnd, value);
			}
		}

		public bool TherapyNeedsOneInsulinType
		{
			get
			{
				// True only for MDI; every other value, NoInput included, gives false.
				return DiabetesTherapyType == eDiabetesTherapyType.MDI;
			}
		}
		public bool TherapyNeedsTwoInsulinTypes
		{
			get
			{
				// Defined as the negation, so exactly one of the two flags is true. For example,
				// DiabetesTherapyType NoInput makes TherapyNeedsOneInsulinType false and this flag
				// true.
				return !TherapyNeedsOneInsulinType;
			}
		}
		
		public LocalDate? TherapyStart
		{
			get
			{
				return mdTherapyStart;
			}
			set
			{
				SetProperty(() => TherapyStart, ref mdTherapyStart, value);
			}
		}
	}
}

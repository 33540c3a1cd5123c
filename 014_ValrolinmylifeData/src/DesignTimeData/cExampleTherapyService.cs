using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;

namespace Valrolin.mylife.Data.DesignTimeData
{
	/// <summary>
	/// In-memory therapies. moTherapyList holds every therapy by its id. moPatientTherapyKeyMapping
	/// lists each patient's therapy ids in insertion order. A patient's current therapy is the
	/// first listed one without TherapyEnd.
	/// </summary>
	internal class cExampleTherapyService
	{
		#region Fields

		private readonly cDataTransportTypeConverters moConverters;
		private readonly IClock moClock;
		private readonly Dictionary<Guid, cPatientTherapyDTO> moTherapyList;
		private readonly Dictionary<Guid, List<Guid>> moPatientTherapyKeyMapping;
		private int miCounter = 3;

		#endregion

		#region Constructors

		public cExampleTherapyService(cDataTransportTypeConverters pConverters, IClock pClock)
		{
			moConverters = pConverters;
			moClock = pClock;

			// Force a load of the type converters. They must be loaded here
			// because during the Design instancing of classes Xamarin isn't able to find the 
			// classes *if* the type converter was referenced afterwards.
			// This is because the converters are loaded from an Object-as-a-Resource with
			// a Data Trigger, and so loaded late, whereas the type converter code is in the main
			// binary.
			cDiabetesTypeConverter loDiabetesTypeConverter = moConverters.DiabetesTypeConverter;
			cDiabetesTherapyTypeConverter loDiabetesTherapyTypeConverter = moConverters.DiabetesTherapyTypeConverter;
			cDateTypeConverter loDateTypeConverter = moConverters.DateTypeConverter;

			moTherapyList = new Dictionary<Guid, cPatientTherapyDTO>();
			moPatientTherapyKeyMapping = new Dictionary<Guid, List<Guid>>();
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown patient. Returns null when every therapy of
		/// the patient has ended.
		/// </summary>
		public cPatientTherapyDTO GetPatientTherapyByPatientId(Guid poPatientId)
		{
			foreach (Guid loID in moPatientTherapyKeyMapping[poPatientId])
			{
				if (!moTherapyList[loID].TherapyEnd.HasValue)
				{
					return (cPatientTherapyDTO)moTherapyList[loID].Clone();
				}
			}

			return null;
		}

		/// <summary>
		/// Not stored. Each call produces a new therapy id.
		/// </summary>
		public cPatientTherapyDTO GetEmptyPatientTherapyForPatient(Guid poPatientId)
		{
			return new cPatientTherapyDTO
			{
				PatientTherapyId = Guid.NewGuid(),
				PatientId = poPatientId,
				DiabetesTherapyType = moConverters.DiabetesTherapyTypeConverter.ToInt(eDiabetesTherapyType.NoInput),
				DiagnosisDate = null,
				TherapyStart = null,
				TherapyEnd = null,
				DiabetesType = moConverters.DiabetesTypeConverter.ToInt(eDiabetesType.NoInput)
			};
		}

		/// <summary>
		/// end current therapy and start a new one
		/// </summary>
		/// <param name="patientTherapy"></param>
		/// <returns></returns>
		public cPatientTherapyDTO UpdateTherapy(cPatientTherapyDTO patientTherapy)
		{
			// The patient must already be registered through AddTherapy, or the lookup throws. A
			// current therapy without TherapyStart is a placeholder and is filled in place.
			// Otherwise the current therapy is closed at local DateTime.Now and the input is added
			// as a new therapy.
			cPatientTherapyDTO curTherapy = null;
			foreach (Guid tId in moPatientTherapyKeyMapping[patientTherapy.PatientId])
			{
				if (!moTherapyList[tId].TherapyEnd.HasValue)
				{
					curTherapy = moTherapyList[tId];
					break;
				}
			}

			if (curTherapy != null)
			{
				if (curTherapy.TherapyStart == null)
				{
					// shows at always.first innitialisation that there is no therapy yet
					this.UpdateEmptyTherapy(curTherapy, patientTherapy);
					return curTherapy.Clone() as cPatientTherapyDTO;
				}

				// set end date of current Therapy
				curTherapy.TherapyEnd = DateTime.Now;
			}

			// The caller's object receives the new id and is stored itself. Only the returned
			// value is a clone.
			patientTherapy.PatientTherapyId = Guid.NewGuid();
			moTherapyList.Add(patientTherapy.PatientTherapyId, patientTherapy);
			moPatientTherapyKeyMapping[patientTherapy.PatientId].Add(patientTherapy.PatientTherapyId);

			return patientTherapy.Clone() as cPatientTherapyDTO;
		}

		/// <summary>
		/// Update current empty Therapy with new values
		/// </summary>
		/// <param name="existingTherapy"></param>
		/// <param name="patientTherapy"></param>
		private void UpdateEmptyTherapy(cPatientTherapyDTO existingTherapy, cPatientTherapyDTO patientTherapy)
		{
			// Ids are not copied, so the entry stays under its existing keys.
			existingTherapy.DiabetesTherapyType = patientTherapy.DiabetesTherapyType;
			existingTherapy.DiabetesType = patientTherapy.DiabetesType;
			existingTherapy.DiagnosisDate = patientTherapy.DiagnosisDate;
			existingTherapy.Insulin = patientTherapy.Insulin;
			existingTherapy.LongActingInsulin = patientTherapy.LongActingInsulin;
			existingTherapy.ShortActingInsulin = patientTherapy.ShortActingInsulin;
			existingTherapy.TherapyStart = patientTherapy.TherapyStart;
			existingTherapy.TherapyEnd = patientTherapy.TherapyEnd;
			existingTherapy.NameOfPhysician = patientTherapy.NameOfPhysician;
		}

		/// <summary>
		/// Registers a patient's first therapy. Either Add throws on a duplicate therapy id or on a
		/// patient who is already registered. If the second Add throws, the therapy stays in
		/// moTherapyList.
		/// </summary>
		public cPatientTherapyDTO AddTherapy(cPatientTherapyDTO pTherapy)
		{
			moTherapyList.Add(pTherapy.PatientTherapyId, pTherapy);
			moPatientTherapyKeyMapping.Add(pTherapy.PatientId, new List<Guid> { pTherapy.PatientTherapyId });

			return (cPatientTherapyDTO)pTherapy.Clone();
		}

		#endregion
	}
}

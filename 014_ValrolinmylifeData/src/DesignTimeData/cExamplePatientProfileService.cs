/*
 * Keeps patient profiles in an in-memory dictionary keyed by patient id, for use as example data.
 * AddProfile and UpdateProfile write entries and GetPatientProfileByPatientId reads them, and each
 * of these three returns the result of Clone rather than the stored object. The static
 * GetPatientProfileFromDomainValues turns domain values into a profile through the blood glucose
 * and time converters without touching the dictionary. GetEmptyPatientProfileForPatient builds a
 * profile that is never stored.
 */
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Data.DesignTimeData
{
	internal class cExamplePatientProfileService
	{
		/// <summary>
		/// Stored profiles keyed by PatientId; the dictionary starts empty, so every lookup fails
		/// until AddProfile or UpdateProfile has run for that id.
		/// </summary>
		private readonly Dictionary<Guid, cPatientProfileDTO> mPatientProfiles;

		public cExamplePatientProfileService(cDataTransportTypeConverters pConverters)
		{
			cBloodGlucoseTypeConverter loBloodGlucoseTypeConverter = pConverters.BloodGlucoseConverter;
			mPatientProfiles = new Dictionary<Guid, cPatientProfileDTO>();
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for an unknown id, and the cast
		/// throws InvalidCastException if Clone returns anything other than a cPatientProfileDTO.
		/// </summary>
		public cPatientProfileDTO GetPatientProfileByPatientId(Guid pPatientId)
		{
			return (cPatientProfileDTO)mPatientProfiles[pPatientId].Clone();
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the PatientId is already present, so each
		/// patient can be added only once and UpdateProfile must be used to replace a profile.
		/// Unlike UpdateProfile, this stores the caller's own instance, so later changes the caller
		/// makes to it show up in the store.
		/// </summary>
		public cPatientProfileDTO AddProfile(cPatientProfileDTO pPatientProfile)
		{
			mPatientProfiles.Add(pPatientProfile.PatientId, pPatientProfile);
			return GetPatientProfileByPatientId(pPatientProfile.PatientId);
		}

		/// <summary>
		/// The indexer setter inserts or replaces, so this also works for a patient never passed to
		/// AddProfile; the stored value is the input's Clone, and the result is a further Clone of
		/// that entry.
		/// </summary>
		public cPatientProfileDTO UpdateProfile(cPatientProfileDTO pPatientProfile)
		{
			mPatientProfiles[pPatientProfile.PatientId] = (cPatientProfileDTO)pPatientProfile.Clone();
			return (cPatientProfileDTO)mPatientProfiles[pPatientProfile.PatientId].Clone();
		}

		/// <summary>
		/// Static and independent of the store: sBloodGlucose values become text through the blood
		/// glucose converter, LocalTime values become long through ToLongInt, and the int
		/// thresholds are copied unchanged.
		/// </summary>
		public static cPatientProfileDTO GetPatientProfileFromDomainValues(
			cDataTransportTypeConverters pConverters,
			Guid poPatientId,
			sBloodGlucose pCalculatedA1CExcellentSmallerThan,
			sBloodGlucose pCalculatedA1CGoodSmallerThan,
			sBloodGlucose pCalculatedA1CSatisfactorySmallerThan,
			int pFrequencyBgExcellentGreaterThan,
			int pFrequencyBgGoodGreaterThan,
			int pFrequencyBgSatisfactoryGreaterThan,
			sBloodGlucose pGlucoseHyper,
			sBloodGlucose pGlucoseTargetLower,
			sBloodGlucose pGlucoseTargetUpper,
			int pPostprandialLevelExcellentSmallerThan,
			int pPostprandialLevelGoodSmallerThan,
			int pPostprandialLevelSatisfactorySmallerThan,
			int pStandardDeviationExcellentSmallerThan,
			int pStandardDeviationGoodSmallerThan,
			int pStandardDeviationSatisfactorySmallerThan,
			NodaTime.LocalTime pNightTimeRangeFrom,
			NodaTime.LocalTime pNightTimeRangeTo,
			NodaTime.LocalTime pBeforeBreakfastTimeRangeFrom,
			NodaTime.LocalTime pBeforeBreakfastTimeRangeTo,
			NodaTime.LocalTime pAfterBreakfastTimeRangeFrom,
			NodaTime.LocalTime pAfterBreakfastTimeRangeTo,
			NodaTime.LocalTime pBeforeLunchTimeRangeFrom,
			NodaTime.LocalTime pBeforeLunchTimeRangeTo,
			NodaTime.LocalTime pAfterLunchTimeRangeFrom,
			NodaTime.LocalTime pAfterLunchTimeRangeTo,
			NodaTime.LocalTime pBeforeDinnerTimeRangeFrom,
			NodaTime.LocalTime pBeforeDinnerTimeRangeTo,
			NodaTime.LocalTime pAfterDinnerTimeRangeFrom,
			NodaTime.LocalTime pAfterDinnerTimeRangeTo
			)
		{
			cBloodGlucoseTypeConverter loBloodGlucoseTypeConverter = pConverters.BloodGlucoseConverter;
			cTimeTypeConverter loTimeTypeConverter = pConverters.TimeTypeConverter;

			// The pCalculatedA1C… arguments fill the AvBloodGlucoseReading… properties and the
			// pPostprandialLevel… arguments fill AvNumberOfHypos…, so callers must pass values in
			// this parameter order.
			return new cPatientProfileDTO
			{
				PatientId = poPatientId,
				AvBloodGlucoseReadingExcellentSmallerThan = loBloodGlucoseTypeConverter.ToText(pCalculatedA1CExcellentSmallerThan),
				AvBloodGlucoseReadingGoodSmallerThan = loBloodGlucoseTypeConverter.ToText(pCalculatedA1CGoodSmallerThan),
				AvBloodGlucoseReadingSatisfactorySmallerThan = loBloodGlucoseTypeConverter.ToText(pCalculatedA1CSatisfactorySmallerThan),
				FrequencyBgExcellentGreaterThan = pFrequencyBgExcellentGreaterThan,
				FrequencyBgGoodGreaterThan = pFrequencyBgGoodGreaterThan,
				FrequencyBgSatisfactoryGreaterThan = pFrequencyBgSatisfactoryGreaterThan,
				GlucoseHyper = loBloodGlucoseTypeConverter.ToText(pGlucoseHyper),
				GlucoseTargetLower = loBloodGlucoseTypeConverter.ToText(pGlucoseTargetLower),
				GlucoseTargetUpper = loBloodGlucoseTypeConverter.ToText(pGlucoseTargetUpper),
				AvNumberOfHyposExcellentSmallerThan = pPostprandialLevelExcellentSmallerThan,
				AvNumberOfHyposGoodSmallerThan = pPostprandialLevelGoodSmallerThan,
				AvNumberOfHyposSatisfactorySmallerThan = pPostprandialLevelSatisfactorySmallerThan,
				StandardDeviationExcellentSmallerThan = pStandardDeviationExcellentSmallerThan,
				StandardDeviationGoodSmallerThan = pStandardDeviationGoodSmallerThan,
				StandardDeviationSatisfactorySmallerThan = pStandardDeviationSatisfactorySmallerThan,
				NightTimeRangeFrom = loTimeTypeConverter.ToLongInt(pNightTimeRangeFrom),
				NightTimeRangeTo = loTimeTypeConverter.ToLongInt(pNightTimeRangeTo),
				BeforeBreakfastTimeRangeFrom = loTimeTypeConverter.ToLongInt(pBeforeBreakfastTimeRangeFrom),
				BeforeBreakfastTimeRangeTo = loTimeTypeConverter.ToLongInt(pBeforeBreakfastTimeRangeTo),
				AfterBreakfastTimeRangeFrom = loTimeTypeConverter.ToLongInt(pAfterBreakfastTimeRangeFrom),
				AfterBreakfastTimeRangeTo = loTimeTypeConverter.ToLongInt(pAfterBreakfastTimeRangeTo),
				BeforeLunchTimeRangeFrom = loTimeTypeConverter.ToLongInt(pBeforeLunchTimeRangeFrom),
				BeforeLunchTimeRangeTo = loTimeTypeConverter.ToLongInt(pBeforeLunchTimeRangeTo),
				AfterLunchTimeRangeFrom = loTimeTypeConverter.ToLongInt(pAfterLunchTimeRangeFrom),
				AfterLunchTimeRangeTo = loTimeTypeConverter.ToLongInt(pAfterLunchTimeRangeTo),
				BeforeDinnerTimeRangeFrom = loTimeTypeConverter.ToLongInt(pBeforeDinnerTimeRangeFrom),
				BeforeDinnerTimeRangeTo = loTimeTypeConverter.ToLongInt(pBeforeDinnerTimeRangeTo),
				AfterDinnerTimeRangeFrom = loTimeTypeConverter.ToLongInt(pAfterDinnerTimeRangeFrom),
				AfterDinnerTimeRangeTo = loTimeTypeConverter.ToLongInt(pAfterDinnerTimeRangeTo)
			};
		}

		/// <summary>
		/// Only PatientId is assigned here; the profile is not added to the dictionary, so
		/// GetPatientProfileByPatientId still throws for this id until the profile is saved.
		/// </summary>
		public cPatientProfileDTO GetEmptyPatientProfileForPatient(Guid poId)
		{
			cPatientProfileDTO loPatientProfile = new cPatientProfileDTO
			{
				PatientId = poId
			};

			return (cPatientProfileDTO)loPatientProfile.Clone();
		}
	}
}

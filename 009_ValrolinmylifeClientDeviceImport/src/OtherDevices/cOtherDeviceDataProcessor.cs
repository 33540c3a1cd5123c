using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;
using NodaTime;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
	/// <summary>
	/// Handles importing and processing of data from other devices 
	/// </summary>
	public class cOtherDeviceDataProcessor : cDeviceImportDataProcessor
	{
		/// <summary>
		/// Data type of a basal profile entry read from the device
		/// </summary>
		private const int BASAL_PROFILE_DATA_TYPE = 10;

		private const int EVENT_TYPE_BASAL_TEMP_PROFILE = 4;
		private const int EVENT_TYPE_BOLUS = 5;
		private const int EVENT_TYPE_EXTENDED_BOLUS = 6;
		private const int EVENT_TYPE_COMBINED_BOLUS = 7;
		private const int EVENT_TYPE_INSULIN_CHANGE_START = 10;
		private const int EVENT_TYPE_INSULIN_CHANGE_CANCEL = 11;
		private const int EVENT_TYPE_INSULIN_RESET_START = 12;
		private const int EVENT_TYPE_INSULIN_RESET_END = 13;
		private const int EVENT_TYPE_OTHER_NOTICE = 14;
		private const int EVENT_TYPE_DATE_CHANGED = 15;
		private const int EVENT_TYPE_TIME_CHANGED = 16;
		private const int EVENT_TYPE_BASAL_PROFILE = 17;
		private const int EVENT_TYPE_NOTIFICATION = 18;

		/// <summary>
		/// The accumulated total insulin dose correction factor.
		/// </summary>
		private cOtherDeviceTotalInsulinCorrection moTotalInsulinCorrection;

		/// <summary>
		/// Date time service for local DateTime handling
		/// </summary>
		private readonly cDateTimeService moDateTimeService;
		/// <summary>
		/// prepared Data from Driver
		/// </summary>
		private cOtherDevicePrepareData moPreparedData;
		/// <summary>
		/// Event Service to delete Events
		/// </summary>
		iEventService moEventService;


		/// <summary>
		/// Initializes a new instance of the cOtherDeviceDataProcessor class
		/// </summary>
		/// <param name="poEventFactory">Event factory to create new Events</param>
		/// <param name="poDateTimeService">Datetime service</param>
		/// <param name="poEventService">Event service</param>
		/// <param name="poPreparedData">Prepared Data with informations from Driver</param>
		public cOtherDeviceDataProcessor (cEventFactory poEventFactory, 
			cDateTimeService poDateTimeService, iEventService poEventService, cOtherDevicePrepareData poPreparedData) : base(poEventFactory)
		{
			// Logging is wrapped in its own try block, so a failing ToString on a null argument
			// cannot stop construction.
			try
			{
				aLogger.LogDebug(GetType(), $"public cOtherDeviceDataProcessor ( cEventFactory poEventFactory,  cDateTimeService poDateTimeService , iEventService poEventService , cOtherDevicePrepareData poPreparedData, {poEventFactory.ToString ()}, poDateTimeService : {poDateTimeService.Clock?.ToString ()}{poDateTimeService.Now.ToString ()}, {poDateTimeService.ToString ()}, poEventService : {poEventService.ToString ()}" +
					$"DeviceTypeGUID : { poPreparedData.DeviceTypeGUID.ToString ()}" +
					$"DurationRemarks : { poPreparedData.DurationRemarks?.ToString ()}" +
					$"Markers : { poPreparedData.Markers.ToString ()}" +
					$" )" +
					$" {{   ....  }}");
			}
			catch (Exception ex)
			{
				aLogger.LogException(this, ex);
			}
			moDateTimeService = poDateTimeService;
			moEventService = poEventService;
			moPreparedData = poPreparedData;
			moTotalInsulinCorrection = new cOtherDeviceTotalInsulinCorrection(moDateTimeService);
		}

		/// <summary>
		/// Process an Event <see cref="cEvent"/> to calculate various Data from mylife events
		/// </summary>
		/// <param name="poEvent"></param>
		protected void ProcessEvent(cEvent poEvent)
		{
			// Runs every completed event through the total insulin correction, before any bolus
			// merging.
			moTotalInsulinCorrection.ProcessEvent(poEvent); // Prozess Event with Insulin Total Correction 
		}

		/// <summary>
		/// Post processess a complete event.
		/// </summary>
		/// <param name="poEvent">The event.</param>
		/// <param name="poEntry">The entry.</param>
		/// <param name="poDeviceImportData">The device import data.</param>
		/// <param name="lbCanBeMergedInResultSet">if set to <c>true</c> [lb can be merged in result set].</param>
		protected override void ProcessCompleteEvent(cEvent poEvent, cDeviceImportEntry poEntry, 
			cDeviceImportData poDeviceImportData, out bool lbCanBeMergedInResultSet)
		{
			this.ProcessEvent(poEvent); // process other data types, such as calculation of XTotDCF values
			
			// An extended bolus with a plain bolus at the same time before it is merged into one
			// combined bolus. The plain bolus is removed from the data set and the combined bolus
			// added, so neither of the two separate events stays.
			if (TryConvertImmediateAndExtendedToCombinedBolus (poEvent, poDeviceImportData.DeviceDataSet.Events, out var liIndex, out cEvent loEvent))
			{
				poDeviceImportData.DeviceDataSet.Events.RemoveAt (liIndex);
				poDeviceImportData.DeviceDataSet.Events.Add (loEvent);
				lbCanBeMergedInResultSet = false;
			}
			else
			{
				cDeviceImportMeterData loValue = ((cOtherDeviceImportEntry)poEntry).DeviceImportMeterData;
				// Basal profile readouts are not merged into the result set, because their entries
				// come from GetAutoGeneratedEvents.
				lbCanBeMergedInResultSet = loValue.DataType != BASAL_PROFILE_DATA_TYPE;
			}
		}

		/// <summary>
		/// Handles received delay bolus events.
		/// </summary>
		private bool TryConvertImmediateAndExtendedToCombinedBolus(cEvent poEvent, List<cEvent> poPreviousEvents,
			out int piImmediateIndex, out cEvent poCombinedBolus)
		{
			if (poEvent.EventTypeId == EVENT_TYPE_EXTENDED_BOLUS)
			{
				//Check if one of the previous extended bolus has the same start time and convert to a combined bolus.
				bool lbContinue = true;
				// Walks back only through the events at the extended bolus's own time and stops at
				// the first event with another time. Index 0 is never checked, and the single '&'
				// has the same effect here as '&&'.
				for (int liIndex = poPreviousEvents.Count - 1; liIndex > 0 & lbContinue; liIndex--)
				{
					cEvent loPreviousEvent = poPreviousEvents[liIndex];
					lbContinue = loPreviousEvent.EventDateTime == poEvent.EventDateTime;
					if (lbContinue && loPreviousEvent.EventTypeId == EVENT_TYPE_BOLUS)
					{
						cEventBolus loPreviousBolus = (cEventBolus)loPreviousEvent;
						// Only the extended bolus supplies the calculator values. The immediate
						// bolus supplies its amount, calculated and cancelled flags and bolus
						// type.
						cEventExtendedBolus loExtendedBolus = (cEventExtendedBolus)poEvent;
						string lsEncodedEventValue = cEventValuesEncoder.EncodeBolusCombinedEventValues(
							loExtendedBolus.AmountOfBolus, loPreviousBolus.AmountOfBolus, loExtendedBolus.DurationInMin,
							loPreviousBolus.Calculated, loPreviousBolus.CalculatedAmountOfBolus, loPreviousBolus.Cancelled,
							loPreviousBolus.BolusType,
							loExtendedBolus.SuggestedMealBolus, loExtendedBolus.SuggestedCorrectionBolus,
							loExtendedBolus.CalcCarbs, loExtendedBolus.CalcICRatio, loExtendedBolus.CalcBG,
							loExtendedBolus.CalcTargetBG, loExtendedBolus.CalcCorrectionFactor,
							loExtendedBolus.CalcDurationInsulinActivity, loExtendedBolus.IOB,
							loExtendedBolus.IobAdjustmentInU, loExtendedBolus.BGCorrectionInU,
							loExtendedBolus.IOBHandlingMode);
						poCombinedBolus = moEventFactory.FromImportDataValues(Guid.NewGuid(),
							poEvent.PatientId, poEvent.EventDateTime, lsEncodedEventValue,
							EVENT_TYPE_COMBINED_BOLUS,
							null, null,poEvent.EventSourceIsManualEntry, 0u, false, true);
						piImmediateIndex = liIndex;
						return true;
					}
				}
			}
			piImmediateIndex = 0;
			poCombinedBolus = null;
			return false;
		}

		/// <summary>
		/// This function generates automatically  <see cref="cEvent"/> events. FOr example an serores device generates automatically an <see cref="cStrip"/>
		/// event from a blood glucose event.
		/// </summary>
		/// <param name="poImportData">current <see cref="cDeviceImportData"/></param>
		/// <returns>list of genreated  <see cref="cEvent"/>s .</returns>
		protected override IEnumerable<cEvent> GetAutoGeneratedEvents(cDeviceImportData poImportData)
		{
			try
			{
				aLogger.LogDebug(GetType(), $" override IEnumerable<{nameof(cEvent)}> GetAutoGeneratedEvents( {nameof(cDeviceImportData)} poImportData )  " +
					$" poImportData : {poImportData.ToString ()} PcDateTimeOnReadout : { poImportData.PcDateTimeOnReadout.ToString () } poImportData : { poImportData.LastDeviceUpload?.ToString ()} poImportData : { poImportData.Device?.ToString ()} poImportData : { poImportData.DataCorrectionByUserIsNeeded.ToString ()}");
			}
			catch (Exception ex)
			{
				aLogger.LogException(this, ex);
			}
			/*
			 * insert markers here only if we want to insert events that are not to be found
			 * elsewhere at another place.
			 * DO NOT use poImportData.DeviceDataSet.Events.Add (loEvent) to add our created events
			 * as this leads to a doubling of the events (result is then 2x addded to the total).
			 * This results in dbl. events in the database (and they can't be deleted
			 * and re-added as then the aggregates will be corrupt)
			 */
			List<cEvent> loResult = new List<cEvent>();

			// Basal rates go first, so marker events are added to the same result list after them.
			GenerateBasalRates(poImportData, loResult);
			GenerateMylifeEventMarkers(poImportData.DeviceDataSet.PatientId, loResult);
			return loResult;
		}

		/// <summary>
		/// Generates the basal rates from values read from the pump.
		/// </summary>
		/// <param name="poImportData">The import data.</param>
		/// <param name="poResult">The result.</param>
		protected void GenerateBasalRates(cDeviceImportData poImportData, List<cEvent> poResult)
		{

			try
			{
				aLogger.LogDebug(GetType(), $" protected int GenerateBasalRates( {nameof(cDeviceImportData)} poImportData , List << poResult  )  " +
					$" poImportData : {poImportData.ToString ()} PcDateTimeOnReadout : { poImportData.PcDateTimeOnReadout.ToString ()} poImportData.LastDeviceUpload    : { poImportData.LastDeviceUpload?.ToString ()} poImportData.Device    : { poImportData.Device?.ToString ()} poImportData.DataCorrectionByUserIsNeeded   : { poImportData.DataCorrectionByUserIsNeeded.ToString ()},  poresult.count :  { poResult.Count.ToString () }");
			}
			catch (Exception ex)
			{
				aLogger.LogException(this, ex);
			}

			foreach (cDeviceImportEntry loCurrentEntry in poImportData.DeviceReadoutEntries)
			{
				cOtherDeviceImportEntry loEntry = (cOtherDeviceImportEntry)loCurrentEntry;
				int liDataType = loEntry.DeviceImportMeterData.DataType;
				Guid loPatientId = poImportData.DeviceDataSet.PatientId;

				if (liDataType == BASAL_PROFILE_DATA_TYPE)
				{
					// The cleanup is deferred to post-processing, so it runs against the stored
					// events of that day after this import has been saved.
					AddPostProcessingAction(() => Remove0BasalRateAt0(loPatientId, loEntry.EventDateTime));
					GenerateBasalRateFromValue(loPatientId, poResult, loEntry.DeviceImportMeterData);
				}
			}

		}

		/// <summary>
		/// Of the basal entries at exactly 00:00:00 local time, removes the zero, non-temporary
		/// ones added in addition to a real midnight rate. Nothing happens when there are none or
		/// only one.
		/// </summary>
		private void Remove0BasalRateAt0(Guid poPatientId, Instant poBasalProfileEventDateTime)
		{
			LocalDateTime loBasalProfileDateTime = moDateTimeService.GetAsLocalDateTime(poBasalProfileEventDateTime);
			LocalDate ldEvents = new LocalDate(loBasalProfileDateTime.Year,loBasalProfileDateTime.Month, loBasalProfileDateTime.Day);
			cEvent[] loCurrentBasalSchedules 
				= moEventService.GetEventsMatching(poPatientId, ldEvents,ldEvents, 
					delegate (cEventDTO loEvent)
					{
						LocalDateTime dtEvent 
							= moDateTimeService.GetAsLocalDateTime(Instant.FromUnixTimeTicks(loEvent.EventDateTime));
						return 
							loEvent.EventTypeId == EVENT_TYPE_BASAL_PROFILE
							&& dtEvent.Hour == 0 && dtEvent.Minute == 0 && dtEvent.Second == 0;
					});
			if (loCurrentBasalSchedules.Length > 1)
			{ // was recording addded the scheduel at 0:0
				cEvent[] loCurrentBasalSchedulesAt0x0
					= loCurrentBasalSchedules.Where(delegate (cEvent loEvent)
					{
						decimal lrBasalEventValue;
						bool lbIsTemp;
						cEventValuesEncoder.DecodeBasalRateEventValues(loEvent.InformationFromDevice, out lrBasalEventValue, out lbIsTemp);
						return lrBasalEventValue == decimal.Zero && !lbIsTemp;
					}).ToArray();

				IEnumerable<cEvent> loToDelete;
				// When every midnight entry is a zero rate, the one edited most recently is kept,
				// so the day still starts with one rate.
				if (loCurrentBasalSchedules.Length == loCurrentBasalSchedulesAt0x0.Length)
				{ // all where at 0:0 Skip newest
					loToDelete = loCurrentBasalSchedulesAt0x0
						.OrderByDescending(loEvent => loEvent.LastEditTimeStamp).Skip(1);
				}
				else
				{ // not all where at 0:0
					// Any other midnight entry exists, so every zero entry is deleted.
					loToDelete = loCurrentBasalSchedulesAt0x0;
				}
				foreach (cEvent loToDeleteEvent in loToDelete)
				{
					moEventService.DeleteEvent(loToDeleteEvent);
				}
			}
		}

		/// <summary>
		/// Add To Results List 1 Event<see cref="cEvent"/>
		/// Manage List of Events adding
		/// </summary>
		/// <param name="poEventDateTime"></param>
		/// <param name="poPatientId"></param>
		/// <param name="poGeneratedBasalRateDateTimes"></param>
		/// <param name="poResult"></param>
		protected void Add0BasalRateAt0( LocalDateTime poEventDateTime, Guid poPatientId, List<LocalDateTime> poGeneratedBasalRateDateTimes, List<cEvent> poResult)
		{
			// Check Time is 0:0 Time
			LocalDateTime ldtTimeAt0x0
				= new LocalDateTime (poEventDateTime.Year, poEventDateTime.Month, poEventDateTime.Day, 0, 0);
			if (!poGeneratedBasalRateDateTimes.Contains(ldtTimeAt0x0))
			{
				Instant lldtTimeAt0x0= moDateTimeService.ConvertToInstant(ldtTimeAt0x0);
				cEvent loEvent 
					= moEventFactory.FromImportDataValues(Guid.NewGuid(), poPatientId, lldtTimeAt0x0
					, cEventValuesEncoder.EncodeBasalRateEventValues(decimal.Zero, false)
					, EVENT_TYPE_BASAL_PROFILE
					, null, null
					, false, 0u, false, true);
				poResult.Add(loEvent);
				poGeneratedBasalRateDateTimes.Add(ldtTimeAt0x0);
			}
		}
		protected void GenerateMylifeEventMarkers(Guid poPatientId, List<cEvent> poResult)
		{
			/*
			 * insert markers here only if we want tp insert events that are not to be found
			 * elsewhere at another place.
			 * DO NOT use poImportData.DeviceDataSet.Events.Add (loEvent) to add our created events
			 * as this leads to a doubling of the events (result is then 2x addded to the total).
			 * This results in dbl. events in the database (and they can't be deleted
			 * and re-added as then the aggregates will be corrupt)
			 */
			List<LocalDateTime> loGenerateBasalRateEvents = new List<LocalDateTime>();

			foreach (cOmnipodMylifeDataReader.cEventMarkerOmnipod loEventMarker in moPreparedData.MylifeEventMarkerList)
			{
				int liEventType = -1;
				string lsEventInfo = string.Empty;
				string lsValue = string.Empty;
				string lsOperator = null;
				switch ((cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType)loEventMarker.MarkerType)
				{
					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.ACTIVATE:
						liEventType = EVENT_TYPE_INSULIN_CHANGE_START;
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.DEACTIVATE:
						liEventType = EVENT_TYPE_INSULIN_CHANGE_CANCEL;
						// Deactivating the pod also adds a zero basal rate at midnight of that
						// day. The post-processing cleanup later removes it again when a real
						// profile exists for that midnight.
						Add0BasalRateAt0(loEventMarker.EventDateTime, poPatientId, loGenerateBasalRateEvents,poResult);
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.RESUME:
						liEventType = EVENT_TYPE_INSULIN_RESET_END; 
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.SUSPEND:
						liEventType = EVENT_TYPE_INSULIN_RESET_START;
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.ALARM:
						liEventType = EVENT_TYPE_OTHER_NOTICE;
						lsEventInfo = loEventMarker.Value;
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.INDICATION:
						liEventType 
							= EVENT_TYPE_NOTIFICATION;
						lsEventInfo = loEventMarker.Value;
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.CHANGED_DATE:
						liEventType = EVENT_TYPE_DATE_CHANGED;
						// The marker is expected as day.month.year. Text that does not match is
						// stored as it is. Numbers that match but are out of range, such as month
						// 13, make the LocalDate constructor throw.
						Match loMatch = Regex.Match(loEventMarker.Value, "^(?<day>\\d+)\\.(?<month>\\d+)\\.(?<year>\\d+)$");
						if (loMatch.Success)
						{
							lsEventInfo = cDateChangedEventCodec.Encode(new LocalDate(
								int.Parse(loMatch.Groups["year"].Value), int.Parse(loMatch.Groups["month"].Value), int.Parse(loMatch.Groups["day"].Value)));
						}
						else
						{
							lsEventInfo = loEventMarker.Value;
						}
						break;

					case cOmnipodMylifeDataReader.cEventMarkerOmnipod.eOmnipodMarkerType.CHANGED_TIME:
						liEventType = EVENT_TYPE_TIME_CHANGED;
						// The marker is expected as hour:minute, with the same rule as the date:
						// text that does not match is stored unchanged, out-of-range numbers
						// throw.
						loMatch = Regex.Match(loEventMarker.Value, "^(?<hour>\\d+)\\:(?<minute>\\d+)$");
						if (loMatch.Success)
						{
							lsEventInfo = cTimeChangedEventCodec.Encode(new LocalTime(
								int.Parse(loMatch.Groups["hour"].Value), int.Parse(loMatch.Groups["minute"].Value)));
						}
						else
						{
							lsEventInfo = loEventMarker.Value;
						}
						break;

				}
				// Marker types not handled above keep -1 and create no event.
				if (liEventType != -1)
				{
					cEvent loEvent = moEventFactory.FromImportDataValues(Guid.NewGuid(),
						poPatientId, moDateTimeService.ConvertToInstant(loEventMarker.EventDateTime),
						lsEventInfo, liEventType, lsOperator, lsValue
						, false, 0, false,true);
					poResult.Add(loEvent);
				}
			}

		}
		
		private void GenerateBasalRateFromValue(Guid poPatientId, List<cEvent> poResult, cDeviceImportMeterData poValue)
		{
			// The day's profile always starts at local midnight of the readout timestamp, whatever
			// time of day that timestamp has.
			LocalDateTime loBasalProfileDateTime = new LocalDateTime(poValue.Timestamp.Year, poValue.Timestamp.Month, poValue.Timestamp.Day, 0, 0);
			LocalDate loDate = loBasalProfileDateTime.Date;
			try
			{
				List<cBasalEventData> loEvents = getBasalRateListFromSidiaryDriver(poValue.Value, loBasalProfileDateTime);
				getTemporaryBasalsForOneDay(loDate, ref loEvents);
				// Merges profile segments and temporary rates into one timeline sorted by start
				// time. The walk below depends on this order.
				loEvents.Sort(delegate (cBasalEventData loItem1, cBasalEventData loItem2) { return loItem1.DateTime.CompareTo(loItem2.DateTime); });
				// ldNextEvent marks the end of the running temporary rate. Before any temporary
				// rate it is set beyond the day, so the check below cannot fire.
				LocalDateTime ldNextEvent = LocalDateTime.FromDateTime(DateTime.Today.AddDays(1));
				decimal lrTempRate = default(decimal);
				// ltTempEnd is the last minute covered by a temporary rate. Starting at the
				// minimum means that no temporary rate is running.
				LocalDateTime ltTempEnd = LocalDateTime.FromDateTime(DateTime.MinValue);
				foreach (cBasalEventData loEvent in loEvents)
				{
					bool lbIsTemp = loEvent.IsTemp ?? false;
					// A temporary rate that started on the previous day creates no entries; it
					// only sets ltTempEnd, so temporary rates starting while it runs get no
					// temporary profile event of their own.
					if (loEvent.DateTime.Date < loDate && lbIsTemp) // rate from previous day, just in case
					{
						if (lbIsTemp) // calculate future temp navigator event
						{
							ltTempEnd = loEvent.DateTime.PlusMinutes(loEvent.Duration.Value).PlusMinutes(-1);
						}
					}
					else // rate of actual day
					{
						// An entry that starts after the running temporary rate has already ended
						// first gets an extra basal entry at the end of the temporary rate,
						// carrying the temporary rate value.
						if (ldNextEvent < loEvent.DateTime)
						{
							cEvent loPreviousEvent = moEventFactory.FromImportDataValues(Guid.NewGuid(),
								poPatientId, moDateTimeService.ConvertToInstant(ldNextEvent), cEventValuesEncoder.EncodeBasalRateEventValues(lrTempRate, false),
								EVENT_TYPE_BASAL_PROFILE,
								null, null, false, 0, false, true);
							poResult.Add(loPreviousEvent);
						}
						lrTempRate = default(decimal);
						ldNextEvent = LocalDateTime.FromDateTime(DateTime.Today.AddDays(1)); // after this, no more event entries
						cEvent loEventData = moEventFactory.FromImportDataValues(Guid.NewGuid(),
							poPatientId, moDateTimeService.ConvertToInstant(loEvent.DateTime),
							cEventValuesEncoder.EncodeBasalRateEventValues(loEvent.Value.Value, lbIsTemp),
							EVENT_TYPE_BASAL_PROFILE,
							null, null, false, 0, false, true);
						poResult.Add(loEventData);
						// A temporary profile event is only written when no earlier temporary rate
						// is still running at this start. A temporary rate at 10:00 for 60 minutes
						// blocks another at 10:30, but not one at 11:00.
						if (lbIsTemp && ltTempEnd <= loEvent.DateTime) // temp and no override
						{ // calculate percentage
							// The device gives a relative percentage, which is turned into an
							// absolute one: -30 becomes 70 and +50 becomes 150. A zero stays 0 and
							// is not turned into 100.
							int liTempRate = (int)Math.Round(loEvent.Percentage ?? 0M);
							if (liTempRate != 0)
								liTempRate = 100 + liTempRate; // Omnipod sends relative values (%); navigator event needs absolute value in % (100% + absolute deviation)
							cEvent loTemporaryEvent = moEventFactory.FromImportDataValues(Guid.NewGuid(),
								poPatientId, moDateTimeService.ConvertToInstant(loEvent.DateTime),
								cEventValuesEncoder.EncodeBasalBasalProfileTempEventValues(liTempRate, loEvent.Duration ?? 0, loEvent.Value.Value),
								EVENT_TYPE_BASAL_TEMP_PROFILE,
								null, null, false, 0, false, true);
							poResult.Add(loTemporaryEvent);
							// For a temporary rate at 10:00 for 60 minutes, ldNextEvent is 11:00
							// and ltTempEnd is 10:59.
							ldNextEvent = loEvent.DateTime.PlusMinutes(loEvent.Duration.Value); //save end of temporary for next event
							lrTempRate = loEvent.Value.Value;
							ltTempEnd = ldNextEvent.PlusMinutes(-1);
						}
					}
				}
			}
			catch (Exception loEx)
			{
				aLogger.LogException(this, loEx);
			}
		}


		private class cBasalEventData
		{
			public LocalDateTime DateTime { get; set; }
			public decimal? Value { get; set; }
			public bool? IsTemp { get; set; }
			public int? Duration { get; set; }
			public decimal? Percentage { get; set; }
		}

		private void getTemporaryBasalsForOneDay(LocalDate poDate, ref List<cBasalEventData> poEvents)
		{
			// Takes temporary rates that start on this day or whose end falls on it, so one
			// started at 23:00 the day before for 120 minutes is included. They are handled in
			// order of start time.
			foreach (cOmnipodMylifeDataReader.cTempBasalRateOmnipod loTempRate
				in moPreparedData.TempBasalList
					.Where(loRate => loRate.EventDateTime.Date == poDate ||
										(loRate.EventDateTime.PlusMinutes(loRate.DurationInMinutes)).Date == poDate)
					.OrderBy(loRate => loRate.EventDateTime))
			{
				// get the running event
				cBasalEventData loRunningEvent = getRunningEvent(loTempRate.EventDateTime, poEvents);

				// see if there is an event at the start time of the tbr in the list of events already processed
				cBasalEventData loOverRideRunningRate = poEvents.Find(
					delegate (cBasalEventData loPredicate)
					{
						return loPredicate.DateTime.Equals(loTempRate.EventDateTime);
					});

				// A profile segment starting exactly when the temporary rate starts is turned into
				// the temporary entry in place, keeping its absolute rate, so no second entry is
				// made for the same time.
				if (loOverRideRunningRate != null)
				{	// if the there is an event at the same time as a tbr with a rate, change its typ to tbr and add percentage
					loOverRideRunningRate.Duration = loTempRate.DurationInMinutes;
					loOverRideRunningRate.IsTemp = true;
					loOverRideRunningRate.Percentage = loTempRate.Percentage;
				}
				else
				{	
					// we have a temp rate start, and their is an other basal event running at the same time, its a omnipod2|3 case       
					if (loRunningEvent != null && loRunningEvent.Value > 0 && 
						loTempRate.Percentage == 0 && loTempRate.DurationInMinutes<=1)
					{
						continue;
					}

					// The absolute rate is copied from the segment running at the start time. It
					// stays null when no segment covers that time.
					poEvents.Add(new cBasalEventData
					{
						DateTime = loTempRate.EventDateTime,
						Duration = loTempRate.DurationInMinutes,
						IsTemp = true,
						Percentage = loTempRate.Percentage,
						Value=loRunningEvent?.Value
					});
				}
			}
		}
		/// <summary>
		/// Returns the first entry in list order whose span [start, start + duration] includes the
		/// given time, both ends included. A time exactly at a segment boundary therefore matches
		/// the earlier segment. Every entry searched needs a Duration, otherwise Duration.Value
		/// throws.
		/// </summary>
		private cBasalEventData getRunningEvent(LocalDateTime poTempStart, List<cBasalEventData> poEvents)
		{
			cBasalEventData loRunningEvent= poEvents.Find(
						delegate (cBasalEventData loPredicate)
						{
							return loPredicate.DateTime <= poTempStart &&  
							(loPredicate.DateTime).PlusMinutes(loPredicate.Duration.Value) >= poTempStart;
						});
			return loRunningEvent;
		}



		private List<cBasalEventData> getBasalRateListFromSidiaryDriver(string ptSidiaryBasalLine, LocalDateTime poDatetime)
		{
			// Parses a readout line of segments "minutes-amount" joined by ';', each segment
			// starting where the previous one ended, so "480-0.85;960-1.2" gives 0.85 U/h from
			// 00:00 and 1.2 U/h from 08:00. Segments that do not match the pattern are skipped
			// silently.
			Regex loRegex =
				new Regex(
					"(?:;|^)" + // after ';' or start of string
					"(?<Minutes>\\d+)" + // duration(in min)
					"-" +
					"(?<InsulinAmount>\\d+(?:\\.\\d+)?)" + // Value
					"(?=;|$)"); // ahead should be ';' or end of string
			MatchCollection loMatches = loRegex.Matches(ptSidiaryBasalLine);
			// The amount always uses '.' as decimal separator, whatever the culture of the
			// machine.
			NumberFormatInfo loFormatInfo = new NumberFormatInfo() { NumberDecimalSeparator = "." };
			List<cBasalEventData> loBasalProfile = new List<cBasalEventData>();
			foreach (Match loMatch in loMatches)
			{
				int liMinutes = int.Parse(loMatch.Groups["Minutes"].Value);
				decimal lrValue = decimal.Parse(loMatch.Groups["InsulinAmount"].Value, loFormatInfo);
				loBasalProfile.Add(new cBasalEventData { DateTime = poDatetime, Value = lrValue, Duration = liMinutes });
				poDatetime = poDatetime.PlusMinutes(liMinutes);
			}

			// The segment durations should add up to a whole day, which brings the running time
			// back to 00:00. A total such as 1380 minutes leaves 23:00 and only logs a warning;
			// the partial profile is still returned.
			if (poDatetime.Hour != 0 || poDatetime.Minute != 0)
			{
				aLogger.LogWarning (this, "Basal rate data incomplete - does not match a whole day: {0:00}:{1:00}", poDatetime.Hour, poDatetime.Minute);
			}
			return loBasalProfile;
		}


	}
}

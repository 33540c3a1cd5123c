using System;
using NodaTime;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.DeviceImport.Models;
using static Valrolin.mylife.Core.Common.cCommonContants;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
	internal class cQuarovoPumpBasalRateGenerator
	{
		private cQuarovoPumpBasalRateState moQuarovoPumpBasalRateState;
		private cDeviceImportData moDeviceReadoutData;
		private cDateTimeService moDateTimeService;
		private List<cEventBasalRate> moGeneratedBasalRates;
		private HashSet<Instant> moAlreadyUsedEventDateTimes;
		private IEnumerable<cQuarovoPumpImportEntry> moSortedReadoutEntries;

		private bool TempBasalActive { get; set; }
		private int TempBasalPercentage { get; set; }
		private Instant TempBasalStartTimestamp { get; set; }
		private Instant TempBasalEndTimestamp { get; set; }

		private bool IsRunning { get; set; }
		public eQuarovoPumpVersion YpsopumpVersion { get; private set; }
		public List<cEventBasalRate> BasalRates => moGeneratedBasalRates;

		/// <summary>
		/// Orders entries by their index on the pump. Every entry must be a cQuarovoPumpImportEntry,
		/// or Cast throws. An empty input returns an empty list.
		/// </summary>
		internal static List<cQuarovoPumpImportEntry> Sort(IEnumerable<cDeviceImportEntry> poEvents)
		{
			/*  Achtung: moderne Ypsopump greifen auf eine RingBuffer-Liste der LetztenEvent-DateTime (nicht Index!!!) zurück!! Andernfalls erhalten wir halt die falsche Reihenfolge der Events!!!
			 *  - Ypsopump1: setzt RingBuffer(10) auf (0..9) und stoppt Aktivität nach 0..9 Events (dh, 51.Event ist der erste "ge-überschriebene")
			 *  - Ypsopump2: setzt RingBuffer(50) auf (0..49) und stoppt Aktivität nach 0..49 Events (dh, 501.Event ist der erste "ge-überschriebene")
			 *  Deshalb stimmt nach ca. 50 bzw. 500 Events die Reihenfolge der Events nicht mehr. Wir können aber auch nicht sortieren, wenn
			 *  wir nicht wissen, wie oft die Pumpe aktuell überschüssig gewesen ist (= wie oft der Buffer überschrieben worden ist).
			 *  Wir nehmen hier einen Sortieralgorithmus, bei dem
			 *  - alle Events stets in korrekter Reihenfolge bleiben, außer dem letzten
			 *  - das letzte Event (weiss man bei Ypsopump ohnehin, dh. auch, dass keine Basal-Events von der Ypsopump mehr kommen) wird (bei Bedarf) an das Listenende verschoben
			 *  - da also der Algorithmus beim ersten Mal noch nicht weiss, ob die korrekte Reihenfolge begonnen hat, wird im zweiten Sortierlauf
			 *    sichergestellt, dass stets das alte Letzte nun am Anfang ist und somit korrekt sortiert werden kann etc. etc.
			 *  - der Algorithmus soll zusätzl. nach theoretisch möglichen Day-History/Protokoll-Wechseln funktionieren, hier kann aber noch einges 
			 *    nachgebessert werden!!
			 *  Bis die DC-Protokoll-Details nachbearbeitet sind, treten noch kleine Anomalien auf, welche aus unserer Sicht allenfalls 
			 *  nicht nachgebessert werden müssen!?
			 */
			var loResult = poEvents.Cast<cQuarovoPumpImportEntry>().OrderBy(loEntry => loEntry.IndexOnDevice).ToList();
			if (loResult.Count > 0)
			{
				var loFirstEntry = loResult.First();
				if (loFirstEntry.QuarovoPumpVersion == eQuarovoPumpVersion.QuarovoPump) // QUAROVO1 only!!
				{
					var luLastIdx = loResult.Last().IndexOnDevice;
					var luFirstIdx = loFirstEntry.IndexOnDevice;
					var luDeltaIdx = luLastIdx - luFirstIdx;
						
					// Only when the index span exceeds 9 is the order taken as having wrapped into
					// a new ring-buffer section; the loop then rotates leading entries with index
					// below 9 to the end of the list.
					if (luDeltaIdx > 9u)
					{
						// Wir sind in einen neuen RingBuffer-Abschnitt übergegangen, einmalige Korrektur ist okay
						// Problem: work-around von DC kann bei Bedarf in der Quarovo-Pump-Idx-Vergangenheit einen Eintrag erzeugen
						// diese spezielle Situation müssen wir weiter beobachten! (bisher in DC-Files nicht gesehen!?)
						while (loFirstEntry.IndexOnDevice < 9u)
						{
							loResult.RemoveAt(0);
							loResult.Add(loFirstEntry);
							loFirstEntry = loResult.First();
						}
					}
				}
			}
			return loResult;
		}

		public cQuarovoPumpBasalRateGenerator(cDeviceImportData poData, cDateTimeService poDateTimeService)
		{
			this.moDeviceReadoutData = poData;
			this.moDateTimeService = poDateTimeService;

			YpsopumpVersion = cDeviceImportHelper.ConvertMasterSoftwareVersion(poData.Device.Version, true);

			moSortedReadoutEntries = Sort(poData.DeviceReadoutEntries);
			moQuarovoPumpBasalRateState = new cQuarovoPumpBasalRateState(poData, moSortedReadoutEntries);
			TempBasalActive = false;

			moGeneratedBasalRates = new List<cEventBasalRate>();
			moAlreadyUsedEventDateTimes = new HashSet<Instant>();

			GenerateBasalRates();
		}

		public void GenerateBasalRates()
		{
			bool lbHasSpecial = false;
			if (moDeviceReadoutData.LastDeviceUpload != null)
			{
				// The last non-running rate from the previous upload seeds the list, so the first
				// hourly fill and the must-differ checks continue from it. It is removed again
				// before returning.
				var loSpecial = moDeviceReadoutData.LastDeviceUpload.YpsopumpSettings.LastEventBasalRate;
				if (loSpecial != null)
				{
					moGeneratedBasalRates.Add(loSpecial);
					lbHasSpecial = true;
				}
			}

			eQuarovoPumpEventType leEventTypePumpOff;
			if (YpsopumpVersion == eQuarovoPumpVersion.QuarovoPump)
			{
				leEventTypePumpOff = eQuarovoPumpEventType.PumpStop;
			}
			else
			{
				leEventTypePumpOff = eQuarovoPumpEventType.PumpStop_2;
			}

			foreach (var loEntry in moSortedReadoutEntries)
			{
				// An expired temporary rate has to be closed before this event is handled, so the
				// scheduled rate resumes at the real end time, not at the event time.
				HandleTempBasalEndTimeStamp(loEntry.EventDateTime);

				switch (loEntry.QuarovoPumpEventType)
				{
				case eQuarovoPumpEventType.SelectBasalProfile:
					GenerateBasalRatesEveryHour(loEntry.EventDateTime);
					loEntry.GetProfiles(out var lsActiveProfile, out var lsInactiveProfile);
					moQuarovoPumpBasalRateState.ActiveBasalProgramName = lsActiveProfile;
					AddBasalRateEventIfPumpOn(loEntry.EventDateTime);
					break;

				case eQuarovoPumpEventType.ChangeBasalProfileA:
					ChangeBasalProgramEntry(loEntry, cQuarovoPumpImportEntry.BASAL_PROGRAM_A);
					break;

				case eQuarovoPumpEventType.ChangeBasalProfileB:
					ChangeBasalProgramEntry(loEntry, cQuarovoPumpImportEntry.BASAL_PROGRAM_B);
					break;
					
				case eQuarovoPumpEventType.PumpStop:
				case eQuarovoPumpEventType.PumpStop_2:	// QUAROVO2 only.
					// Both suspend types arrive as cases here, but only the one matching this pump
					// version is acted on. The other is ignored.
					if (loEntry.QuarovoPumpEventType == leEventTypePumpOff) // QUAROVO1 & QUAROVO2 separat behandeln.
					{
						GenerateBasalRatesEveryHour(loEntry.EventDateTime);

						if (loEntry.IsPumpActive())
						{
							moQuarovoPumpBasalRateState.PumpIsOn = true;
							AddBasalRateEventIfPumpOn(loEntry.EventDateTime);
						}
						else
						{
							// The zero rate is written while PumpIsOn is still true. Adding it
							// after the flag is cleared would suppress it.
							AddBasalRateEventIfPumpOn(loEntry.EventDateTime, decimal.Zero, false, true);
							moQuarovoPumpBasalRateState.PumpIsOn = false;
						}
					}
					break;

				case eQuarovoPumpEventType.TempBasalStart:
				case eQuarovoPumpEventType.BasalAbsolute2:
				case eQuarovoPumpEventType.BasalUnknownRecord10:
					GenerateBasalRatesEveryHour(loEntry.EventDateTime);
					TempBasalActive = true;
					TempBasalPercentage = (int)loEntry.Value1;
					TempBasalStartTimestamp = loEntry.EventDateTime;
					IsRunning = IsRunning || loEntry.QuarovoPumpEventType == eQuarovoPumpEventType.TempBasalStart;

					// Value2 is the duration in minutes, e.g. Value2 = 90 ends the temporary rate
					// 1.5 h after the event.
					TempBasalEndTimestamp = loEntry.EventDateTime.Plus(Duration.FromMinutes((long)loEntry.Value2));
					AddBasalRateEventIfPumpOn(loEntry.EventDateTime);
					break;

				case eQuarovoPumpEventType.DateChange:
				case eQuarovoPumpEventType.TimeChange:
					// A clock change moves the running temporary window by the same amount, so it
					// stays aligned with the new local time.
					if (TempBasalActive)
					{
						Instant loShiftedTimestamp;
						Duration loShiftDuration;

						if (loEntry.QuarovoPumpEventType == eQuarovoPumpEventType.DateChange)
						{
							loShiftedTimestamp = loEntry.EventDateTime;
							var lLocalDateTime = moDateTimeService.GetAsLocalDateTime(loShiftedTimestamp);
							// Value1..3 are the new day, month and two-digit year (offset by
							// 2000). The time of day is kept, e.g. day 5, month 3, year 24 gives
							// 2024-03-05 at the current hh:mm:ss.
							var loUpdatedLocalDateTime = new LocalDateTime((int)loEntry.Value3 + 2000, (int)loEntry.Value2, (int)loEntry.Value1, lLocalDateTime.Hour, lLocalDateTime.Minute, lLocalDateTime.Second);
							var loUpdatedTimestamp = moDateTimeService.ConvertToInstant(loUpdatedLocalDateTime);
							
							loShiftDuration = loUpdatedTimestamp - loShiftedTimestamp;
						}
						else
						{
							loShiftedTimestamp = loEntry.EventDateTime;
							var loLocalDateTime = moDateTimeService.GetAsLocalDateTime(loShiftedTimestamp);
							// Value1..3 are the new hour, minute and second. The date is kept.
							var loUpdatedLocalDateTime = new LocalDateTime(loLocalDateTime.Year, loLocalDateTime.Month, loLocalDateTime.Day, (int)loEntry.Value1, (int)loEntry.Value2, (int)loEntry.Value3);
							var loUpdatedTimestamp = moDateTimeService.ConvertToInstant(loUpdatedLocalDateTime);
							loShiftDuration = loUpdatedTimestamp - loShiftedTimestamp;
						}
						TempBasalStartTimestamp += loShiftDuration;
						TempBasalEndTimestamp += loShiftDuration;
					}
					break;
	
				case eQuarovoPumpEventType.PumpOn:
				case eQuarovoPumpEventType.BolusDelivery:
				case eQuarovoPumpEventType.BolusOtpMealBolus:
				case eQuarovoPumpEventType.BolusCombinedOtpMealBolus:
				case eQuarovoPumpEventType.BolusCombinedOtpLightMealBolus:
				case eQuarovoPumpEventType.BolusCombinedOtpSnackBolus:
					// Any of these events proves the pump is running again after a suspend.
					if (!moQuarovoPumpBasalRateState.PumpIsOn)
					{
						GenerateBasalRatesEveryHour(loEntry.EventDateTime);
						moQuarovoPumpBasalRateState.PumpIsOn = true;
						AddBasalRateEventIfPumpOn(loEntry.EventDateTime);
					}
					break;

				case eQuarovoPumpEventType.Alarm:					
				case eQuarovoPumpEventType.OutOfInsulin:					
				case eQuarovoPumpEventType.InfusionchangeOFF:
				case eQuarovoPumpEventType.AlarmResetMessageWarningAlarm:
				case eQuarovoPumpEventType.CarbohydrateEXchanges:
                    break;
				}		
			}

			// Closes a temporary rate that ended before the readout, then fills hourly rates up to
			// the readout time, so the end of the temporary rate keeps its place in the list.
			HandleTempBasalEndTimeStamp(moDeviceReadoutData.DeviceDateTimeOnReadout);
			GenerateBasalRatesEveryHour(moDeviceReadoutData.DeviceDateTimeOnReadout);

			var loSettings = moDeviceReadoutData.DeviceDataSet.YpsopumpSettings;
			// The last matching suspend event decides the on state. With none, the state tracked
			// during generation is used.
			loSettings.PumpIsOn = moSortedReadoutEntries
				.Where(loEntry => loEntry.QuarovoPumpEventType == leEventTypePumpOff)
				.Select(loEntry => loEntry.IsPumpActive())
				.DefaultIfEmpty(moQuarovoPumpBasalRateState.PumpIsOn).Last();

			if (lbHasSpecial)
			{
				// Drops the seed taken from the previous upload so it is not stored twice.
				moGeneratedBasalRates.RemoveAt(0);
			}

			// The newest non-running rate is kept as the seed for the next upload. With none, the
			// previous seed is carried over, or null if there was no previous upload.
			var liHistoryCount = moGeneratedBasalRates.LastOrDefault(loEvent => ! loEvent.IsRunning);
			if (liHistoryCount != null)
			{
                loSettings.LastEventBasalRate = liHistoryCount;
			}
			else
			{
				if (moDeviceReadoutData.LastDeviceUpload != null)
				{
					var loLastSettings = moDeviceReadoutData.LastDeviceUpload.YpsopumpSettings;
					loSettings.LastEventBasalRate = loLastSettings.LastEventBasalRate;
				}
				else
				{
					loSettings.LastEventBasalRate = null;
				}
			}
        }

		private bool AddBasalRateEventIfPumpOn(Instant poEventDateTime)
		{
			var luHour = moDateTimeService.GetAsLocalDateTime(poEventDateTime).Hour;
			return AddBasalRateEventIfPumpOn(poEventDateTime, luHour);
		}

		private bool AddBasalRateEventIfPumpOn(Instant poEventDateTime, int piHour)
		{
			var loBasalRate = GetBasalRate(poEventDateTime, piHour, out var lbIsTemporary);
			return AddBasalRateEventIfPumpOn(poEventDateTime, loBasalRate, lbIsTemporary);
		}

		private bool AddBasalRateEventIfPumpOn(Instant poEventDateTime, decimal pdBasalRate, bool pbIsTemporary, bool pbMustDiffer = true)
		{
			if (!moQuarovoPumpBasalRateState.PumpIsOn)
			{
				return false;
			}
			bool lbResult;
			// Unless told otherwise, a rate equal to the last one in value and temporary flag is
			// not added.
			if (pbMustDiffer && (moGeneratedBasalRates.Count > 0))
			{
				var loLast = moGeneratedBasalRates.Last();
				lbResult = loLast.BasalRate != pdBasalRate || loLast.IsTemporary != pbIsTemporary; // Must be different
			}
			else
			{
				lbResult = true;
			}
			
			if (lbResult)
			{
				var basalRateEventEntry = new cEventBasalRate(pdBasalRate, pbIsTemporary)
				{
					EventId = Guid.NewGuid(),
					EventDateTime = poEventDateTime,
					EventSourceIsManualEntry = false,
					EventTypeId = cManufacturerEventTypes.mcTypeIdBasalRate,
					PatientId = moDeviceReadoutData.DeviceDataSet.PatientId,
					UserComment = string.Empty,
					IsRunning = IsRunning
				};

				// At most one rate per instant: a later rate at the same timestamp replaces the
				// earlier one.
				if (moAlreadyUsedEventDateTimes.Contains(poEventDateTime))
				{
					moGeneratedBasalRates.RemoveAt(moGeneratedBasalRates.FindLastIndex(loE => loE.EventDateTime == poEventDateTime));
				}
				else
				{
					moAlreadyUsedEventDateTimes.Add(poEventDateTime);
				}

				moGeneratedBasalRates.Add(basalRateEventEntry);
			}
			return lbResult;
		}

		private bool ChangeBasalProgramEntry(cQuarovoPumpImportEntry poEntry, string ptProgramName)
		{
			// Value1 is the program hour and Value3 the new units per hour (Value2 is the old one).
			var liHourProgram = (int) poEntry.Value1;

			foreach (var loBasalProgramEntry in moQuarovoPumpBasalRateState
				.BasalPrograms
				.Where(loProg => loProg.BasalProgramName == ptProgramName)
				.SelectMany(loProg => loProg.BasalProgramEntries, (loProg, loEntry) => new { loProg, loEntry })
				.Where(x => x.loEntry.Time.Hour == liHourProgram)
				.Select(x => x.loEntry))
			{
				loBasalProgramEntry.UnitsPerHour = poEntry.Value3;
			}

			var loTimestamp = poEntry.EventDateTime;
			var luHour = moDateTimeService.GetAsLocalDateTime(loTimestamp).Hour;
			// The change only affects the current rate when it edits the hour now running.
			if (luHour == liHourProgram)
			{
				GenerateBasalRatesEveryHour(poEntry.EventDateTime);
				return AddBasalRateEventIfPumpOn(loTimestamp, luHour);
			}
			return false;
		}

		private bool HandleTempBasalEndTimeStamp(Instant poEventDateTime)
		{
			// A temporary rate ends when an event is at or after its end timestamp.
			if (TempBasalActive && TempBasalEndTimestamp <= poEventDateTime)
			{
				var luHour = moDateTimeService.GetAsLocalDateTime(TempBasalEndTimestamp).Hour;
				var ldScheduledBasalRate = GetBasalRateFromActiveProgram(luHour);
				GenerateBasalRatesEveryHour(TempBasalEndTimestamp);
				AddBasalRateEventIfPumpOn(TempBasalEndTimestamp, ldScheduledBasalRate, false);
				TempBasalActive = false;
				return true;
			}
			return false;
		}

		private void GenerateBasalRatesEveryHour(Instant poNextEventDT)
		{
			/* 'pump status is toggled = pumpstatus on to off at the given point in time :
			 * If the pump is active and it's supposed to be inactive at this point in time, the basalents are still generated
			 * in our original function GenerateBasalRatesEveryHour() because the code does not deny this case.
			 * this results in basal events with isTemporary = false although the actual basalevent supposes to be temp=true
			 * but can't overwrite this basalevent.
			 * Please consider the following situation:
			 * a basal start altert/basal activation alert/basal increase occured day_m;h_9;m_0
			 * the next user interaction was at
			 * day_m;h_10;m_0 => no GenerateBasalRatesEveryHour() is done here!
			 * day_m;h_11;m_0
			 * day_m:h_12;m_12 => again no GeneratBasalRatesEveryHour() is done here
			 * => only basalevents with isTemp = false have been created until now
			 * at day_m:h12;m13 the display alert a basal stop oder basal reset occured
			 * => a new basalevent should be generated that has isTemp=false at day_m;h_12;m_12 (if the same not aleady occurred)
			 */
			if (!moQuarovoPumpBasalRateState.PumpIsOn)
			{
				return;
			}

			if (moGeneratedBasalRates.Count == 0)
			{
				return;
			}
			/* we dont want to save a basalevent with Temp= false if the pump is suspended at the given point in time:
			 * if the pump is on and there is a user interaction after pumpsuspended the value will be corrected
			 * if you return to pumpactive and based on the difference the basal events must be generated: do it here
			 * The database shouldn't save temporary basal rates that occur during device is suspended!
			 */

			var loStartTimestamp = moGeneratedBasalRates.Last().EventDateTime;
			var loStartLocalDateTime = moDateTimeService.GetAsLocalDateTime(loStartTimestamp);
			// Starts at the first full hour after the last rate, e.g. last rate 09:40 gives 10:00.
			// Hours up to, but not including, the next event are filled.
			var loFirstLocalDateTime = new LocalDateTime(loStartLocalDateTime.Year, loStartLocalDateTime.Month, loStartLocalDateTime.Day, loStartLocalDateTime.Hour, 0).PlusHours(1);

			var loEndLocalDateTime = moDateTimeService.GetAsLocalDateTime(poNextEventDT);

			for (var loEveryHourLocalDateTime = loFirstLocalDateTime; loEveryHourLocalDateTime < loEndLocalDateTime; loEveryHourLocalDateTime = loEveryHourLocalDateTime.PlusHours(1))
			{
				var loEveryhourInstant = moDateTimeService.ConvertToInstant(loEveryHourLocalDateTime);
				var ldBasalRate = GetBasalRate(loEveryhourInstant, loEveryHourLocalDateTime.Hour, out var lbIsTemporary);
				// At midnight a rate is written even if unchanged, so each day begins with a rate.
				var lbMustDiffer = loEveryHourLocalDateTime.Hour != 0;

				AddBasalRateEventIfPumpOn(loEveryhourInstant, ldBasalRate, lbIsTemporary, lbMustDiffer);
			}
		}

		private decimal GetBasalRateFromActiveProgram(int piHour)
		{
			using (var loBasalProgramEntry = moQuarovoPumpBasalRateState
				.BasalPrograms
				.Where(loProg => loProg.BasalProgramName == moQuarovoPumpBasalRateState.ActiveBasalProgramName)
				.SelectMany(loProg => loProg.BasalProgramEntries, (loProg, loEntry) => new { loProg, loEntry })
				.Where(x => x.loEntry.Time.Hour == piHour)
				.Select(x => x.loEntry.UnitsPerHour)
				.GetEnumerator())
			{
				//Fix for missing basal events (at least after the shifting to time changes)
				//if there is no basal rate programed for the hour return 0 otherwise return the programmed basal rate
				if (loBasalProgramEntry.MoveNext() && loBasalProgramEntry.Current > 0)
				{
					return loBasalProgramEntry.Current;
				}
				else
				{
					return 0;
				}
			}
		}

		private decimal GetBasalRate(Instant poInstant, int piHour, out bool pbIsTemporary)
		{
			var ldEntryBasalRate = GetBasalRateFromActiveProgram(piHour);
			// The temporary window is half-open: the start is included and the end is not.
			pbIsTemporary = TempBasalActive && TempBasalStartTimestamp <= poInstant && poInstant < TempBasalEndTimestamp;
			if (pbIsTemporary)
			{
				var ldBasalRate = ldEntryBasalRate * ((decimal)TempBasalPercentage/ 100);

				// On pumps other than QuarovoPump, scaled rates below 0.01 U/h become 0, e.g. 0.05 *
				// 10% = 0.005 gives 0.00.
				if (YpsopumpVersion != eQuarovoPumpVersion.QuarovoPump && ldBasalRate < 0.01m)
				{
					return 0.00m;
				}

				return ldBasalRate;
			}
			return ldEntryBasalRate;
		}
	}
}

/*
 * Builds demo patients with random personal data, therapy settings and devices, stores them
 * through the patient and device services, then creates about three months of synthetic event
 * history for each and stores it through the event service. GenerateExamplePatients calls
 * GeneratePatient once per device and therapy combination, then GenerateSampleEventsNew for each
 * stored patient. That method collects events from the per-kind generators into one list and saves
 * them one by one. Bolus and basal events must be in that list before the pump-only generators
 * run, because those generators read and edit the list. All event generators share the single
 * moRandom instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using NodaTime.TimeZones;
using Valrolin.mylife.Client.Report.Calculator;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.DesignTimeData;
using Valrolin.mylife.Data.TypeConverters;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.CommonUI.DesignTimeData
{
	/// <summary>
	/// Generates and Save Patient objects with sample data.
	/// </summary>
	public class cExamplePatientGenerator
	{
		/// <summary>
		/// The patient service is expected to fill in PatientTherapy when a patient is added,
		/// because GeneratePatient writes to it right after AddPatient.
		/// </summary>
		private readonly IPatientService              moPatientService;
		private readonly iDeviceService               moDeviceService;
		private readonly iEventService                moEventService;
		private readonly IPatientSelector             moPatientSelector;
		/// <summary>
		/// Shared random source for every event generator; GeneratePatient and LoremIpsum use their
		/// own Random instances instead.
		/// </summary>
		private          Random                       moRandom;
		
		public cExamplePatientGenerator(IPatientService poPatientService, iDeviceService poDeviceService, iEventService poEventService, IPatientSelector poPatientSelector)
		{
			moPatientService   = poPatientService;
			moDeviceService    = poDeviceService;
			moEventService     = poEventService;
			moPatientSelector  = poPatientSelector;
			// Seeding from a fresh Guid's hash gives each generator instance a different sequence,
			// even when two are created within the same clock tick.
			moRandom           = new Random(Guid.NewGuid().GetHashCode());
		}


		//Don't touch the data order within the example patient files - use find or addbefore

		public List<string> GenerateExamplePatients()
		{
			// Holds every created patient; only the ids of the first and fourth patients are
			// returned as file names.
			List<cPatient> loPatients        = new List<cPatient>();
			List<string>   exampleFilesNames = new List<string>();

			// Each Find below returns null when no type has that name, and GeneratePatient would
			// then fail on DeviceTypeId, so all named types must exist.
			List<cDeviceType> poDeviceTypes = moDeviceService.GetDeviceTypes().TypeDefinitions;
			List<cDeviceType> poDevices;

			poDevices = new List<cDeviceType>();
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "QuarovoPump"));
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "G6"));

			// First patient: pump plus G6 on CSII therapy; its id goes into the returned list.
			loPatients.Add(GeneratePatient(poDevices, eDiabetesType.Diabetes1, eDiabetesTherapyType.CSII));
			exampleFilesNames.Add(loPatients.Last().Id.ToString());

			poDevices = new List<cDeviceType>();
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "QuarovoPump"));
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "Unio Neva"));

			// Second patient: pump plus Unio Neva on CSII; it is stored but not returned.
			loPatients.Add(GeneratePatient(poDevices, eDiabetesType.Diabetes1, eDiabetesTherapyType.CSII));

			poDevices = new List<cDeviceType>();
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "Unio Neva"));
			// Third patient: Unio Neva only on MDI, so it gets daily basal events and no pump
			// events.
			loPatients.Add(GeneratePatient(poDevices, eDiabetesType.Diabetes1, eDiabetesTherapyType.MDI));

			poDevices = new List<cDeviceType>();
			poDevices.Add(poDeviceTypes.Find(e => e.Name == "G6"));
			// Fourth patient: G6 only on MDI; its id is the second returned entry.
			loPatients.Add(GeneratePatient(poDevices, eDiabetesType.Diabetes1, eDiabetesTherapyType.MDI));
			exampleFilesNames.Add(loPatients.Last().Id.ToString());

			// Events are generated only after all patients exist. Each call also moves the
			// selected patient, so the last patient stays selected afterwards.
			foreach (var patient in loPatients)
			{
				GenerateSampleEventsNew(patient);
			}
			return exampleFilesNames;
		}


		public cPatient GeneratePatient(List<cDeviceType> poDeviceTypes = null, eDiabetesType peDiabetesType = eDiabetesType.Diabetes1, eDiabetesTherapyType peDiabetesTherapyType = eDiabetesTherapyType.CSII)
		{
			int     liFirstNamesFemaleCount    = cPersonNameExamples.FirstNamesFemale.Count();
			int     liFirstNamesMaleCount      = cPersonNameExamples.FirstNamesMale.Count();
			int     liSecondNamesCount         = cPersonNameExamples.SecondNames.Count();

			// A separate Guid-seeded Random keeps patient data independent of the shared moRandom
			// sequence.
			Random  loRandom                    = new Random(Guid.NewGuid().GetHashCode());
			string[] loNameOfPhysician          = new string[]
																						{
																							"Dr. Aikasap",
																							"Dr. Belt",
																							"Dr. House",
																							"Dr. Luck"
																						};
			var loDiabetesTypes                 = moDeviceService.GetDeviceTypes();

			string  lsFirstName;
			string  lsSecondName;
			LocalDate?  ldBirthDate             = null;

			// Next(2) gives 0 or 1, so each gender has a one-in-two chance and decides which
			// first-name list is used.
			bool   lbIsFemale                   = loRandom.Next(2) == 1;
			if (lbIsFemale)
			{
				lsFirstName = cPersonNameExamples.FirstNamesFemale[loRandom.Next(liFirstNamesFemaleCount)];
			}
			else
			{
				lsFirstName = cPersonNameExamples.FirstNamesMale[loRandom.Next(liFirstNamesMaleCount)];
			}

			lsSecondName                        = cPersonNameExamples.SecondNames[loRandom.Next(liSecondNamesCount)];

			// The year is 1920 to 1994 and the month 1 to 11, because Next's upper bound is
			// exclusive. Adding 0 to 29 days to the first of the month can roll the date into the
			// next month.
			ldBirthDate                        = new LocalDate(loRandom.Next(1920, 1995), loRandom.Next(1, 12), 1);
			ldBirthDate                        = ldBirthDate.Value.Plus(Period.FromDays(loRandom.Next(30)));

			// The height is 150 to 220 cm. The weight is derived by GetWeight from this height and
			// a value of 16.9 to 35.0 (169 to 350 divided by 10).
			sHeight loHeight                    = sHeight.FromCentimeters(loRandom.Next(150, 221));
			sWeight loWeight                    = cBodyMassIndexCalculator.GetWeight((decimal)loRandom.Next(169, 351) / 10, loHeight);

			string	lsPatientNote				= string.Empty;

			// Next(4) is 3 in one case out of four, so three out of four patients get lorem ipsum
			// notes of one to three paragraphs.
			if (loRandom.Next(4) != 3)
			{
				lsPatientNote					= LoremIpsum(1, loRandom.Next(1, 50), 1, 5, loRandom.Next(1, 4));
			}

			var loPatient = new cPatient()
			{
				Id                              = Guid.NewGuid(),
				FirstName                       = lsFirstName,
				MiddleName                      = "",
				LastName                        = lsSecondName,
				DateOfBirth                     = ldBirthDate,
				Gender                          = lbIsFemale ? eGender.Female : eGender.Male,
				Height                          = loHeight,
				Weight                          = loWeight,
				EmailAddress                    = lsFirstName + lsSecondName + "@email.com",
				Street                          = string.Empty,
				PhoneNumber1                    = loRandom.Next(600000000, 999999999).ToString(),
				PhoneNumber2                    = loRandom.Next(600000000, 999999999).ToString(),
				Notes							= lsPatientNote,
				PatientProfile                  = null,
				PatientTherapy                  = null,
				Devices                         = new List<cDevice>()
			};

			//create default profile and there with default profile for patient
			cPatient loPatientDb = moPatientService.AddPatient(loPatient);

			// The therapy object comes from the stored patient returned by AddPatient, not from
			// loPatient, and the edits only persist through the UpdateTherapy call below.
			loPatientDb.PatientTherapy.NameOfPhysician  = loNameOfPhysician[loRandom.Next(0, loNameOfPhysician.Count())];
			loPatientDb.PatientTherapy.Insulin          = "Insulin";
			loPatientDb.PatientTherapy.LongActingInsulin = "L-a. insulin";
			loPatientDb.PatientTherapy.ShortActingInsulin = "S-a. insulin";
			loPatientDb.PatientTherapy.DiabetesTherapyType = peDiabetesTherapyType;
			loPatientDb.PatientTherapy.DiabetesType     = peDiabetesType;

			moPatientService.UpdateTherapy(loPatientDb.PatientTherapy);

			//add some devices
			if (poDeviceTypes != null)
			{
				// Each device type gets one new device with a random serial from 1000 up to
				// int.MaxValue - 1, linked to the stored patient's id.
				foreach (var deviceType in poDeviceTypes)
				{
					int liDeviceTypeId = deviceType.DeviceTypeId;

					var loDevice = new cDevice()
					{
						DeviceId           = Guid.NewGuid(),
						DeviceTypeId       = liDeviceTypeId,
						SerialNumber       = loRandom.Next(1000, int.MaxValue).ToString()
					};
					moDeviceService.AddDevice(loDevice, loPatientDb.Id);
				}
			}
			// The patient is read again after the devices are added. GenerateSampleEventsNew
			// checks Devices on this object to decide whether to create pump events.
			return moPatientService.GetPatientById(loPatientDb.Id);
		}


		private void GenerateSampleEventsNew(cPatient poPatient)
		{
			var loTimeZone                      = BclDateTimeZone.ForSystemDefault();
			var loEventList                     = new List<cEvent>();
			
			// The range ends at 00:10 local time today and starts three months earlier. Every
			// generator steps in 24-hour increments from the lower bound, so the days are aligned
			// to 00:10.
			LocalDateTime loLocalDateTime5      = new LocalDateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 10);

			// AtLeniently resolves times that fall into a DST gap or overlap instead of throwing,
			// so building the range cannot fail on transition days.
			Instant loUpperRange                = loTimeZone.AtLeniently(loLocalDateTime5).ToInstant();
			Instant loLowerRange                = loTimeZone.AtLeniently(loLocalDateTime5.PlusMonths(-3)).ToInstant();

			// Bolus and carb events are created for every patient. Blood glucose events are added
			// only when CGM mode is off.
			loEventList.AddRange(GenerateBolusEvents(poPatient.Id, loLowerRange, loUpperRange));
			if (!poPatient.IsCGMModeActive())
			{
				loEventList.AddRange(GenerateBGEvents(poPatient.Id, loLowerRange, loUpperRange));
			}
			

			// Daily basal events (type 22) are created only for MDI therapy.
			if (poPatient.PatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.MDI)
			{
				loEventList.AddRange(GenerateBasalEvents(poPatient.Id, loLowerRange, loUpperRange));
			}

			// QuarovoPump specific events
			int liQuarovoPumpTypeId				= moDeviceService.GetDeviceTypes().TypeDefinitions.Find(e => e.Name == "QuarovoPump").DeviceTypeId;

			// Pump-only event types are generated only when the patient owns a device of the
			// QuarovoPump type.
			if (poPatient.Devices.Exists(e => e.DeviceTypeId == liQuarovoPumpTypeId))
			{
				// The order matters. Total daily insulin sums the bolus, basal and basal-rate
				// events already in loEventList. The alarm step then looks for the stop/start
				// events added by GenerateBasalRateEvents. The alarm step also removes events from
				// loEventList itself, after the totals have been computed.
				loEventList.AddRange(GenerateBasalRateEvents(poPatient.Id, loLowerRange, loUpperRange));
				loEventList.AddRange(GenerateTotalDailyInsulinEvents(poPatient.Id, loEventList, loLowerRange, loUpperRange));
				loEventList.AddRange(GenerateAlarmAndPrimingEvents(poPatient.Id, loLowerRange, loUpperRange, loEventList));
			}

			// The patient is selected before any event is stored.
			moPatientSelector.SelectedPatient   = poPatient;

			foreach (var loEvent in loEventList)
			{
				moEventService.AddEvent(loEvent);
			}
		}

		private List<cEventBg> GenerateBGEvents(Guid poPatientId, Instant poLowerRange, Instant poUpperRange)
		{
			long    marker_max_count        = 180000000000; //5 h
			long    marker_min_count        = 828000000000; //23 h

			string[]   bolus_markers        = {"P1", "P2", "T8", "MM", "EX", "SI", "FX", "BV", "++", "S", "M", "AL"};

			var loCounterExampleValues      = new List<cEventBg>();

			// One pass per day: 3 to 5 readings, each placed 5 to 23 hours after the day's start.
			for (Instant time = poLowerRange; time < poUpperRange; time = time.Plus(Duration.FromHours(24)))
			{
				int count                   = moRandom.Next(3, 6);
				int markers                 = 0;

				for (int i = 0; i < count; i++)
				{
					Instant liDateTime      = time.PlusTicks(LongRandom(marker_max_count, marker_min_count));
					// Next(1, 3) is 2 half the time, so about half the readings are marked as
					// manual. Values range from 45 to 280 mg/dL.
					var loBGProbe           = CreateBloodGlucoseEvent(poPatientId, moRandom.Next(1, 3) == 2, moRandom.Next(45, 281), liDateTime);

					// A reading gets a marker with a one-in-two chance while fewer than two have
					// been given that day. The last reading is forced to take one if none were
					// given, so every day has one or two markers.
					if ((moRandom.Next(2) == 1 && markers < 2) || (i == (count - 1) && markers == 0))
					{
						loBGProbe.Marker    = bolus_markers[moRandom.Next(0, bolus_markers.Length)];

						markers++;
					}

					loCounterExampleValues.Add(loBGProbe);
				}
			}

			return loCounterExampleValues;
		}

		public cEventBg CreateBloodGlucoseEvent(Guid poPatientId, bool pbManual, int piValueMgDl, Instant poEventDate)
		{
			return new cEventBg
			{
				EventDateTime              = poEventDate,
				EventId                    = Guid.NewGuid(),
				EventSourceIsManualEntry   = pbManual,
				EventTypeId                = pbManual ? 2 : 1,
				PatientId                  = poPatientId,
				UserComment                = "Added by Testcode",
				Value                      = sBloodGlucose.FromMgDl(piValueMgDl)
			};
		}

		private List<cEventBasal> GenerateBasalEvents(Guid poPatientId, Instant poLowerRange, Instant poUpperRange)
		{
			// Offsets are in NodaTime ticks of 100 ns, so 180000000000 ticks are 18000 seconds,
			// which is 5 hours.
			long    time_offset_min     = 180000000000; //5 h
			long    time_offset_max     = 360000000000; //10 h
			long    time_offset_min2    = 612000000000; //17 h
			long    time_offset_max2    = 828000000000; //23 h

			// Values are passed as DecimalRandom(max, min + 1), which yields 3.0 to 9.0 after
			// rounding to one decimal.
			decimal max                 = 3;
			decimal min                 = 8;

			var loCounterExampleValues  = new List<cEventBasal>();

			// Two basal doses per day: one 5 to 10 hours and one 17 to 23 hours after the day's
			// start.
			for (Instant time = poLowerRange; time < poUpperRange; time = time.Plus(Duration.FromHours(24)))
			{
				Instant liDateTime      = time.PlusTicks(LongRandom(time_offset_min, time_offset_max));

				loCounterExampleValues.Add(CreateBasalEvent(poPatientId, DecimalRandom(max, min + 1, 1), liDateTime));

				liDateTime              = time.PlusTicks(LongRandom(time_offset_min2, time_offset_max2));

				loCounterExampleValues.Add(CreateBasalEvent(poPatientId, DecimalRandom(max, min + 1, 1), liDateTime));
			}

			return loCounterExampleValues;
		}

		public cEventBasal CreateBasalEvent(Guid poPatientId, decimal piValue, Instant poEventDate)
		{
			return new cEventBasal(piValue)
			{
				EventDateTime              = poEventDate,
				EventId                    = Guid.NewGuid(),
				EventSourceIsManualEntry   = false,
				EventTypeId                = 22,
				PatientId                  = poPatientId,
				UserComment                = string.Empty
			};
		}

		private List<cEvent> GenerateBolusEvents(Guid poPatientId, Instant poLowerRange, Instant poUpperRange)
		{
			decimal min                               = 0.5M;
			decimal max                               = 8;

			// The negative offsets place each carb event 10 to 30 minutes before its meal bolus,
			// because LongRandom over -30 to -10 minutes only returns negative values.
			long min_6                                = -18000000000; //-30 min
			long min_3                                = -6000000000;  //-10 min
			long timeOffSet1_min                      = 216000000000; //6 h
			long timeOffSet1_max                      = 288000000000; //8 h
			long timeoffset2_min                      = 360000000000; //10 h
			long timeoffset2_max                      = 396000000000; //11 h
			long timeoffset3_min                      = 432000000000; //12 h
			long timeoffset3_max                      = 504000000000; //14 h
			long timeoffset4_min                      = 576000000000; //16 h
			long timeoffset4_max                      = 612000000000; //17 h
			long timeoffset5_min                      = 648000000000; //18 h
			long timeoffset5_max                      = 720000000000; //20 h


			var loEvents = new List<cEvent>();

			for (Instant time = poLowerRange; time < poUpperRange; time = time.Plus(Duration.FromHours(24)))
			{
				//generate bolus events
				int liBolusKindInt                      = moRandom.Next(3);
				int liAdditionalBolusOfSpecialFoodModeInt   = moRandom.Next(1, 3);
				int[] liBolusKindArray                  = new int[3] {5, 6, 7};
				decimal bolus                           = DecimalRandom(min, max, 1);
				Instant liDateTime                      = time.PlusTicks(LongRandom(timeOffSet1_min, timeOffSet1_max));

				// Meal one: bolus at 6 to 8 hours after the day's start. Its carbs come from
				// BolusToCarb, e.g. a bolus of 2.0 gives 2.4 * 2.0 + 4.8 = 9.6.
				loEvents.Add((CreateBolusEvent(poPatientId, bolus, liDateTime, liBolusKindInt == 0 ? liBolusKindArray[liAdditionalBolusOfSpecialFoodModeInt] : liBolusKindArray[0], eBolusType.Unknown)));
				loEvents.Add(CreateCarbEvent(poPatientId, BolusToCarb(bolus), liDateTime.PlusTicks(LongRandom(min_6, min_3))));

				bolus = DecimalRandom(min, max, 1);
				// Meal two uses a new random amount at 12 to 14 hours.
				liDateTime = time.PlusTicks(LongRandom(timeoffset3_min, timeoffset3_max));

				loEvents.Add((CreateBolusEvent(poPatientId, bolus, liDateTime, liBolusKindInt == 0 ? liBolusKindArray[liAdditionalBolusOfSpecialFoodModeInt] : liBolusKindArray[0], eBolusType.Unknown)));
				loEvents.Add(CreateCarbEvent(poPatientId, BolusToCarb(bolus), liDateTime.PlusTicks(LongRandom(min_6, min_3))));

				
				bolus = DecimalRandom(min, max, 1);
				// Meal three is placed at 18 to 20 hours.
				liDateTime = time.PlusTicks(LongRandom(timeoffset5_min, timeoffset5_max));

				loEvents.Add((CreateBolusEvent(poPatientId, bolus, liDateTime, liBolusKindInt == 0 ? liBolusKindArray[liAdditionalBolusOfSpecialFoodModeInt] : liBolusKindArray[0], eBolusType.Unknown)));
				loEvents.Add(CreateCarbEvent(poPatientId, BolusToCarb(bolus), liDateTime.PlusTicks(LongRandom(min_6, min_3))));

				// Each of the two correction slots (10 to 11 hours and 16 to 17 hours) gets a
				// bolus half the time. Corrections are always kind 5 with type Correction, which
				// changes IOB handling in GetEncodedBolusValues.
				if (moRandom.Next(2) == 1)
				{
					loEvents.Add(CreateBolusEvent(poPatientId, DecimalRandom(min, max, 1), time.PlusTicks(LongRandom(timeoffset2_min, timeoffset2_max)), liBolusKindArray[0], eBolusType.Correction));
				}
				if (moRandom.Next(2) == 1)
				{
					loEvents.Add(CreateBolusEvent(poPatientId, DecimalRandom(min, max, 1), time.PlusTicks(LongRandom(timeoffset4_min, timeoffset4_max)), liBolusKindArray[0], eBolusType.Correction));
				}
			}

			return loEvents;
		}

		/// <summary>
		/// Example calculation to get a carb value from the bolus
		/// </summary>
		/// <param name="pdBolusValue"></param>
		/// <returns></returns>
		private sNutrition BolusToCarb(decimal pdBolusValue)
		{
			// This is a linear example mapping, not a dosing rule: 0.5 units gives 6.0 carbs and 8
			// units gives 24.0.
			return sNutrition.FromCarb((2.4M * pdBolusValue) + 4.8M);
		}

		public cEvent CreateBolusEvent(Guid poPatientId, decimal pdBolusValue, Instant poEventDate, int piBolusKind, eBolusType piBolusType)
		{
			cEvent loEventBolus;

			// The bolus kind selects the event class (6 extended, 7 combined, anything else
			// plain). The kind is also stored as EventTypeId, and GenerateTotalDailyInsulinEvents
			// later filters on exactly 5, 6 and 7.
			if (piBolusKind == 6)
			{
				loEventBolus = new cEventExtendedBolus() { AmountOfBolus = pdBolusValue };
			}
			else if (piBolusKind == 7)
			{
				loEventBolus = new cEventCombinedBolus() { AmountOfBolus = pdBolusValue };
			}
			else
			{
				loEventBolus = new cEventBolus() { AmountOfBolus = pdBolusValue };
			}

			loEventBolus.EventDateTime                   = poEventDate;
			loEventBolus.EventId                         = Guid.NewGuid();
			loEventBolus.EventSourceIsManualEntry        = false;
			loEventBolus.EventTypeId                     = piBolusKind;
			loEventBolus.PatientId                       = poPatientId;
			// The device information string is built from the same amount, kind and type, so it
			// matches the event's own fields.
			loEventBolus.InformationFromDevice           = GetEncodedBolusValues(pdBolusValue, piBolusKind,piBolusType);
			loEventBolus.UserComment                     = string.Empty;

			return loEventBolus;
		}

		public cEventCarb CreateCarbEvent(Guid poPatientId, sNutrition poCarbValue, Instant poEventDate)
		{
			return new cEventCarb
			{
				EventDateTime                = poEventDate,
				EventId                      = Guid.NewGuid(),
				EventSourceIsManualEntry     = true,
				EventTypeId                  = 8,
				PatientId                    = poPatientId,
				Value                        = poCarbValue,
				UserComment                  = "User comment"
			};
		}

		public cEvent CreateExerciseEvent(Guid poPatientId, int piExerciseMinValue, Instant poEventDate)
		{
			// An exercise entry is a text event of type 9 that holds the minutes as a string.
			return new cEventText
			{
				EventDateTime                = poEventDate,
				EventId                      = Guid.NewGuid(),
				EventSourceIsManualEntry     = true,
				EventTypeId                  = 9,
				PatientId                    = poPatientId,
				Value                        = piExerciseMinValue.ToString(),
				UserComment                  = "User comment"
			};
		}

		public string GetEncodedBolusValues(decimal pdBolusValue, int piBolusKind, eBolusType piBolusType)
		{
			// Correction boluses use CreateChild IOB handling. Every other type, including Unknown
			// for meal boluses, uses Adopt.
			int     iob_handling            = (piBolusType == eBolusType.Correction) ? (int)eIOBHandlingMode.CreateChild : (int)eIOBHandlingMode.Adopt;

			// Each branch calls the encoder that matches the bolus kind chosen in
			// CreateBolusEvent. The remaining arguments are filled with random integers in small
			// ranges (5 to 180, 2 to 3, 5 to 10, 2 to 5). The encoder defines what each argument
			// means.
			if (piBolusKind == 6)
			{
				return cEventValuesEncoder.EncodeBolusExtendedEventValues(pdBolusValue, moRandom.Next(5, 181), false, moRandom.Next(5, 11), false, piBolusType, moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6),
																		 (eIOBHandlingMode)iob_handling);
			}
			else if (piBolusKind == 7)
			{
				return cEventValuesEncoder.EncodeBolusCombinedEventValues(pdBolusValue, moRandom.Next(2, 4), moRandom.Next(5, 181), true, moRandom.Next(5, 11), false, piBolusType, moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), 
																		 (eIOBHandlingMode)iob_handling);
			}

			return cEventValuesEncoder.EncodeBolusEventValues(pdBolusValue, true, moRandom.Next(5, 11), false, piBolusType, moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6), moRandom.Next(2, 6),
															(eIOBHandlingMode)iob_handling);
		}

		private List<cEvent> GenerateBasalRateEvents(Guid poPatientId, Instant poLowerRange, Instant poUpperRange)
		{
			decimal min                   = 0.1M;
			decimal max                   = 1.2M;

			int time_offset_min           = 10;
			int time_offset_max           = 180;

			int       iBasalProfilTempMin	= 2;
			int       iBasalProfilTempMax	= 30;


			int time_of_deliverystop		= 60;

			var loCounterExampleValues	= new List<cEvent>();

			for (Instant time = poLowerRange; time < poUpperRange; time = time.Plus(Duration.FromHours(24)))
			{
				// About one day in ten is a day whose rate sequence may end early, with a 20%
				// chance of breaking after each event.
				bool lbIsBasalProfileTemp = (moRandom.Next(10) < 1);

				Instant liDeliveryStopTime		= time;
				Instant liDeliveryRestartTime	= time;

				bool lbPassedStopStart		= false;
				int	 liIsBasalProfileTemporary = 0;

				// Rate changes come every 10 to 179 minutes until 24 hours have passed. The first
				// change always falls exactly at the day's start.
				for (Instant loEventDate = time; loEventDate < time.Plus(Duration.FromHours(24)); loEventDate = loEventDate.Plus(Duration.FromMinutes(moRandom.Next(time_offset_min, time_offset_max))))
				{
					decimal liPumpRateValue		= DecimalRandom(min, max, 1);

					// Each event has a 10% chance to set a temporary duration of 2 to 29. Since it
					// is never reset within the day, every later event that day is also created as
					// a temporary profile with that duration.
					if (moRandom.Next(10) < 1)
					{
						liIsBasalProfileTemporary = moRandom.Next(iBasalProfilTempMin, iBasalProfilTempMax);
					}

					loCounterExampleValues.Add(CreateBasalRateEvent(poPatientId, liIsBasalProfileTemporary, loEventDate, liPumpRateValue));
					
					// The stop time is the first event of the day, which is always the day's
					// start. The restart time tracks the last event reached before the loop ends
					// or breaks.
					if (!lbPassedStopStart)
					{
						liDeliveryStopTime			= loEventDate;
						lbPassedStopStart			= true;
					}

					liDeliveryRestartTime			= loEventDate;

					if (lbIsBasalProfileTemp && moRandom.Next(10) < 2)
					{
						break;
					}
				}

				// A type-13 event goes one minute before the first rate change. A type-12 event
				// goes one minute after the last change plus the temporary minutes. Example: last
				// change 22:40, duration 15 gives a start event at 22:56:00.
				// GenerateAlarmAndPrimingEvents later searches these pairs.
				loCounterExampleValues.Add(CreatePumpDeliveryEvent(poPatientId, liDeliveryStopTime.Plus(-Duration.FromSeconds(time_of_deliverystop)), 13));
				loCounterExampleValues.Add(CreatePumpDeliveryEvent(poPatientId, liDeliveryRestartTime.Plus(Duration.FromMinutes(liIsBasalProfileTemporary)).Plus(Duration.FromSeconds(time_of_deliverystop)), 12));
			}

			return loCounterExampleValues;
		}

		/// <summary>
		/// Note that AmountOfTempBasalInPercent and AmountOfTempBasalInAbsoluteValue must be set. AmountOfTempBasalInPercent has no function.
		/// </summary>
		/// <param name="poPatientId"></param>
		/// <param name="pdDuration"></param>
		/// <param name="poEventDate"></param>
		/// <param name="pdBasalRateValue"></param>
		/// <returns></returns>
		public cEvent CreateBasalRateEvent(Guid poPatientId, decimal pdDuration, Instant poEventDate, decimal pdBasalRateValue)
		{
			cEvent loEvent;
			// A positive duration makes a temporary profile event (type 4) whose encoded
			// information holds the rate and duration. Otherwise a plain rate event of type 17 is
			// made.
			if (pdDuration > 0)
			{
				loEvent = new cEventBasalProfileTemp(pdBasalRateValue, pdDuration, pdBasalRateValue)
				{
					EventTypeId                = 4,
					InformationFromDevice      = cEventValuesEncoder.EncodeBasalBasalProfileTempEventValues(pdBasalRateValue, pdDuration, pdBasalRateValue)
				};
			}
			else
			{
				loEvent = new cEventBasalRate(pdBasalRateValue, pdDuration > 0)
				{
					EventTypeId                = 17
				};
			}

			loEvent.EventDateTime              = poEventDate;
			loEvent.EventId                    = Guid.NewGuid();
			loEvent.EventSourceIsManualEntry   = false;
			loEvent.PatientId                  = poPatientId;
			loEvent.UserComment                = string.Empty;
			return loEvent;
		}

		private cEventTextNoDisplay CreatePumpDeliveryEvent(Guid poPatientId, Instant poEventDate, int piDeliveryStartedOrStopped,int piPumpDeliveryValue=-1)
		{
			// With the default -1, Value becomes a random 0 to 150 as text. Next(151) excludes
			// 151.
			int liDeliveryRestartMinutes	=  150;
				
			return new cEventTextNoDisplay
			{
				EventDateTime              = poEventDate,
				EventId                    = Guid.NewGuid(),
				EventSourceIsManualEntry   = false,
				EventTypeId                = piDeliveryStartedOrStopped, //12 = DeliveryStarted - //13 = DeliveryStopped
				Value                      = piPumpDeliveryValue==-1 ? moRandom.Next(liDeliveryRestartMinutes + 1).ToString() : piPumpDeliveryValue.ToString(),
				PatientId                  = poPatientId,
				UserComment                = string.Empty
			};
		}


		private List<cEvent> GenerateTotalDailyInsulinEvents(Guid poPatientId, List<cEvent> poEventList, Instant poLowerRange, Instant poUpperRange)
		{
			// Only basal (22), basal rate (17), temporary profile (4) and bolus (5, 6, 7) events
			// count. Carb, glucose and delivery events in the list are ignored.
			List<cEvent>  loBasalBolusEvents             = poEventList.FindAll(e => (e.EventTypeId == 22 || e.EventTypeId == 17 || e.EventTypeId == 4) || (e.EventTypeId == 5 || e.EventTypeId == 7 || e.EventTypeId == 6));
			List<cEvent>  loEvents                       = new List<cEvent>();

			for (Instant loDate = poLowerRange; loDate < poUpperRange; loDate = loDate.Plus(Duration.FromHours(24)))
			{
				decimal bolus    = 0;
				decimal basal    = 0;

				// Each day covers the half-open window from the day's start up to but not
				// including 24 hours later. Bolus kinds add to bolus, and the three basal types
				// add to basal, through GetValueAsDecimal(null).
				foreach (var loEvent in loBasalBolusEvents.FindAll(e => e.EventDateTime >= loDate && e.EventDateTime < loDate.Plus(Duration.FromHours(24))))
				{
					if ((loEvent.EventTypeId == 5 || loEvent.EventTypeId == 7 || loEvent.EventTypeId == 6))
					{
						bolus  += loEvent.GetValueAsDecimal(null);
					}
					else
					{
						basal  += loEvent.GetValueAsDecimal(null);
					}
				}

				// The total is stamped at 23:59 after the day's start, so it sorts after that
				// day's events. A day with no matching events still gets a total of 0 and 0.
				loEvents.Add(CreateTotalDailyInsulinEvent(poPatientId, loDate.Plus(Duration.FromHours(23)).Plus(Duration.FromMinutes(59)), bolus, basal));
			}

			return loEvents;
		}

		private cEventTotalDailyInsulin CreateTotalDailyInsulinEvent(Guid poPatientId, Instant poEventDate, decimal pdBolus, decimal pdBasal)
		{
			// The encoded bolus/basal split goes in as device data, and the sum goes in as text.
			// For example, bolus 12.4 and basal 6.1 give "18.5".
			return new cEventTotalDailyInsulin(cTotalDailyInsulinEventCodec.Encode(pdBolus, pdBasal),(pdBolus + pdBasal).ToString())
			{
				EventDateTime               = poEventDate,
				EventId                     = Guid.NewGuid(),
				EventSourceIsManualEntry    = false,
				EventTypeId                 = 3,
				PatientId                   = poPatientId,
				UserComment                 = string.Empty
			};
		}

		private List<cEvent> GenerateAlarmAndPrimingEvents(Guid poPatientId, Instant poLowerRange, Instant poUpperRange, List<cEvent> poExistingEvents)
		{
			int time_offset_min         = -1;
			int time_offset_max         =  2;
			int time_offset_min2        =  0;
			int time_offset_max2        =  1380;
			int priming_duration_min    =  5;
			decimal maximum_priming_amount =  1.5M;

			int pump_stop_start_duration =  60;

			var loEvents = new List<cEvent>();

			// One alarm per seven days. Its time is the week's start, shifted by -1, 0 or 1 day,
			// plus 0 to 1379 minutes.
			for (Instant loDate = poLowerRange; loDate < poUpperRange; loDate = loDate.Plus(Duration.FromDays(7)))
			{
				Instant liEventTimeAlarm = loDate.Plus(Duration.FromDays(moRandom.Next(time_offset_min, time_offset_max))).Plus(Duration.FromMinutes(moRandom.Next(time_offset_min2, time_offset_max2)));
				loEvents.Add(CreateAlarmEvent(poPatientId, liEventTimeAlarm));

				// Priming follows the alarm by 5 minutes with a fixed amount of 1.5. The nested
				// stop and start go 60 seconds after the alarm and 60 seconds after the priming.
				Instant liEventTimePriming = liEventTimeAlarm.Plus(Duration.FromMinutes(priming_duration_min));
				loEvents.Add(CreatePrimingEvent(poPatientId, liEventTimePriming, maximum_priming_amount));

				Instant liPumpStopEventTime = liEventTimeAlarm.Plus(Duration.FromSeconds(pump_stop_start_duration));
				Instant liPumpStartEventTime = liEventTimePriming.Plus(Duration.FromSeconds(pump_stop_start_duration));

				// Find matching existing PumpStop and PumpStart events which covers at least the occurence of the alarm
				var loHasToHavePumpStopStartEvents = poExistingEvents.FindAll(e => e.EventTypeId == 13 || e.EventTypeId == 12).OrderBy(e => e.EventDateTime).ToList();

				for (int liIndex = 0; liIndex < loHasToHavePumpStopStartEvents.Count; liIndex++)
				{
					if (loHasToHavePumpStopStartEvents[liIndex].EventDateTime < liPumpStopEventTime
						 && loHasToHavePumpStopStartEvents[liIndex].EventTypeId == 13
						 && loHasToHavePumpStopStartEvents[liIndex + 1].EventDateTime > liPumpStartEventTime
						 && loHasToHavePumpStopStartEvents[liIndex + 1].EventTypeId == 12)
					{
						loEvents.Add(CreatePumpDeliveryEvent(poPatientId, liPumpStopEventTime, 13));
						loEvents.Add(CreatePumpDeliveryEvent(poPatientId, liPumpStartEventTime, 12));

						// Remove all existing basalprofile events during the stop period
						foreach (var loEventToRemove in poExistingEvents.FindAll(e => e.EventDateTime > liPumpStopEventTime
																					  && e.EventDateTime < liPumpStartEventTime
																					  && (e.EventTypeId == 22 || e.EventTypeId == 17 || e.EventTypeId == 4 || e.EventTypeId == 5 || e.EventTypeId == 7 || e.EventTypeId == 6)))
						{
							poExistingEvents.Remove(loEventToRemove);
						}
					}
				}
			}

			return loEvents;
		}

		private cEventLocalizedInformation CreateAlarmEvent(Guid poPatientId, Instant poEventDate)
		{
			// An alarm is a localized information event of type 14 with no value set here.
			return new cEventLocalizedInformation
			{
				EventDateTime              = poEventDate,
				EventId                    = Guid.NewGuid(),
				EventSourceIsManualEntry   = false,
				EventTypeId                = 14,
				PatientId                  = poPatientId,
				UserComment                = string.Empty,
			};
		}

		private cEventPrimingFinished CreatePrimingEvent(Guid poPatientId, Instant poEventDate, decimal pdPrimingValue)
		{
			// The priming event is built by parsing the codec's JSON for the amount, with 0 as the
			// codec's second argument. Its common fields are then set, as with the other event
			// factories.
			var loEvent = cEventPrimingFinished.FromJson(cPrimingEventCodec.Encode(pdPrimingValue, 0));	
			

			loEvent.EventDateTime = poEventDate;
			loEvent.EventId = Guid.NewGuid();
			loEvent.EventSourceIsManualEntry = false;
			loEvent.EventTypeId = 20;
			loEvent.PatientId = poPatientId;
			loEvent.UserComment = string.Empty;
			return loEvent;
		}





		/// <summary>
		/// The result lies in [plMin, plMax): the remainder of a random Int64 is strictly smaller
		/// in magnitude than the range, so its absolute value is 0 to range - 1. This works for
		/// negative bounds too, e.g. -18000000000 to -6000000000. plMax equal to plMin gives a
		/// division by zero.
		/// </summary>
		private long LongRandom(long plMin, long plMax)
		{
			byte[] liBuffer = new byte[8];
			moRandom.NextBytes(liBuffer);
			return Math.Abs((BitConverter.ToInt64(liBuffer, 0) % (plMax - plMin))) + plMin;
		}

		private decimal DecimalRandom(decimal pdMin, decimal pdMax,int piDecimals = 1)
		{
			// Math.Round on decimal uses banker's rounding by default, so a result can round up to
			// pdMax. For example, min 0.5, max 8 and a draw of 0.5 give 4.25, which rounds to 4.2.
			return Math.Round((decimal)moRandom.NextDouble() * (pdMax - pdMin) + pdMin, piDecimals);
		}

		/// <summary>
		/// Builds HTML paragraphs of random words from the fixed list. Every sentence in every
		/// paragraph has the same word count.
		/// </summary>
		private static string LoremIpsum(int piMinWords, int piMaxWords,
		 int piMinSentences, int piMaxSentences,
		 int piNumParagraphs)
		{

			var loWords						= new string[]{"lorem", "ipsum", "dolor", "sit", "amet", "consectetuer",
														   "adipiscing", "elit", "sed", "diam", "nonummy", "nibh", "euismod",
														   "tincidunt", "ut", "laoreet", "dolore", "magna", "aliquam", "erat"};
			var  r							= new Random();
			// Next(max - min) + min + 1 gives min + 1 to max. The call in GeneratePatient (1, 1 to
			// 49) therefore produces 2 to 5 sentences of 2 to 49 words. A max of 1 still gives 2
			// words, because Next(0) returns 0.
			int liSentences					= r.Next(piMaxSentences - piMinSentences) + piMinSentences + 1;
			int liWords						= r.Next(piMaxWords - piMinWords) + piMinWords + 1;
			string	lsResult				= string.Empty;

			for(int loPara = 0; loPara < piNumParagraphs; loPara++)
			{
				lsResult					+="<p>";

				for(int s = 0; s < liSentences; s++)
				{
					for(int w = 0; w < liWords; w++)
					{
						if(w > 0)
						{
							lsResult		+= " ";
						}

						lsResult			+= loWords[r.Next(loWords.Length)];
					}

					// Each sentence ends with ". ", including the last one before the closing
					// paragraph tag.
					lsResult				+= ". ";
				}

				lsResult					+= "</p>";
			}

			return lsResult;
		}
	}
}

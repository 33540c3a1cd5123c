/*
 * Turns raw Quarovo pump history records into import entries and basal program entries in mylife
 * units. GetEntry first rejects codes that are not defined in the event enum, then returns null
 * for event types outside the supported set. For supported types it builds a
 * cQuarovoPumpImportEntry, divides the scaled fields by 100 for rate and sensor events, and for
 * date and time changes puts together the new date or time from the three raw values. Callers need
 * to handle both the exception and the null result.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using NodaTime;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using QuarovoPumpEventType = Valrolin.mylife.Core.Common.cCommonContants.eQuarovoPumpEventType;
using System;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump 
{
	public class cQuarovoPumpEntryFactory : iQuarovoPumpEntryFactory
	{
		/// <summary>
		/// These three dependencies are not used here; they are handed to each
		/// cQuarovoPumpImportEntry that GetEntry builds.
		/// </summary>
		private readonly cGenericTypeCollection<cEventType>	moEventTypes;
		private readonly cDateTimeService					moDateTimeService;
		private readonly iFormatting						moFormatting;

		public cQuarovoPumpEntryFactory( cGenericTypeCollection<cEventType> poEventTypes , cDateTimeService poDateTimeService , iFormatting poFormatting )
		{
			moEventTypes = poEventTypes;
			moDateTimeService = poDateTimeService;
			moFormatting = poFormatting;
		}

		public cDeviceImportEntry GetEntry( eQuarovoPumpVersion peQuarovoPumpVersion , Instant plEventDateTime , int peEntryType , int piEntryValue1 , int piEntryValue2 , int piEntryValue3 , uint piCounterOrSequenceNumber )
		{
			// An unknown code throws, while a known but unsupported code returns null further
			// down, so callers can tell these two cases apart.
			if ( ! Enum.IsDefined( typeof( QuarovoPumpEventType ) , peEntryType ) )
			{
				throw new ArgumentOutOfRangeException( nameof(peEntryType) , peEntryType , null );
			}

			QuarovoPumpEventType lQuarovoPumpEventType = (QuarovoPumpEventType) peEntryType;
			if ( !IsSupportedEntryType( lQuarovoPumpEventType ) )
			{
				return null;
			}

			cQuarovoPumpImportEntry loEntry = new cQuarovoPumpImportEntry( peQuarovoPumpVersion, lQuarovoPumpEventType , plEventDateTime ,
				piEntryValue1 , piEntryValue2 , piEntryValue3, piCounterOrSequenceNumber , 
				moDateTimeService , moFormatting , moEventTypes );

			// Conversion runs before the extra fields are filled; DateChange and TimeChange are
			// left unscaled by it, so their raw day, month and hour values reach
			// FillAdditionalEventFields intact.
			ConvertFieldValuesToMylifeUnits( loEntry );
			FillAdditionalEventFields( loEntry );
			return loEntry;
		}

		public cBasalProgramEntry GetBasalProgramEntry( LocalTime pdtTime , int piValue )
		{
			// Dividing by the decimal 100m keeps the fraction: a raw 150 gives 1.50 units per
			// hour, where integer division would give 1.
			return new cBasalProgramEntry { Time = pdtTime , UnitsPerHour = piValue / 100m };
		}

		private void ConvertFieldValuesToMylifeUnits( cQuarovoPumpImportEntry poImportEntry )
		{
			// This switch has no default, so any type not listed, such as the PumpOcclusion to
			// LowBattery range, keeps its raw values.
			switch ( poImportEntry.QuarovoPumpEventType )
			{
				case QuarovoPumpEventType.BolusDelivery:
				case QuarovoPumpEventType.BolusDeliveryPostponed:
				case QuarovoPumpEventType.PartialBolus:
				case QuarovoPumpEventType.BasalReduced:
				case QuarovoPumpEventType.BasalStop:
				case QuarovoPumpEventType.TempBasalStart:
				case QuarovoPumpEventType.TempBasalFinished:
				case QuarovoPumpEventType.TempBasalAdjusted:
				case QuarovoPumpEventType.BolusDeliveryStop:
				case QuarovoPumpEventType.TempBasalCanceled:
				case QuarovoPumpEventType.TempBasalCanceledByPump:
					poImportEntry.Value1 = poImportEntry.Value1 / 100;
					return ;
		
				case QuarovoPumpEventType.ChangeBasalProfileA :
				case QuarovoPumpEventType.ChangeBasalProfileB :
					// second value is "old" value, third the "new" value
					poImportEntry.Value2 = poImportEntry.Value2 / 100;
					poImportEntry.Value3 = poImportEntry.Value3 / 100;
					return ;

				// Sensor setting events hold two scaled values, and both of them are divided.
				case QuarovoPumpEventType.SetCmSensorLowLevel :
				case QuarovoPumpEventType.SetCmSensorHighLevel :
				case QuarovoPumpEventType.SetCmSensorSensitivity :
				case QuarovoPumpEventType.SetCmSensorCalibrationFactor :
				case QuarovoPumpEventType.SetCmSensorHighAlert :
				case QuarovoPumpEventType.SetCmSensorLowAlert :
					poImportEntry.Value1 = poImportEntry.Value1 / 100;
					poImportEntry.Value2 = poImportEntry.Value2 / 100;
					return ;
		
				case QuarovoPumpEventType.SelectBasalProfile :
				case QuarovoPumpEventType.ResetPump :
				case QuarovoPumpEventType.CannulaFilled :
				case QuarovoPumpEventType.ReservoirFilled :
				case QuarovoPumpEventType.DateChange :
				case QuarovoPumpEventType.TimeChange :
				case QuarovoPumpEventType.PumpStop :
				case QuarovoPumpEventType.SetBolusType :
				case QuarovoPumpEventType.InsertSetFilled :
				case QuarovoPumpEventType.SetBasalRateFactor :
				case QuarovoPumpEventType.SetMaxBolusDose :
				case QuarovoPumpEventType.SetResetPairPump :
				case QuarovoPumpEventType.CartridgeChange :
				case QuarovoPumpEventType.SetNotificationBolusDelivery :
				case QuarovoPumpEventType.Alarm:
				case QuarovoPumpEventType.PumpStop_2 :
					// no conversion necessary
					return ;
			}
		}

		private bool IsSupportedEntryType( QuarovoPumpEventType peEntryType )
		{
			switch ( peEntryType )
			{
				case QuarovoPumpEventType.BolusDelivery :
				case QuarovoPumpEventType.BolusDeliveryPostponed :
				case QuarovoPumpEventType.PartialBolus :
				case QuarovoPumpEventType.BasalReduced :
				case QuarovoPumpEventType.BasalStop :
				case QuarovoPumpEventType.SelectBasalProfile :
				case QuarovoPumpEventType.ChangeBasalProfileA :
				case QuarovoPumpEventType.ChangeBasalProfileB :
				case QuarovoPumpEventType.ResetPump :
				case QuarovoPumpEventType.CannulaFilled :
				case QuarovoPumpEventType.DateChange :
				case QuarovoPumpEventType.TimeChange :
				case QuarovoPumpEventType.PumpStop :
				case QuarovoPumpEventType.InsertSetFilled :
				case QuarovoPumpEventType.SetCmSensorLowLevel :
				case QuarovoPumpEventType.SetCmSensorHighLevel :
				case QuarovoPumpEventType.TempBasalStart :
				case QuarovoPumpEventType.SetCmSensorSensitivity :
				case QuarovoPumpEventType.CartridgeChange :
				case QuarovoPumpEventType.SetNotificationBolusDelivery :
				case QuarovoPumpEventType.TempBasalFinished :
				case QuarovoPumpEventType.TempBasalAdjusted :
				case QuarovoPumpEventType.BolusDeliveryStop :
				case QuarovoPumpEventType.TempBasalCanceled :
				case QuarovoPumpEventType.TempBasalCanceledByPump :
				case QuarovoPumpEventType.SetCmSensorCalibrationFactor :
				case QuarovoPumpEventType.Alarm :
				case QuarovoPumpEventType.SetCmSensorHighAlert :
				case QuarovoPumpEventType.SetCmSensorLowAlert :
				case QuarovoPumpEventType.PumpStop_2 :
					return true;
			}
			// Besides the listed cases, every code whose number lies between PumpOcclusion and
			// LowBattery, both ends included, is supported; this relies on the enum values in that
			// range being numbered one after another.
			return peEntryType >= QuarovoPumpEventType.PumpOcclusion && peEntryType <= QuarovoPumpEventType.LowBattery;
		}

		private void FillAdditionalEventFields( cQuarovoPumpImportEntry loResult )
		{
			switch ( loResult.QuarovoPumpEventType )
			{
				#region date after a date change
				// Value1 is the day, Value2 the month and Value3 a two-digit year, so 15, 3 and 21
				// give 15 March 2021. A date that does not exist makes the LocalDate constructor
				// throw, and the exception goes out of GetEntry.
				case QuarovoPumpEventType.DateChange:
					loResult.DateAfterChange = new LocalDate( (int) loResult.Value3 + 2000 , (int) loResult.Value2 , (int) loResult.Value1 );
					break;
				#endregion date after a date change
				#region time after a time change
				// Value1 to Value3 are the hour, minute and second, so 13, 5 and 0 give 13:05:00.
				// Values out of range throw in the same way as the date case.
				case QuarovoPumpEventType.TimeChange:
					loResult.TimeAfterChange = new LocalTime( (int) loResult.Value1 , (int) loResult.Value2 , (int) loResult.Value3 );
					break;
				#endregion time after a time change
			}
		}
	}
}

/*
 * Holds one decoded pump history record and turns it into the program's generic import value. The
 * record is its event type, time, three raw numeric values, device counter and pump version. The
 * constructor stores already parsed fields unchanged. GetEntryDataValue switches on the event
 * type, picks a fixed numeric code and encodes some of Value1 to Value3 through the matching
 * codec. IsPumpActive and GetProfiles read Value1 for the pump-stop and basal-profile cases and
 * are called from inside that switch. An unexpected Value1 code in those helpers raises
 * ArgumentException, and an unlisted event type raises ArgumentOutOfRangeException.
 */
using System;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.TypeConverters;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.DeviceImport.Models;
using NodaTime;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    /// <summary>
    /// Adds the pump-specific fields and the per-event encoding to the base device import entry.
    /// </summary>
    public class cQuarovoPumpImportEntry : cDeviceImportEntry
    {
        /// <summary>
        /// Value1 codes of a SelectBasalProfile event: GetProfiles maps 3 to program A and 10 to
        /// program B, and any other code throws.
        /// </summary>
        public const int BASAL_PROGRAM_A_INDEX = 3;
        public const int BASAL_PROGRAM_B_INDEX = 10;

        /// <summary>
        /// Value1 codes read by IsPumpActive: the first pair is matched for PumpStop events, the
        /// second pair for PumpStop_2 events. Both pairs use the numbers 3 and 10, but each pair is
        /// matched only in its own case.
        /// </summary>
        public const int PUMP_MODE_VALUE_OFF = 3;
        public const int PUMP_MODE_VALUE_ACTIVE = 10;
        public const int DELIVERY_STATUS_INACTIVE = 3;
        public const int DELIVERY_STATUS_ACTIVE = 10;

        /// <summary>
        /// Profile labels written into the profile-change messages; GetProfiles returns one as
        /// active and the other as inactive.
        /// </summary>
        public static string BASAL_PROGRAM_A = "A";
        public static string BASAL_PROGRAM_B = "B";

        /// <summary>
        /// Equals 65536, which is 2 to the 16th and exact in double; TDD_AMOUNT multiplies Value2
        /// by it to place Value2 above the low 16 bits taken by Value1.
        /// </summary>
        public static decimal BIT_SHIFT_LEFT_16 = (decimal)(Math.Pow(2.0, 16.0));

        /// <summary>
        /// Backing field for IndexOnDevice; assigned only in the constructor.
        /// </summary>
        private UInt32 miIndexOnDevice;

        // QuarovoPump specific
        public cCommonContants.eQuarovoPumpEventType QuarovoPumpEventType { get; set; }
        /// <summary>
        /// Raw numbers read from the device record; their meaning depends on QuarovoPumpEventType,
        /// as the cases of GetEntryDataValue show.
        /// </summary>
        public decimal Value1 { get; set; }
        public decimal Value2 { get; set; }
        public decimal Value3 { get; set; }

        /// <summary>
        /// Returns the counter or sequence number given at construction; there is no setter, so an
        /// entry's position on the device cannot change after creation.
        /// </summary>
        public override uint IndexOnDevice { get => miIndexOnDevice; }
        public override bool NotForIOB { get; set; }
        /// <summary>
        /// Entries of this type never report themselves as running.
        /// </summary>
        public override bool IsRunning => false;

        public eQuarovoPumpVersion QuarovoPumpVersion { get; private set; }

        /// <summary>
        /// No validation happens here, so a bad Value1 only surfaces later, when GetEntryDataValue,
        /// IsPumpActive or GetProfiles interpret it.
        /// </summary>
        public cQuarovoPumpImportEntry(eQuarovoPumpVersion peQuarovoPumpVersion, cCommonContants.eQuarovoPumpEventType peEventType, Instant plEventDateTime, decimal pdValue1, decimal pdValue2, decimal pdValue3, uint piCounterOrSequenceNumber, cDateTimeService poDateTimeService, iFormatting poFormatting, cGenericTypeCollection<cEventType> poEventTypes) : base(poDateTimeService, poFormatting, poEventTypes)
        {
            QuarovoPumpVersion = peQuarovoPumpVersion;
            QuarovoPumpEventType = peEventType;
            EventDateTime = plEventDateTime;
            Value1 = pdValue1;
            Value2 = pdValue2;
            Value3 = pdValue3;
            miIndexOnDevice = piCounterOrSequenceNumber;
        }

        /// <summary>
        /// Reads Value1 as the therapy state for the two pump-stop event types: for example Value1
        /// = 10 on a PumpStop event gives true, and 3 gives false. Any other code throws
        /// ArgumentException, and any other event type throws InvalidOperationException, so call
        /// this only for PumpStop or PumpStop_2.
        /// </summary>
        public bool IsPumpActive()
        {
            // The cast truncates, so 10.7 still matches 10; a decimal outside the int range throws
            // OverflowException.
            int lpValue1 = (int)Value1;
            switch (QuarovoPumpEventType)
            {
                case cCommonContants.eQuarovoPumpEventType.PumpStop:
                    switch (lpValue1)
                    {
                        case PUMP_MODE_VALUE_OFF:
                            return false;
                        case PUMP_MODE_VALUE_ACTIVE:
                            return true;
                        default:
                            throw new ArgumentException("Can not parse value for PUMP_MODE_CHANGED: " + lpValue1);
                    }

                case cCommonContants.eQuarovoPumpEventType.PumpStop_2:
                    switch (lpValue1)
                    {
                        case DELIVERY_STATUS_INACTIVE:
                            return false;
                        case DELIVERY_STATUS_ACTIVE:
                            return true;
                        default:
                            throw new ArgumentException("Can not parse value for DELIVERY_STATUS_CHANGED: " + lpValue1);
                    }

                default:
                    throw new InvalidOperationException("Invalid event type " + QuarovoPumpEventType);
            }
        }

        /// <summary>
        /// Maps Value1 to the active and inactive basal program labels: 3 makes A active and B
        /// inactive, and 10 gives the reverse. Any other value throws, so both out parameters are
        /// assigned whenever the method returns.
        /// </summary>
        public void GetProfiles(out string ptActiveProfile, out string ptInactiveProfile)
        {
            // Active program defines in Value1!
            switch ((int)Value1)
            {
                case BASAL_PROGRAM_A_INDEX:
                    ptActiveProfile = BASAL_PROGRAM_A;
                    ptInactiveProfile = BASAL_PROGRAM_B;
                    break;
                case BASAL_PROGRAM_B_INDEX:
                    ptActiveProfile = BASAL_PROGRAM_B;
                    ptInactiveProfile = BASAL_PROGRAM_A;
                    break;
                default:
                    throw new ArgumentException("Can not parse value for BASAL_PROFILE_CHANGED: " + Value);
            }
        }

        /// <summary>
        /// Each case pairs a fixed numeric code with a payload built from Value1 to Value3. Bolus
        /// and basal cases go through cEventValuesEncoder, most others through a dedicated codec or
        /// cLocalizedMessageCodec, and the pump-stop cases use FromValue with the event type number
        /// as text.
        /// </summary>
        public override sDeviceImportDataValue GetEntryDataValue()
        {
            string ltActiveProfile, ltInactiveProfile;
            decimal ldValue;

            switch (QuarovoPumpEventType)
            {
                // Bolus Events
                case cCommonContants.eQuarovoPumpEventType.BolusDelivery:
                case cCommonContants.eQuarovoPumpEventType.NORMAL_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.QUICK_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.MANUAL_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.FORCED_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.BolusDeliveryPostponed:
                    {
                        // Only the postponed delivery and forced bolus types set the food flag.
                        // The amount is Value1, and every other encoder argument is a fixed zero,
                        // false or default.
                        bool lbIsFoodBolus = (QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.BolusDeliveryPostponed) || (QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.FORCED_BOLUS);

                        return sDeviceImportDataValue.FromEncodedInformation(
                            5,
                            cEventValuesEncoder.EncodeBolusEventValues(
                                    Value1,
                                    false,
                                    0.0M, lbIsFoodBolus,
                                    eBolusType.Normal, 0,
                                    0.0M, 0.0M, 0.0M,
                                    0.0M, 0.0M, 0.0M, 0.0M, 0.0M,
                                    0.0M, 0.0M, eIOBHandlingMode.None));
                    }

                // Extended Bolus Events
                case cCommonContants.eQuarovoPumpEventType.STANDARD_EXTENDED_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.NORMAL_EXTENDED_BOLUS:
                case cCommonContants.eQuarovoPumpEventType.DELAYED_EXTENDED_BOLUS:
                    {
                        // Value1 is passed as the amount and Value2, truncated to int, as the
                        // second argument; only the delayed extended type sets the food flag.
                        bool lbIsFoodBolus = (QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.DELAYED_EXTENDED_BOLUS);

                        return sDeviceImportDataValue.FromEncodedInformation(
                            6,
                            cEventValuesEncoder.EncodeBolusExtendedEventValues(
                                    Value1,
                                    (int)Value2,
                                    false,
                                    0.0M,
                                    lbIsFoodBolus,
                                    eBolusType.Normal,
                                    0,0.0M,0.0M,0.0M,0.0M,0.0M,0.0M,0.0M, 0.0M, 0.0M, 0.0M, eIOBHandlingMode.None));
                    }

                case cCommonContants.eQuarovoPumpEventType.TempBasalStart:
                case cCommonContants.eQuarovoPumpEventType.TempBasalFinished:
                case cCommonContants.eQuarovoPumpEventType.SELF_ADAPATION_INSULIN:
                    {
                        // These three event types share one encoding: Value1 and Value2 go to the
                        // encoder unchanged, with a zero third value.
                        return sDeviceImportDataValue.FromEncodedInformation(4, cEventValuesEncoder.EncodeBasalBasalProfileTempEventValues(Value1, Value2, 0M));
                    }

                // Combined Profile
                case cCommonContants.eQuarovoPumpEventType.COMBI_MANUAL:
                case cCommonContants.eQuarovoPumpEventType.COMBI_STANDARD:
                case cCommonContants.eQuarovoPumpEventType.COMBI_DELAYED:
                    {
                        // Only COMBI_DELAYED sets the food flag.
                        bool lbIsFoodBolus = (QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.COMBI_DELAYED);

                        // Value1 is treated as a total that already contains Value2: with Value1 =
                        // 5.0 and Value2 = 2.0 the encoder receives 3.0 and 2.0. Value3 is
                        // truncated to int for the third argument.
                        return sDeviceImportDataValue.FromEncodedInformation(
                            7,
                                cEventValuesEncoder.EncodeBolusCombinedEventValues(
                                Value1 - Value2, 
                                Value2, 
                                (int)Value3, 
                                false, 
                                0.0M, 
                                lbIsFoodBolus, 
                                eBolusType.Normal, 
                                0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, 0.0M, eIOBHandlingMode.None));
                    }

                // Prime Events
                case cCommonContants.eQuarovoPumpEventType.InsertSetFilled:
                case cCommonContants.eQuarovoPumpEventType.CartridgeChange:
                    // Code 20 applies to both prime events on the QuarovoPump version; other
                    // versions switch to 23 or 24 below.
                    var lpPrimeEventType = 20;
                    ldValue = Value1;
                    decimal ldPrimeValue2 = Value2;

                    // For versions other than QuarovoPump, insert-set filling changes only the
                    // code and keeps the values as read.
                    if (QuarovoPumpVersion != eQuarovoPumpVersion.QuarovoPump && QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.InsertSetFilled)
                    {
                        lpPrimeEventType = 23;
                    }
                    else if (QuarovoPumpVersion != eQuarovoPumpVersion.QuarovoPump && QuarovoPumpEventType == cCommonContants.eQuarovoPumpEventType.CartridgeChange)
                    {
                        // Cartridge changes from versions other than QuarovoPump divide both
                        // values by 100 before encoding: Value1 = 250 and Value2 = 305 become 2.5
                        // and 3.05.
                        lpPrimeEventType = 24;
                        ldValue /= 100M;
                        ldPrimeValue2 /= 100M;
                    }

                    // The second value is truncated to int here, so the 3.05 from the example
                    // above is encoded as 3, while the first value keeps its decimals.
                    return    sDeviceImportDataValue.FromEncodedInformation
                              (
                              lpPrimeEventType, 
                                cPrimingEventCodec.Encode(ldValue, (int)ldPrimeValue2)
                              );

                // System Events
                case cCommonContants.eQuarovoPumpEventType.PumpOn:
                    {
                        // Power-up message carrying Value1 as its only parameter.
                        return sDeviceImportDataValue.FromEncodedInformation(
                            18, 
                            cLocalizedMessageCodec.Encode(
                                cLocalizedMessageCodec.eResourceKey.POWERUP,
                                Value1)
                            );
                    }

                // Active Basal Profile changed
                case cCommonContants.eQuarovoPumpEventType.SelectBasalProfile:
                    // This call throws for any Value1 other than 3 or 10 before the message is
                    // built. The message gets the inactive label first and the active label
                    // second, so Value1 = 10 gives A, then B.
                    GetProfiles(out ltActiveProfile, out ltInactiveProfile);
                    return sDeviceImportDataValue.FromEncodedInformation(
                        18, 
                            cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.IndicationBasalProfileChanged,
                            ltInactiveProfile,
                            ltActiveProfile
                            )
                        );

                case cCommonContants.eQuarovoPumpEventType.ChangeBasalProfileA:
                    // A program A change is encoded as a comma-separated message: the label,
                    // Value1 truncated to int, then Value2 and Value3 as read. The
                    // ChangeBasalProfileB case below is identical except for the label.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        18, 
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.CommaSeparatedValuesKey, 
                            BASAL_PROGRAM_A,
                            (int)Value1,
                            Value2,
                            Value3)
                        );

                case cCommonContants.eQuarovoPumpEventType.ChangeBasalProfileB:
                    return    sDeviceImportDataValue.FromEncodedInformation
                              (
                              18, 
                                cLocalizedMessageCodec.Encode
                                (
                                    cLocalizedMessageCodec.eResourceKey.CommaSeparatedValuesKey,
                                    BASAL_PROGRAM_B,
                                    (int)Value1,
                                    Value2,
                                    Value3
                                )
                              );

                // Therapy active changed
                case cCommonContants.eQuarovoPumpEventType.PumpStop:
                case cCommonContants.eQuarovoPumpEventType.PumpStop_2:
                    // Uses 13 when IsPumpActive reports active and 12 otherwise, and may throw for
                    // an unknown code. The stored text is the event type's integer in digits, not
                    // its name.
                    return sDeviceImportDataValue.FromValue(IsPumpActive()
                                                       ? 13
                                                       : 12, ((int)QuarovoPumpEventType).ToString());

                case cCommonContants.eQuarovoPumpEventType.SETTING_CHANGED:
                    // Setting changes use their own code, 21, and pass Value1 and Value2 as
                    // message parameters.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        21,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.SETTING_CHANGED,
                            Value1,
                            Value2));

                case cCommonContants.eQuarovoPumpEventType.ResetPump:
                    // The reset message carries no values.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        18,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.SYSTEM_RESET));

                // Alarms
                case cCommonContants.eQuarovoPumpEventType.BATTERY_EMPTY_ALARM:
                    // All alarm cases below share code 14 and differ only in the resource key and
                    // in which of Value1 to Value3 they forward. BATTERY_EMPTY_ALARM,
                    // OutOfInsulin, AUTO_OFF_ALARM and NO_CARTRIDGE_ALARM forward none.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.AlarmBatteryEmpty));

                case cCommonContants.eQuarovoPumpEventType.Alarm:
                    // Value1 is forwarded as the parameter of the code-carrying alarm message.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14, 
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.ALARM_WITH_CODE,
                            Value1));

                case cCommonContants.eQuarovoPumpEventType.PumpOcclusion:
                    // Occlusion is the only alarm that forwards all three values.
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.AlarmOcclusion,
                            Value1,
                            Value2,
                            Value3));

                case cCommonContants.eQuarovoPumpEventType.OutOfInsulin:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.AlarmCartridgeEmpty));

                case cCommonContants.eQuarovoPumpEventType.AUTO_OFF_ALARM:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.AlarmAutoStop));

                case cCommonContants.eQuarovoPumpEventType.LOW_CARTRIDGE_ALARM:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.LOW_CARTRIDGE_ALARM,
                            Value1));

                case cCommonContants.eQuarovoPumpEventType.NO_CARTRIDGE_ALARM:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.AlarmNoCartridge));

                case cCommonContants.eQuarovoPumpEventType.LowBattery:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.LOW_BATTERY_ALARM,
                            Value1));

                case cCommonContants.eQuarovoPumpEventType.INSULIN_LIMIT_ALARM:
                    return sDeviceImportDataValue.FromEncodedInformation(
                        14,
                        cLocalizedMessageCodec.Encode(
                            cLocalizedMessageCodec.eResourceKey.INSULIN_LIMIT_ALARM,
                            Value1));

                // Date and Time change events
                case cCommonContants.eQuarovoPumpEventType.DateChange:
                    // Date and time changes ignore Value1 to Value3 and encode DateAfterChange and
                    // TimeAfterChange instead, which this class never sets.
                    return sDeviceImportDataValue.FromEncodedInformation(15, cDateChangedEventCodec.Encode(DateAfterChange));

                case cCommonContants.eQuarovoPumpEventType.TimeChange:
                    return sDeviceImportDataValue.FromEncodedInformation(16, cTimeChangedEventCodec.Encode(TimeAfterChange));

                // Total Insulin Amount
                case cCommonContants.eQuarovoPumpEventType.TDD_AMOUNT:
                    // Combines Value1 with Value2 shifted up 16 bits: Value1 = 1000 and Value2 = 2
                    // give 1000 + 2 × 65536 = 132072. A zero or negative Value2 leaves Value1
                    // alone.
                    ldValue = Value1;
                    if (Value2 > 0.0M)
                    {
                        ldValue += Value2 * BIT_SHIFT_LEFT_16;
                    }

                    return sDeviceImportDataValue.FromEncodedInformation(3, cTotalDailyInsulinEventCodec.Encode(ldValue));

                case cCommonContants.eQuarovoPumpEventType.MODIFIED_BASAL_RATE_CAP:
                    // Cap changes pass Value1 and Value2 unchanged to their codecs, with code 26
                    // for the basal rate cap and 25 for the bolus amount cap.
                    return sDeviceImportDataValue.FromEncodedInformation(26, cBasalRateCapCodec.Encode(Value1, Value2));

                case cCommonContants.eQuarovoPumpEventType.MODIFIED_BOLUS_AMOUNT_CAP:
                    return sDeviceImportDataValue.FromEncodedInformation(25, cBolusAmountCapCodec.Encode(Value1, Value2));


                default:
                    // Every event type not listed above throws, so a new event type needs its own
                    // case before its entries can be converted.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

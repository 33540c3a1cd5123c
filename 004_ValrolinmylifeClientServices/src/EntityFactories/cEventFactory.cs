/*
 * Converts event records between the transport form, cEventDTO, and the client's typed cEvent
 * subclasses. FromDataTransport picks a subclass from EventTypeId and decodes its payload from
 * either Value or InformationFromDevice. It then copies the common fields and converts the
 * timestamps with the shared converters. ToDataTransport goes the other way, but writes a Value
 * string only for subclasses that keep their payload there, and relies on InformationFromDevice
 * for the rest. FromImportDataValues builds a DTO from raw import values, runs it through
 * FromDataTransport and then overwrites the typed value, while CloneOf round-trips an event
 * through both directions.
 */
using System;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    /// <summary>
    /// Factory to create cEvent objects.
    /// </summary>
    public class cEventFactory
    {
        /// <summary>
        /// Holds the time, blood glucose and nutrition converters that both directions use, so
        /// parsing and formatting stay paired.
        /// </summary>
        private readonly cDataTransportTypeConverters moConverters;
        /// <summary>
        /// Set only by the two-argument constructor and read only by ToDataTransport when it is
        /// asked to stamp the edit time.
        /// </summary>
        private cDateTimeService moDateTimeService;

        public cEventFactory(cDataTransportTypeConverters poConverters, cDateTimeService poDateTimeService)
        {
            this.moConverters = poConverters;
            this.moDateTimeService = poDateTimeService;
        }

        /// <summary>
        /// Leaves moDateTimeService unassigned, so ToDataTransport with pbSetLastEditTimeStamp true
        /// depends on the other constructor having been used.
        /// </summary>
        public cEventFactory(cDataTransportTypeConverters poConverters)
        {
            this.moConverters = poConverters;
        }

        /// <summary>
        /// The tests run in order and the first match wins. The two predicate checks come before
        /// the exact ID comparisons, so an ID they accept never reaches a later branch. Every
        /// branch sets only the type-specific payload, because the common fields are copied after
        /// the chain for whichever subclass was chosen. An ID that matches nothing becomes a
        /// cEventText holding the raw Value string.
        /// </summary>
        public cEvent FromDataTransport(cEventDTO poEvent)
        {
            // The same converter turns the DTO's long timestamps into Instants at the end of the
            // method, and ToDataTransport uses its ToLong for the reverse.
            var loTimeConv = this.moConverters.InstantInTimeConverter;
            cEvent loEvent;

            if (cManufacturerEventTypes.IsBgValueEventType(poEvent.EventTypeId))
            {
                // The Value text is parsed together with the DTO's BgValueType cast to
                // eBGValueType. ToDataTransport writes that int back from the parsed value, so the
                // two fields travel as a pair.
                var loBgEvent = new cEventBg()
                {
                    Value = this.moConverters.BloodGlucoseConverter.ToBloodGlucose(poEvent.Value, (eBGValueType)poEvent.BgValueType)
                };

                loEvent = loBgEvent;
            }
            else if (cManufacturerEventTypes.IsDecimalValueEventType(poEvent.EventTypeId))
            {
                // The decimal text in Value is parsed by cDecimalConverter.ToDecimal, and
                // ToDataTransport writes it back with cDecimalConverter.ToString, so the two calls
                // must stay symmetric.
                var loIobEvent = new cEventDecimal()
                {
                    Value = cDecimalConverter.ToDecimal(poEvent.Value)
                };

                loEvent = loIobEvent;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.FoodId)
            {
                // The Value text is read by NutritionTypeConverter.ToNutrition, which is mirrored
                // by its ToText in ToDataTransport.
                var loBgEvent = new cEventCarb()
                {
                    Value = this.moConverters.NutritionTypeConverter.ToNutrition(poEvent.Value)
                };

                loEvent = loBgEvent;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.MealBolusId)
            {
                // A meal bolus keeps nothing in Value. Its fields are packed in
                // InformationFromDevice, unpacked into the out locals below and then copied one by
                // one onto the event.
                var loBolusEvent = new cEventBolus();

                decimal ldblAmountOfBolus;
                bool lblCalculated;
                decimal ldblCalculatedAmountOfBolus;
                bool lblCancelled;
                eBolusType lenumBolusType;
                decimal ldblBgCorrectionInU;
                decimal ldblSuggestedCorrectionBolus;
                decimal ldblSuggestedMealBolus;
                decimal ldblIOB;
                decimal liCarbs;
                decimal ldblICRatio;
                decimal ldblBGValue;
                decimal ldblTargetBGValue;
                decimal ldblCorrectionFactor;
                decimal ldblDurationInsulinActivity; // [min]
                decimal ldblIobAdjustmentInU;

                eIOBHandlingMode leIOBHandlingMode;

                // The out arguments must follow the decoder's parameter order. Most of them are
                // decimal, so swapping two would still compile but would put values into the wrong
                // fields.
                cEventValuesEncoder.DecodeBolusEventValues(
                    poEvent.InformationFromDevice,
                    out ldblAmountOfBolus,
                    out lblCalculated,
                    out ldblCalculatedAmountOfBolus,
                    out lblCancelled,
                    out lenumBolusType,
                    out ldblSuggestedMealBolus,
                    out ldblSuggestedCorrectionBolus,
                    out liCarbs,
                    out ldblICRatio,
                    out ldblBGValue,
                    out ldblTargetBGValue,
                    out ldblCorrectionFactor,
                    out ldblDurationInsulinActivity, // [min]
                    out ldblIOB,
                    out ldblIobAdjustmentInU,
                    out ldblBgCorrectionInU,
                    out leIOBHandlingMode);

                // Every decoded value is assigned. A field added to the decoder needs a local and
                // an assignment here, and also in the extended and combined branches.
                loBolusEvent.AmountOfBolus = ldblAmountOfBolus;
                loBolusEvent.BolusType = lenumBolusType;
                loBolusEvent.Calculated = lblCalculated;
                loBolusEvent.CalculatedAmountOfBolus = ldblCalculatedAmountOfBolus;
                loBolusEvent.Cancelled = lblCancelled;
                loBolusEvent.CalcCarbs = liCarbs;
                loBolusEvent.SuggestedCorrectionBolus = ldblSuggestedCorrectionBolus;
                loBolusEvent.SuggestedMealBolus = ldblSuggestedMealBolus;
                loBolusEvent.CalcICRatio = ldblICRatio;
                loBolusEvent.CalcBG = ldblBGValue;
                loBolusEvent.CalcTargetBG = ldblTargetBGValue;
                loBolusEvent.CalcCorrectionFactor = ldblCorrectionFactor;
                loBolusEvent.CalcDurationInsulinActivity = ldblDurationInsulinActivity;
                loBolusEvent.IOB = ldblIOB;
                loBolusEvent.IobAdjustmentInU = ldblIobAdjustmentInU;
                loBolusEvent.BGCorrectionInU = ldblBgCorrectionInU;
                loBolusEvent.IOBHandlingMode = leIOBHandlingMode;

                loEvent = loBolusEvent;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.BolusExtended)
            {
                // An extended bolus carries the same fields as a meal bolus plus a duration in
                // minutes, decoded by its own method.
                var loEventExtendedBolus = new cEventExtendedBolus();

                decimal ldblAmountOfBolus;
                bool lblCalculated;
                decimal ldblCalculatedAmountOfBolus;
                bool lblCancelled;
                int liDurationInMin;
                eBolusType lenumBolusType;
                decimal ldblSuggestedMealBolus;
                decimal ldblSuggestedCorrectionBolus;
                decimal liCarbs;
                decimal ldblICRatio;
                decimal ldblBGValue;
                decimal ldblTargetBGValue;
                decimal ldblCorrectionFactor;
                decimal ldblDurationInsulinActivity; // [min]
                decimal ldblIOB;
                decimal ldblBgCorrectionInU;
                decimal ldblIobAdjustmentInU;

                eIOBHandlingMode leIOBHandlingMode;
                // Here the duration is the second out argument, whereas the combined decoder puts
                // it third, after the immediate amount, so each call follows its own decoder's
                // order.
                cEventValuesEncoder.DecodeBolusExtendedEventValues(
                    poEvent.InformationFromDevice,
                    out ldblAmountOfBolus,
                    out liDurationInMin,
                    out lblCalculated,
                    out ldblCalculatedAmountOfBolus,
                    out lblCancelled,
                    out lenumBolusType,
                    out ldblSuggestedMealBolus,
                    out ldblSuggestedCorrectionBolus,
                    out liCarbs,
                    out ldblICRatio,
                    out ldblBGValue,
                    out ldblTargetBGValue,
                    out ldblCorrectionFactor,
                    out ldblDurationInsulinActivity, // [min]
                    out ldblIOB,
                    out ldblIobAdjustmentInU,
                    out ldblBgCorrectionInU,
                    out leIOBHandlingMode);

                loEventExtendedBolus.AmountOfBolus = ldblAmountOfBolus;
                loEventExtendedBolus.BolusType = lenumBolusType;
                loEventExtendedBolus.Calculated = lblCalculated;
                loEventExtendedBolus.Cancelled = lblCancelled;
                loEventExtendedBolus.DurationInMin = liDurationInMin;
                loEventExtendedBolus.CalculatedAmountOfBolus = ldblCalculatedAmountOfBolus;
                loEventExtendedBolus.CalcCarbs = liCarbs;
                loEventExtendedBolus.SuggestedCorrectionBolus = ldblSuggestedCorrectionBolus;
                loEventExtendedBolus.SuggestedMealBolus = ldblSuggestedMealBolus;
                loEventExtendedBolus.CalcICRatio = ldblICRatio;
                loEventExtendedBolus.CalcBG = ldblBGValue;
                loEventExtendedBolus.CalcTargetBG = ldblTargetBGValue;
                loEventExtendedBolus.CalcCorrectionFactor = ldblCorrectionFactor;
                loEventExtendedBolus.CalcDurationInsulinActivity = ldblDurationInsulinActivity;
                loEventExtendedBolus.IOB = ldblIOB;
                loEventExtendedBolus.IobAdjustmentInU = ldblIobAdjustmentInU;
                loEventExtendedBolus.BGCorrectionInU = ldblBgCorrectionInU;
                loEventExtendedBolus.IOBHandlingMode = leIOBHandlingMode;

                loEvent = loEventExtendedBolus;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.BolusCombined)
            {
                // A combined bolus adds an immediate amount to the extended-bolus fields.
                var loCombinedBolusEvent = new cEventCombinedBolus();

                decimal ldblAmountOfBolus;
                int liDurationInMin;
                decimal ldblAmountOfBolusImmediate;
                bool lblCalculated;
                decimal ldblCalculatedAmountOfBolus;
                bool lblCancelled;
                eBolusType lenumBolusType;
                decimal ldblSuggestedMealBolus;
                decimal ldblSuggestedCorrectionBolus;
                decimal liCarbs;
                decimal ldblICRatio;
                decimal ldblBGValue;
                decimal ldblTargetBGValue;
                decimal ldblCorrectionFactor;
                decimal ldblDurationInsulinActivity; // [min]
                decimal ldblIOB;
                decimal ldblIobAdjustmentInU;
                decimal ldblBgCorrectionInU;

                eIOBHandlingMode leIOBHandlingMode;
                cEventValuesEncoder.DecodeBolusCombinedEventValues(
                    poEvent.InformationFromDevice,
                    out ldblAmountOfBolus,
                    out ldblAmountOfBolusImmediate,
                    out liDurationInMin,
                    out lblCalculated,
                    out ldblCalculatedAmountOfBolus,
                    out lblCancelled,
                    out lenumBolusType,
                    out ldblSuggestedMealBolus,
                    out ldblSuggestedCorrectionBolus,
                    out liCarbs,
                    out ldblICRatio,
                    out ldblBGValue,
                    out ldblTargetBGValue,
                    out ldblCorrectionFactor,
                    out ldblDurationInsulinActivity, // [min]
                    out ldblIOB,
                    out ldblIobAdjustmentInU,
                    out ldblBgCorrectionInU,
                    out leIOBHandlingMode);

                // The assignments come in a different order from the other bolus branches but
                // cover the same set, plus AmountOfBolusImmediate and DurationInMin.
                loCombinedBolusEvent.SuggestedCorrectionBolus = ldblSuggestedCorrectionBolus;
                loCombinedBolusEvent.CalcCarbs = liCarbs;
                loCombinedBolusEvent.CalcICRatio = ldblICRatio;
                loCombinedBolusEvent.CalcBG = ldblBGValue;
                loCombinedBolusEvent.CalcTargetBG = ldblTargetBGValue;
                loCombinedBolusEvent.CalcCorrectionFactor = ldblCorrectionFactor;
                loCombinedBolusEvent.CalcDurationInsulinActivity = ldblDurationInsulinActivity;
                loCombinedBolusEvent.IOB = ldblIOB;
                loCombinedBolusEvent.AmountOfBolus = ldblAmountOfBolus;
                loCombinedBolusEvent.BolusType = lenumBolusType;
                loCombinedBolusEvent.Calculated = lblCalculated;
                loCombinedBolusEvent.CalculatedAmountOfBolus = ldblCalculatedAmountOfBolus;
                loCombinedBolusEvent.Cancelled = lblCancelled;
                loCombinedBolusEvent.DurationInMin = liDurationInMin;
                loCombinedBolusEvent.AmountOfBolusImmediate = ldblAmountOfBolusImmediate;
                loCombinedBolusEvent.IobAdjustmentInU = ldblIobAdjustmentInU;
                loCombinedBolusEvent.BGCorrectionInU = ldblBgCorrectionInU;
                loCombinedBolusEvent.IOBHandlingMode = leIOBHandlingMode;
                loCombinedBolusEvent.SuggestedMealBolus = ldblSuggestedMealBolus;

                loEvent = loCombinedBolusEvent;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalRate)
            {
                decimal ldblBasalRate;
                bool lblIsGlobalTempProfile;
                // The rate and the global temporary profile flag both come from
                // InformationFromDevice, not from Value. ToDataTransport still writes BasalRate
                // into Value.
                cEventValuesEncoder.DecodeBasalRateEventValues(poEvent.InformationFromDevice, out ldblBasalRate, out lblIsGlobalTempProfile);
                loEvent = new cEventBasalRate(ldblBasalRate, lblIsGlobalTempProfile);
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.BasalInsulinId)
            {
                // Unlike the basal rate event, this one reads its amount from the Value text.
                loEvent = new cEventBasal(cDecimalConverter.ToDecimal(poEvent.Value));
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalProfileTemp)
            {
                decimal ldblValue;
                decimal ldblDurationInMin;
                decimal ldblEstimatedBasalRate;
                // All three decimals are decoded from InformationFromDevice. ToDataTransport
                // writes only Percent back into Value, so rebuilding the event from a DTO relies
                // on InformationFromDevice being kept.
                cEventValuesEncoder.DecodeBasalBasalProfileTempEventValues(poEvent.InformationFromDevice, out ldblValue, out ldblDurationInMin, out ldblEstimatedBasalRate);
                loEvent = new cEventBasalProfileTemp(ldblValue, ldblDurationInMin, ldblEstimatedBasalRate);
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.PrimingFinishedId)
            {
                // The event is built by reading InformationFromDevice through FromJson. The
                // motion-detected and pause-detected branches below call the same factory method.
                loEvent = cEventPrimingFinished.FromJson(poEvent.InformationFromDevice);
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.BlockAlarmOnId)
            {
                // Block alarm on, block alarm off and pump mode changed all produce an empty
                // cEventLocalizedInformation. Only the EventTypeId copied below tells them apart
                // afterwards.
                loEvent = new cEventLocalizedInformation();
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.BlockAlarmOffId)
            {
                loEvent = new cEventLocalizedInformation();
            }
            else if (cManufacturerEventTypes.DateChangedId == poEvent.EventTypeId)
            {
                // Date-changed and time-changed events carry no payload of their own; only the
                // common fields are set below.
                loEvent = new cEventDateChanged();
            }
            else if (cManufacturerEventTypes.TimeChangedId == poEvent.EventTypeId)
            {
                loEvent = new cEventTimeChanged();
            }
            else if ((cManufacturerEventTypes.TotalDailyInsulinId == poEvent.EventTypeId))
            {
                // Both the raw InformationFromDevice and the raw Value are handed to the
                // constructor, which does the interpreting.
                loEvent = new cEventTotalDailyInsulin(poEvent.InformationFromDevice, poEvent.Value);
            }
            else if (cManufacturerEventTypes.PumpModeChangedId == poEvent.EventTypeId)
            {
                loEvent = new cEventLocalizedInformation();
            }
            else if (cManufacturerEventTypes.mcTypeIdMotionDetected == poEvent.EventTypeId)
            {
                loEvent = cEventPrimingFinished.FromJson(poEvent.InformationFromDevice);
            }
            else if (cManufacturerEventTypes.mcTypeIdPauseDetected == poEvent.EventTypeId)
            {
                loEvent = cEventPrimingFinished.FromJson(poEvent.InformationFromDevice);
            }
            else if ((cManufacturerEventTypes.mcTypeIdInitiatedFromSystemCommon == poEvent.EventTypeId ||
                      cManufacturerEventTypes.mcTypeIdInitiatedFromSystemCommonFirmware == poEvent.EventTypeId))
            {
                // Both system-initiated IDs keep the Value string exactly as it arrives.
                loEvent = new cEventTextNoDisplay() { Value = poEvent.Value };
            }
            else if (cEventBolusAmountCapChanged.EventTypeId == poEvent.EventTypeId)
            {
                // The two cap-change IDs are static members of their own event classes rather than
                // entries in cManufacturerEventTypes.
                loEvent = new cEventBolusAmountCapChanged();
            }
            else if (cEventBasalRateCapChanged.EventTypeId == poEvent.EventTypeId)
            {
                loEvent = new cEventBasalRateCapChanged();
            }
            else
            {
                // This is the fallback for every other ID. Value is kept verbatim as text, so an
                // unrecognised type still round-trips through ToDataTransport's cEventText branch.
                loEvent = new cEventText() { Value = poEvent.Value };
            }

            // The common fields are applied to whichever subclass was chosen.
            loEvent.EventId = poEvent.EventId;
            loEvent.PatientId = poEvent.PatientId;
            // Both timestamps go from the DTO's long form to Instant through the same converter
            // that ToDataTransport uses in reverse.
            loEvent.EventDateTime = loTimeConv.ToInstant(poEvent.EventDateTime);
            loEvent.LastEditTimeStamp = loTimeConv.ToInstant(poEvent.LastEditTimeStamp);
            loEvent.EventSourceIsManualEntry = poEvent.EventSourceIsManualEntry;
            loEvent.EventTypeId = poEvent.EventTypeId;
            // InformationFromDevice is copied for every type, which is what lets ToDataTransport
            // skip re-encoding the bolus and basal payloads.
            loEvent.InformationFromDevice = poEvent.InformationFromDevice;
            loEvent.UserComment = poEvent.UserComment;
            loEvent.Marker = poEvent.Marker;
            loEvent.Deleted = poEvent.Deleted;
            loEvent.IsRunning = poEvent.IsRunning;
            loEvent.NotForIOB = poEvent.NotForIOB;
            loEvent.DeviceId = poEvent.DeviceId;
            loEvent.IndexOnDevice = poEvent.IndexOnDevice;

            return loEvent;
        }

        /// <summary>
        /// Builds a DTO from loose import values and lets FromDataTransport pick the subclass.
        /// UserComment becomes empty, Deleted false, and DeviceId and BgValueType keep their
        /// defaults. NotForIOB defaults to true here. Value is not set, so the typed value comes
        /// from poValue afterwards.
        /// </summary>
        public cEvent FromImportDataValues(Guid poEventId, Guid poPatientId, NodaTime.Instant pdtEventDateTime, string ptInformationFromDevice, int piEventTypeId, object poValue, string ptMarkers, bool pbIsManual = false, uint piIndexOnDevice = 0, bool pbIsRunning = false, bool pbNotForIoB = true)
        {
            // LastEditTimeStamp comes from a default NodaTime Instant, which is the Unix epoch, so
            // it is stored as 0 ticks.
            cEvent loNewEvent = this.FromDataTransport(new cEventDTO
                                                       {
                                                           EventId = poEventId,
                                                           PatientId = poPatientId,
                                                           EventDateTime = moConverters.InstantInTimeConverter.ToLong(pdtEventDateTime),
                                                           LastEditTimeStamp = new NodaTime.Instant().ToUnixTimeTicks(),
                                                           EventSourceIsManualEntry = pbIsManual,
                                                           EventTypeId = piEventTypeId,
                                                           InformationFromDevice = ptInformationFromDevice,
                                                           UserComment = string.Empty,
                                                           Deleted = false,
                                                           Marker = ptMarkers,
                                                           IndexOnDevice = piIndexOnDevice,
                                                           IsRunning = pbIsRunning,
                                                           NotForIOB = pbNotForIoB
                                                       });

            // A non-null poValue overwrites whatever FromDataTransport produced; a null one leaves
            // that result as it is.
            this.FillValue(loNewEvent, poValue);

            return loNewEvent;
        }

        /// <summary>
        /// Maps a cEvent back to a DTO. The common fields are copied first, and BgValueType stays 0
        /// unless the event is a blood glucose event. Subclasses that hold their data in Value get
        /// it serialised. Bolus, priming, localized information, date or time changed, total daily
        /// insulin and cap-change events add nothing, and rely on the InformationFromDevice copied
        /// with the common fields.
        /// </summary>
        public cEventDTO ToDataTransport(cEvent poEvent, bool pbSetLastEditTimeStamp = false)
        {
            var loTimeConv = this.moConverters.InstantInTimeConverter;

            // When the flag is set, the passed event itself is changed. Its LastEditTimeStamp
            // becomes the service's Now before copying, so the caller's object carries the new
            // stamp too.
            if (pbSetLastEditTimeStamp)
                poEvent.LastEditTimeStamp = this.moDateTimeService.Now;

            cEventDTO loEvent = new cEventDTO
                                {
                                    EventId = poEvent.EventId,
                                    PatientId = poEvent.PatientId,
                                    EventDateTime = loTimeConv.ToLong(poEvent.EventDateTime),
                                    LastEditTimeStamp = loTimeConv.ToLong(poEvent.LastEditTimeStamp),
                                    EventSourceIsManualEntry = poEvent.EventSourceIsManualEntry,
                                    EventTypeId = poEvent.EventTypeId,
                                    InformationFromDevice = poEvent.InformationFromDevice,
                                    UserComment = poEvent.UserComment,
                                    Marker = poEvent.Marker,
                                    Deleted = poEvent.Deleted,
                                    BgValueType = 0,
                                    IsRunning = poEvent.IsRunning,
                                    NotForIOB = poEvent.NotForIOB,
                                    DeviceId = poEvent.DeviceId,
                                    IndexOnDevice = poEvent.IndexOnDevice,
                                };

            // The checks run in order, and "is" also matches derived classes. So if one listed
            // class derives from another, the earlier check decides which branch runs.
            if (poEvent is cEventBg)
            {
                var loBgEvent = (cEventBg) poEvent;
                loEvent.Value = this.moConverters.BloodGlucoseConverter.ToText(loBgEvent.Value);
                // The enum is stored as an int so that FromDataTransport can cast it back to
                // eBGValueType.
                loEvent.BgValueType = (int) loBgEvent.Value.BgValueType;
            }
            else if (poEvent is cEventText)
            {
                var loTextEvent = (cEventText) poEvent;
                loEvent.Value = loTextEvent.Value;
            }
            else if (poEvent is cEventDecimal)
            {
                // The decimal is formatted with cDecimalConverter, matching the ToDecimal call
                // used when reading.
                var loIobEvent = (cEventDecimal) poEvent;
                loEvent.Value = cDecimalConverter.ToString(((cEventDecimal) poEvent).Value);
            }
            else if (poEvent is cEventCarb)
            {
                var loBgEvent = (cEventCarb) poEvent;
                loEvent.Value = this.moConverters.NutritionTypeConverter.ToText(loBgEvent.Value);
            }
            else if (poEvent is cEventBolus ||
                poEvent is cEventExtendedBolus ||
                poEvent is cEventCombinedBolus ||
                poEvent is cEventPrimingFinished ||
                     poEvent is cEventLocalizedInformation ||
                     poEvent is cEventDateChanged ||
                     poEvent is cEventTimeChanged ||
                     poEvent is cEventTotalDailyInsulin ||
                     poEvent is cEventBolusAmountCapChanged ||
                     poEvent is cEventBasalRateCapChanged )
            {
                // not needed
            }
            else if (poEvent is cEventBasalRate)
            {
                // Only BasalRate is written; the global temporary profile flag survives only
                // inside InformationFromDevice.
                var lsValue = cDecimalConverter.ToString((poEvent as cEventBasalRate).BasalRate);
                loEvent.Value = lsValue;
            }
            else if (poEvent is cEventBasalProfileTemp)
            {
                // Only Percent is written, while FromDataTransport rebuilds all three values from
                // InformationFromDevice.
                var lsValue = cDecimalConverter.ToString((poEvent as cEventBasalProfileTemp).Percent);
                loEvent.Value = lsValue;
            }
            else if (poEvent is cEventBasal)
            {
                // The basal amount goes into Value, which is the field FromDataTransport reads it
                // from.
                var lsValue = cDecimalConverter.ToString((poEvent as cEventBasal).Basal);
                loEvent.Value = lsValue;
            }
            else
            {
                // Any subclass not handled above makes the conversion fail instead of producing a
                // DTO without its value; this also applies to CloneOf.
                throw new ArgumentOutOfRangeException("Event Type");
            }

            return loEvent;
        }

        /// <summary>
        /// Sets the typed value from an import object whose runtime type must match the subclass:
        /// sBloodGlucose, decimal, string, sNutrition or cEventBolus. A mismatch throws
        /// InvalidCastException. For example, a boxed int 5 fails the decimal unboxing, while 5m
        /// works. Other subclasses are left unchanged.
        /// </summary>
        private void FillValue(cEvent poEvent, object poValue)
        {
            if (poValue == null)
                return;

            if (poEvent is cEventBg)
            {
                ((cEventBg)poEvent).Value = (sBloodGlucose)poValue;
            }
            else if (poEvent is cEventDecimal)
            {
                ((cEventDecimal)poEvent).Value = (decimal)poValue;
            }
            else if (poEvent is cEventText)
            {
                ((cEventText)poEvent).Value = (string)poValue;
            }
            else if (poEvent is cEventCarb)
            {
                ((cEventCarb)poEvent).Value = (sNutrition)poValue;
            }
            else if (poEvent is cEventBolus)
            {
                // Here poValue is another cEventBolus. Only the amount, the type, the calculated
                // flag and the calculated amount are copied. The suggested and calculation fields
                // keep what was decoded from InformationFromDevice.
                var loBolusEvent = (cEventBolus)poEvent;
                var loBolusValue = (cEventBolus)poValue;
                loBolusEvent.AmountOfBolus = loBolusValue.AmountOfBolus;
                loBolusEvent.BolusType = loBolusValue.BolusType;
                loBolusEvent.Calculated = loBolusValue.Calculated;
                loBolusEvent.CalculatedAmountOfBolus = loBolusValue.CalculatedAmountOfBolus;
            }
        }

        /// <summary>
        /// Produces a new instance by a DTO round trip without stamping the edit time, so
        /// moDateTimeService is not needed. Only state that the DTO carries reaches the copy.
        /// </summary>
        public cEvent CloneOf(cEvent poEvent)
        { 
            return this.FromDataTransport(this.ToDataTransport(poEvent));
        }
    }
}

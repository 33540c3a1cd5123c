/*
 * Converts device uploads in both directions between the client model (cDeviceUpload) and its
 * transport form (cDeviceUploadDTO), including basal programs, Omnipod settings with their
 * time-based entries, and Ypsopump settings. The two public methods map the top-level fields and
 * hand each nested part to private overloads of FromDataTransport and ToDataTransport, which are
 * chosen by argument type. Upload times pass through the instant converter taken from the injected
 * cDataTransportTypeConverters. The pump's last basal-rate event passes through the injected
 * cEventFactory. Ypsopump settings travel in one of three transport shapes (151, 15, 11): reading
 * takes the first non-null one, and writing picks one shape from the model's runtime type and the
 * upload's settings service version.
 */
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities;
using System;
using System.Collections.Generic;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    /// <summary>
    /// Holds no state beyond the two collaborators set once in the constructor. The static
    /// overloads use neither of them, while the public methods and the Ypsopump overloads do.
    /// </summary>
    public class cDeviceUploadFactory
    {
        /// <summary>
        /// Supplies InstantInTimeConverter, which turns the transport upload time into the model's
        /// instant with ToInstant and back with ToLong.
        /// </summary>
        private readonly cDataTransportTypeConverters moConverters;
        /// <summary>
        /// Used only to convert the Ypsopump LastEventBasalRate event between model and transport
        /// form; the upload's Events list does not go through it here.
        /// </summary>
        private readonly cEventFactory moEventFactory;

        /// <summary>
        /// Both arguments are stored as given with no null check, so a missing collaborator only
        /// shows up when a conversion first uses it.
        /// </summary>
        public cDeviceUploadFactory(cDataTransportTypeConverters poConverters, cEventFactory poEventFactory)
        {
            moConverters = poConverters;
            moEventFactory = poEventFactory;
        }

        /// <summary>
        /// Builds the model from a transport object. Events always starts as an empty list, because
        /// events are not read from the DTO in this mapping.
        /// </summary>
        public cDeviceUpload FromDataTransport(cDeviceUploadDTO poDeviceUpload)
        {
            var oInstantConverter = moConverters.InstantInTimeConverter;

            // The constructor receives Guid.Empty, but the object initializer runs after the
            // constructor, so Id ends up holding the DTO's Id. The OmnipodSettings overload
            // returns null for a null DTO, and the Ypsopump overload returns null when all three
            // version slots are null, so either settings property can be null on the result. The
            // DTO's Version lands in DeviceVersion.
            var loDeviceUpload = new cDeviceUpload(Guid.Empty)
            {
                Id = poDeviceUpload.Id,
                PatientId = poDeviceUpload.PatientId,
                DeviceSerialNumber = poDeviceUpload.DeviceSerialNumber,
                DeviceName = poDeviceUpload.DeviceName,
                DeviceTypeId = poDeviceUpload.DeviceTypeId,
                Events = new List<cEvent>(),
                ActiveBasalProgramName = poDeviceUpload.ActiveBasalProgramName,
                OmnipodSettings = FromDataTransport(poDeviceUpload.OmnipodSettings),
                YpsopumpSettings = FromDataTransport(poDeviceUpload.YpsopumpSettings151, poDeviceUpload.YpsopumpSettings15, poDeviceUpload.YpsopumpSettings11),
                UploadDateTime = oInstantConverter.ToInstant(poDeviceUpload.UploadDateTime),
                TimeDeltaInSeconds = poDeviceUpload.TimeDeltaInSeconds,
                DeviceVersion = poDeviceUpload.Version,
                PumpBaseServiceVersion = poDeviceUpload.PumpBaseServiceVersion,
                HistoryServiceVersion = poDeviceUpload.HistoryServiceVersion,
                SettingsServiceVersion = poDeviceUpload.SettingsServiceVersion
            };

            // Filled after construction, one model program per transport program, keeping the
            // DTO's order.
            loDeviceUpload.BasalPrograms = new List<cBasalProgram>();
            foreach (var loBasalProgram in poDeviceUpload.BasalPrograms)
            {
                loDeviceUpload.BasalPrograms.Add(FromDataTransport(loBasalProgram));
            }

            return loDeviceUpload;
        }

        /// <summary>
        /// Reverse of the read above. Only the listed fields are copied; the model's Events are not
        /// part of this mapping.
        /// </summary>
        public cDeviceUploadDTO ToDataTransport(cDeviceUpload poDeviceUpload)
        {
            var oInstantConverter = moConverters.InstantInTimeConverter;

            // At most one of these three ends up non-null, matching the single tuple slot the
            // Ypsopump overload fills. All three stay null when the upload has no Ypsopump
            // settings.
            cYpsopumpSettingsDTO15 loLegacyQuarovoPumpDTO = null;
            cYpsopumpSettingsDTO11 loVeryLegacyQuarovoPumpDTO = null;
            cYpsopumpSettingsDTO151 loQuarovoPumpDTO = null;
            
            if (poDeviceUpload.YpsopumpSettings != null)
            {
                // SettingsServiceVersion decides between the 151 and 15 shapes for a
                // cQuarovoPumpSettings15. The tuple slots are Item1 = 151, Item2 = 15 and Item3 =
                // 11, so the assignments below unpack them by position, not by the order they are
                // written in.
                var loResult = ToDataTransport(poDeviceUpload.YpsopumpSettings, poDeviceUpload.SettingsServiceVersion);
                if (loResult != null)
                {
                    loLegacyQuarovoPumpDTO = loResult.Item2;
                    loVeryLegacyQuarovoPumpDTO = loResult.Item3;
                    loQuarovoPumpDTO = loResult.Item1;
                }
            }

            // UploadDateTime goes back through ToLong, mirroring ToInstant on the way in.
            // DeviceVersion is written to Version.
            var loDataTransport = new cDeviceUploadDTO
            {
                Id = poDeviceUpload.Id,
                PatientId = poDeviceUpload.PatientId,
                DeviceSerialNumber = poDeviceUpload.DeviceSerialNumber,
                DeviceName = poDeviceUpload.DeviceName,
                DeviceTypeId = poDeviceUpload.DeviceTypeId,
                ActiveBasalProgramName = poDeviceUpload.ActiveBasalProgramName,
                UploadDateTime = oInstantConverter.ToLong(poDeviceUpload.UploadDateTime),
                OmnipodSettings = ToDataTransport(poDeviceUpload.OmnipodSettings),
                YpsopumpSettings15 = loLegacyQuarovoPumpDTO,
                YpsopumpSettings11 = loVeryLegacyQuarovoPumpDTO,
                TimeDeltaInSeconds = poDeviceUpload.TimeDeltaInSeconds,
                Version = poDeviceUpload.DeviceVersion,
                PumpBaseServiceVersion = poDeviceUpload.PumpBaseServiceVersion,
                HistoryServiceVersion = poDeviceUpload.HistoryServiceVersion,
                SettingsServiceVersion = poDeviceUpload.SettingsServiceVersion,
                YpsopumpSettings151 = loQuarovoPumpDTO
            };
            
            // The DTO list is created fresh, so an upload with no programs yields an empty,
            // non-null list.
            loDataTransport.BasalPrograms= new List<cBasalProgramDTO>();
            foreach (var loBasalProgram in poDeviceUpload.BasalPrograms)
            {
                loDataTransport.BasalPrograms.Add(ToDataTransport(loBasalProgram));
            }
            return loDataTransport;
        }

        /// <summary>
        /// Each entry's Hour and Minute become a NodaTime LocalTime with seconds set to 0. NodaTime
        /// throws for an hour outside 0–23 or a minute outside 0–59. The rate arrives as a string
        /// and is parsed by cDecimalConverter.ToDecimal. Entries are added through
        /// AddBasalProgramEntry rather than by direct list access.
        /// </summary>
        private static cBasalProgram FromDataTransport(cBasalProgramDTO poBasalProgram)
        {
            var loBasalProgram = new cBasalProgram()
            {
                BasalProgramName = poBasalProgram.BasalProgramName
            };

            foreach (var loBasalProgramEntry in poBasalProgram.BasalProgramEntries)
            {
                loBasalProgram.AddBasalProgramEntry(new cBasalProgramEntry()
                {
                    Time = new NodaTime.LocalTime(loBasalProgramEntry.Hour, loBasalProgramEntry.Minute, 0),
                    UnitsPerHour = cDecimalConverter.ToDecimal(loBasalProgramEntry.BasalRateUnitsPerHour)
                });
            }

            return loBasalProgram;
        }

        /// <summary>
        /// Only the hour and minute of each entry's Time are written. If a Time carries seconds
        /// they are dropped: 06:30:15 becomes Hour 6, Minute 30 and reads back as 06:30:00. The
        /// rate is written as a string by cDecimalConverter.ToString, the counterpart of ToDecimal
        /// in the read.
        /// </summary>
        private static cBasalProgramDTO ToDataTransport(cBasalProgram poBasalProgram)
        {
            var loBasalProgram = new cBasalProgramDTO()
            {
                BasalProgramName = poBasalProgram.BasalProgramName
            };

            var loEntryList = new List<cBasalProgramEntryDTO>();
            foreach (var loBasalProgramEntry in poBasalProgram.BasalProgramEntries)
            {
                loEntryList.Add(new cBasalProgramEntryDTO()
                {
                    Hour = loBasalProgramEntry.Time.Hour,
                    Minute = loBasalProgramEntry.Time.Minute,
                    BasalRateUnitsPerHour = cDecimalConverter.ToString(loBasalProgramEntry.UnitsPerHour)
                });
            }

            // Entries are collected in a list and stored as an array, keeping the model's order.
            loBasalProgram.BasalProgramEntries = loEntryList.ToArray();
            return loBasalProgram;
        }

        /// <summary>
        /// The transport Ratio is a number in mg/dL. FromMgDl wraps it as blood glucose and the
        /// reverse overload reads it back with AsMgDl, so a ratio of 50 round-trips as 50.
        /// </summary>
        private static cCorrectionFactorEntry FromDataTransport(cRatioDependingOnTimeDTO poRatioDependingOnTime)
        {
            return new cCorrectionFactorEntry(poRatioDependingOnTime.Hour, poRatioDependingOnTime.Minute, sBloodGlucose.FromMgDl(poRatioDependingOnTime.Ratio));
        }

        private static cRatioDependingOnTimeDTO ToDataTransport(cCorrectionFactorEntry poRatioDependingOnTime)
        {
            return new cRatioDependingOnTimeDTO()
            {
                Hour = poRatioDependingOnTime.Time.Hour,
                Minute = poRatioDependingOnTime.Time.Minute,
                Ratio = poRatioDependingOnTime.Ratio.AsMgDl
            };
        }

        /// <summary>
        /// Target and CorrectionAbove are both mg/dL numbers in transport. The time is built from
        /// Hour and Minute and is subject to NodaTime's range checks.
        /// </summary>
        private static cTargetAndCorrectionAboveEntry FromDataTransport(cTargetAndCorrectionAboveEntryDTO poTargetCorrAbove)
        {
            return new cTargetAndCorrectionAboveEntry(new NodaTime.LocalTime(poTargetCorrAbove.Hour, poTargetCorrAbove.Minute),
                sBloodGlucose.FromMgDl(poTargetCorrAbove.Target), sBloodGlucose.FromMgDl(poTargetCorrAbove.CorrectionAbove));
        }

        private static cTargetAndCorrectionAboveEntryDTO ToDataTransport(cTargetAndCorrectionAboveEntry poTargetCorrAbove)
        {
            return new cTargetAndCorrectionAboveEntryDTO()
            {
                Hour = poTargetCorrAbove.Time.Hour,
                Minute = poTargetCorrAbove.Time.Minute,
                Target = poTargetCorrAbove.Target.AsMgDl,
                CorrectionAbove = poTargetCorrAbove.CorrectionAbove.AsMgDl
            };
        }

        /// <summary>
        /// Nutrition travels as a carb quantity: FromCarb wraps it here and AsCarb reads it back in
        /// the reverse overload.
        /// </summary>
        private static cICRatioEntry FromDataTransport(cICRatioEntryDTO poICRatioEntry)
        {
            return new cICRatioEntry(poICRatioEntry.Hour, poICRatioEntry.Minute, sNutrition.FromCarb(poICRatioEntry.Nutrition));
        }

        private static cICRatioEntryDTO ToDataTransport(cICRatioEntry poICRatioEntry)
        {
            return new cICRatioEntryDTO()
            {
                Hour = poICRatioEntry.Time.Hour,
                Minute = poICRatioEntry.Time.Minute,
                Nutrition = poICRatioEntry.Nutrition.AsCarb
            };
        }

        /// <summary>
        /// A null input gives a null output. Scalar fields are copied as they are. TempBasalType
        /// and ExtendedBolusType are cast from int? to nullable enums, so null stays null, and C#
        /// does not check that a number matches a named enum member.
        /// </summary>
        private static cOmnipodSettings FromDataTransport(cOmnipodSettingsDTO poOmnipodSettings)
        {
            if(poOmnipodSettings == null)
            {
                return null;
            }

            // Maps an optional mg/dL number to optional blood glucose: null stays null, and 120
            // becomes FromMgDl(120). Used for MinBGForCalculation, BGGoalLow and BGGoalUp.
            Func<decimal?, sBloodGlucose?> funcGetBloodGlucose = loCarb =>
            {
                if (!loCarb.HasValue)
                {
                    return null;
                }
                return sBloodGlucose.FromMgDl(loCarb.Value);
            };

            var loOmnipodSettings = new cOmnipodSettings()
            {
                MaximumBasalRate = poOmnipodSettings.MaximumBasalRate,
                TempBasalType = (eTemporaryBasalType?)poOmnipodSettings.TempBasalType,
                BolusIncStep = poOmnipodSettings.BolusIncStep,
                MaximumBolus = poOmnipodSettings.MaximumBolus,
                ExtendedBolusType = (eExtendedBolusType?)poOmnipodSettings.ExtendedBolusType,
                BolusCalculator = poOmnipodSettings.BolusCalculator,
                MinBGForCalculation = funcGetBloodGlucose(poOmnipodSettings.MinBGForCalculation),
                ReverseCorrection = poOmnipodSettings.ReverseCorrection,
                DurationOfInsulinAction = poOmnipodSettings.DurationOfInsulinAction,
                BGReminders = poOmnipodSettings.BGReminders,
                ExpireAlert = poOmnipodSettings.ExpireAlert,
                LowReservoir = poOmnipodSettings.LowReservoir,
                AutoOff = poOmnipodSettings.AutoOff,
                BolusReminders = poOmnipodSettings.BolusReminders,
                ProgramReminders = poOmnipodSettings.ProgramReminders,
                ConfidenceReminders = poOmnipodSettings.ConfidenceReminders,
                BGSound = poOmnipodSettings.BGSound,
                BGGoalLow = funcGetBloodGlucose(poOmnipodSettings.BGGoalLow),
                BGGoalUp = funcGetBloodGlucose( poOmnipodSettings.BGGoalUp)
            };
            
            // Each of the three entry lists is optional in transport. A null list is skipped;
            // otherwise its entries are appended, in transport order, to the collection the new
            // model already holds.
            if (poOmnipodSettings.CorrectionFactorEntries != null)
            {
                foreach (var loRatioDependingOnTime in poOmnipodSettings.CorrectionFactorEntries)
                {
                    loOmnipodSettings.CorrectionFactorEntries.Add(FromDataTransport(loRatioDependingOnTime));
                }
            }

            if (poOmnipodSettings.TargetAndCorrectionAboveEntries != null)
            {
                foreach (var loTargetCorrAbove in poOmnipodSettings.TargetAndCorrectionAboveEntries)
                {
                    loOmnipodSettings.TargetAndCorrectionAboveEntries.Add(FromDataTransport(loTargetCorrAbove));
                }
            }

            if (poOmnipodSettings.ICRatioEntries != null)
            {
                foreach (var loICRatio in poOmnipodSettings.ICRatioEntries)
                {
                    loOmnipodSettings.ICRatioEntries.Add(FromDataTransport(loICRatio));
                }
            }

            return loOmnipodSettings;
        }

        /// <summary>
        /// Reverse of the Omnipod read. The two enums are cast back to int?, and the same three
        /// blood-glucose fields go back out as mg/dL numbers.
        /// </summary>
        private static cOmnipodSettingsDTO ToDataTransport(cOmnipodSettings poOmnipodSettings)
        {
            // Inverse of funcGetBloodGlucose: null stays null, otherwise the value's mg/dL number
            // is returned.
            Func<sBloodGlucose?, decimal?> funcGetDecimal = loBloodGlucose =>
            {
                if (!loBloodGlucose.HasValue)
                {
                    return null;
                }
                return loBloodGlucose.Value.AsMgDl;
            };

            var loOmnipodSettings = new cOmnipodSettingsDTO
            {
                MaximumBasalRate = poOmnipodSettings.MaximumBasalRate,
                TempBasalType = (int?)poOmnipodSettings.TempBasalType,
                BolusIncStep = poOmnipodSettings.BolusIncStep,
                MaximumBolus = poOmnipodSettings.MaximumBolus,
                ExtendedBolusType = (int?)poOmnipodSettings.ExtendedBolusType,
                BolusCalculator = poOmnipodSettings.BolusCalculator,
                MinBGForCalculation = funcGetDecimal(poOmnipodSettings.MinBGForCalculation),
                ReverseCorrection = poOmnipodSettings.ReverseCorrection,
                DurationOfInsulinAction = poOmnipodSettings.DurationOfInsulinAction,
                BGReminders = poOmnipodSettings.BGReminders,
                ExpireAlert = poOmnipodSettings.ExpireAlert,
                LowReservoir = poOmnipodSettings.LowReservoir,
                AutoOff = poOmnipodSettings.AutoOff,
                BolusReminders = poOmnipodSettings.BolusReminders,
                ProgramReminders = poOmnipodSettings.ProgramReminders,
                ConfidenceReminders = poOmnipodSettings.ConfidenceReminders,
                BGSound = poOmnipodSettings.BGSound,
                BGGoalLow = funcGetDecimal(poOmnipodSettings.BGGoalLow),
                BGGoalUp = funcGetDecimal(poOmnipodSettings.BGGoalUp)
            };

            // Each list is created fresh and always assigned, so the DTO carries empty lists
            // rather than null when the model has no entries.
            loOmnipodSettings.CorrectionFactorEntries = new List<cRatioDependingOnTimeDTO>();
            foreach (var loRatioDependingOnTime in poOmnipodSettings.CorrectionFactorEntries)
            {
                loOmnipodSettings.CorrectionFactorEntries.Add(ToDataTransport(loRatioDependingOnTime));
            }

            loOmnipodSettings.TargetAndCorrectionAboveEntries = new List<cTargetAndCorrectionAboveEntryDTO>();
            foreach (var loTargetCorrAbove in poOmnipodSettings.TargetAndCorrectionAboveEntries)
            {
                loOmnipodSettings.TargetAndCorrectionAboveEntries.Add(ToDataTransport(loTargetCorrAbove));
            }

            loOmnipodSettings.ICRatioEntries = new List<cICRatioEntryDTO>();
            foreach (var loICRatio in poOmnipodSettings.ICRatioEntries)
            {
                loOmnipodSettings.ICRatioEntries.Add(ToDataTransport(loICRatio));
            }

            return loOmnipodSettings;
        }

        /// <summary>
        /// An instance method because LastEventBasalRate needs moEventFactory. The slots are
        /// checked in the order 151, 15, 11 and the first non-null one wins, so a 15 slot is
        /// ignored whenever a 151 slot is also present. All three null gives null.
        /// </summary>
        private cYpsopumpSettings FromDataTransport(cYpsopumpSettingsDTO151 poYpsopumpSettings151, cYpsopumpSettingsDTO15 poYpsopumpSettings15, cYpsopumpSettingsDTO11 poYpsopumpSettings11)
        {
            cYpsopumpSettingsDTO15 loYpsopumpSettings15 = poYpsopumpSettings15;
            cYpsopumpSettingsDTO151 loYpsopumpSettings151 = poYpsopumpSettings151;
            cYpsopumpSettingsDTO11 loYpsopumpSettings11 = poYpsopumpSettings11;

            // In every branch the basal-rate event is converted only when present. If the event
            // factory returns something other than cEventBasalRate, the as cast leaves the field
            // null.
            if (loYpsopumpSettings151 != null)
            {
                // Both 151 and 15 map to cQuarovoPumpSettings15; only the 151 source fills the cap
                // values, so a 15 source leaves them at their defaults.
                return new cQuarovoPumpSettings15()
                {
                    BolusIncStep = loYpsopumpSettings151.BolusIncStep,
                    RemainingLifetime = loYpsopumpSettings151.RemainingLifetime,
                    PumpIsOn = loYpsopumpSettings151.PumpIsOn,
                    LastEventSequenceNumber = loYpsopumpSettings151.LastEventSequenceNumber,
                    LastAlertSequenceNumber = loYpsopumpSettings151.LastAlertSequenceNumber,
                    LastSystemSequenceNumber= loYpsopumpSettings151.LastSystemSequenceNumber,
                    LastAlertCount = loYpsopumpSettings151.LastAlertCount,
                    LastEventCount = loYpsopumpSettings151.LastEventCount,
                    LastSystemCount = loYpsopumpSettings151.LastSystemCount,
                    LastEventBasalRate = loYpsopumpSettings151.LastEventBasalRate == null ? null : (moEventFactory.FromDataTransport(loYpsopumpSettings151.LastEventBasalRate)) as cEventBasalRate,
                    BasalRateCap = loYpsopumpSettings151.BasalRateCAP,
                    BolusAmountCap= loYpsopumpSettings151.BolusAmoutCAP
                };
            }
            else if (loYpsopumpSettings15 != null)
            {
                // A 15 source and a 151 source give the same model type, so they cannot be told
                // apart by type later. When writing back, only the upload's SettingsServiceVersion
                // separates them.
                return new cQuarovoPumpSettings15()
                {
                    BolusIncStep = loYpsopumpSettings15.BolusIncStep,
                    RemainingLifetime = loYpsopumpSettings15.RemainingLifetime,
                    PumpIsOn = loYpsopumpSettings15.PumpIsOn,
                    LastEventSequenceNumber = loYpsopumpSettings15.LastEventSequenceNumber,
                    LastAlertSequenceNumber = loYpsopumpSettings15.LastAlertSequenceNumber,
                    LastSystemSequenceNumber = loYpsopumpSettings15.LastSystemSequenceNumber,
                    LastAlertCount = loYpsopumpSettings15.LastAlertCount,
                    LastEventCount = loYpsopumpSettings15.LastEventCount,
                    LastSystemCount = loYpsopumpSettings15.LastSystemCount,
                    LastEventBasalRate = loYpsopumpSettings15.LastEventBasalRate == null ? null : (moEventFactory.FromDataTransport(loYpsopumpSettings15.LastEventBasalRate)) as cEventBasalRate
                };
            }
            else if (loYpsopumpSettings11 != null)
            {
                // The 11 shape uses counter numbers instead of sequence numbers and has no system
                // counters, so it maps to its own model type, cQuarovoPumpSettings11.
                return new cQuarovoPumpSettings11()
                {
                    BolusIncStep = loYpsopumpSettings11.BolusIncStep,
                    RemainingLifetime = loYpsopumpSettings11.RemainingLifetime,
                    PumpIsOn = loYpsopumpSettings11.PumpIsOn,
                    LastEventCounterNumber = loYpsopumpSettings11.LastEventCounterNumber,
                    LastAlertCounterNumber = loYpsopumpSettings11.LastAlertCounterNumber,
                    LastAlertCount = loYpsopumpSettings11.LastAlertCount,
                    LastEventCount = loYpsopumpSettings11.LastEventCount,
                    LastEventBasalRate = loYpsopumpSettings11.LastEventBasalRate == null ? null : (moEventFactory.FromDataTransport(loYpsopumpSettings11.LastEventBasalRate)) as cEventBasalRate
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a tuple with exactly one slot set, or throws for any other settings subtype. The
        /// basal-rate event is converted once up front and shared by whichever branch runs; a null
        /// event stays null. For example, a cQuarovoPumpSettings15 whose version equals
        /// SETTINGS_SERVICE_VERSION151 yields (151 DTO, null, null) with the caps included. Any
        /// other version string yields (null, 15 DTO, null), and the caps are not written.
        /// </summary>
        private Tuple<cYpsopumpSettingsDTO151, cYpsopumpSettingsDTO15, cYpsopumpSettingsDTO11> ToDataTransport(cYpsopumpSettings poYpsopumpSettings, string ptSettingsServiceVersion)
        {
            cEventDTO loBasalRateDataTransport = null;
            if (poYpsopumpSettings.LastEventBasalRate != null)
            {
                loBasalRateDataTransport = moEventFactory.ToDataTransport(poYpsopumpSettings.LastEventBasalRate, false);
            }


            if (poYpsopumpSettings is cQuarovoPumpSettings15 loYpsopumpSettings15)
            {
                // An exact string comparison. A version that differs in any character, including
                // case, falls through to the 15 shape.
                if (ptSettingsServiceVersion.Equals(cQuarovoPumpServiceVersions.SETTINGS_SERVICE_VERSION151))
                {
                    return Tuple.Create<cYpsopumpSettingsDTO151, cYpsopumpSettingsDTO15, cYpsopumpSettingsDTO11>(new cYpsopumpSettingsDTO151
                    {
                        BasalRateCAP = loYpsopumpSettings15.BasalRateCap,
                        BolusAmoutCAP = loYpsopumpSettings15.BolusAmountCap,
                        PumpIsOn= loYpsopumpSettings15.PumpIsOn,
                        BolusIncStep= loYpsopumpSettings15.BolusIncStep,
                        RemainingLifetime= loYpsopumpSettings15.RemainingLifetime,
                        LastEventSequenceNumber = loYpsopumpSettings15.LastEventSequenceNumber,
                        LastAlertSequenceNumber = loYpsopumpSettings15.LastAlertSequenceNumber,
                        LastSystemSequenceNumber = loYpsopumpSettings15.LastSystemSequenceNumber,
                        LastAlertCount = loYpsopumpSettings15.LastAlertCount,
                        LastEventCount = loYpsopumpSettings15.LastEventCount,
                        LastSystemCount = loYpsopumpSettings15.LastSystemCount,
                        LastEventBasalRate = loBasalRateDataTransport
                    }, null, null);
                }
                else
                {
                    return Tuple.Create<cYpsopumpSettingsDTO151, cYpsopumpSettingsDTO15, cYpsopumpSettingsDTO11>(null,
                        new cYpsopumpSettingsDTO15()
                        {
                            PumpIsOn = loYpsopumpSettings15.PumpIsOn,
                            BolusIncStep = loYpsopumpSettings15.BolusIncStep,
                            RemainingLifetime = loYpsopumpSettings15.RemainingLifetime,
                            LastEventSequenceNumber = loYpsopumpSettings15.LastEventSequenceNumber,
                            LastAlertSequenceNumber = loYpsopumpSettings15.LastAlertSequenceNumber,
                            LastSystemSequenceNumber = loYpsopumpSettings15.LastSystemSequenceNumber,
                            LastAlertCount = loYpsopumpSettings15.LastAlertCount,
                            LastEventCount = loYpsopumpSettings15.LastEventCount,
                            LastSystemCount = loYpsopumpSettings15.LastSystemCount,
                            LastEventBasalRate = loBasalRateDataTransport
                        }, null);
                }
            }
            else if (poYpsopumpSettings is cQuarovoPumpSettings11 loYpsopumpSettings11)
            {
                // Counter numbers, counts and the shared basal-rate event map one to one into the
                // 11 shape.
                return Tuple.Create<cYpsopumpSettingsDTO151, cYpsopumpSettingsDTO15, cYpsopumpSettingsDTO11>(null, null,
                    new cYpsopumpSettingsDTO11()
                    {
                        PumpIsOn = loYpsopumpSettings11.PumpIsOn,
                        BolusIncStep = loYpsopumpSettings11.BolusIncStep,
                        RemainingLifetime = loYpsopumpSettings11.RemainingLifetime,
                        LastEventCounterNumber = loYpsopumpSettings11.LastEventCounterNumber,
                        LastAlertCounterNumber = loYpsopumpSettings11.LastAlertCounterNumber,
                        LastAlertCount = loYpsopumpSettings11.LastAlertCount,
                        LastEventCount = loYpsopumpSettings11.LastEventCount,
                        LastEventBasalRate = loBasalRateDataTransport
                    });
            }
            else
            {
                // Reached for a settings object that is neither cQuarovoPumpSettings15 nor
                // cQuarovoPumpSettings11. The public ToDataTransport calls this only when the
                // settings are non-null, so null never reaches this point from there.
                throw new InvalidOperationException("unknown ypsopump setting type");
            }
        }
    }
}

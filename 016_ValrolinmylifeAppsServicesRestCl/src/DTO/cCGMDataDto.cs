/*
 * Carries one patient's CGM transmitter session, its calibration anchor and bounds, and its
 * readings as a JSON document exchanged between device and cloud. Each property is marked
 * JsonProperty so that Newtonsoft includes it.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Newtonsoft.Json;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cCGMDataDto : cDataTransferObjectBase
    {
        [JsonProperty] public Guid PatientId { get; set; }

        /// <summary>
        /// Readings serialize as a nested JSON array of cCGMReadingDto objects, and a null list is
        /// written as null under default settings.
        /// </summary>
        [JsonProperty] public List<cCGMReadingDto> CGMReadingDtos { get; set; }

        [JsonProperty] public string TransmitterId { get; set; }

        [JsonProperty] public DateTime TransmitterSessionSystemTime { get; set; }

        /// <summary>
        /// Transmitter timers are unsigned 32-bit counts, each paired with a DateTime system time.
        /// </summary>
        [JsonProperty] public uint TransmitterSessionTransmitterTimer { get; set; }

        [JsonProperty] public DateTime LastCalibrationSystemTime { get; set; }

        [JsonProperty] public uint LastCalibrationTransmitterTime { get; set; }

        [JsonProperty] public int LastCalibrationMeterValue { get; set; }

        [JsonProperty] public double CalibrationBoundsBgWeight { get; set; }

        [JsonProperty] public int CalibrationBoundsLinearityBoundLow { get; set; }

        [JsonProperty] public int CalibrationBoundsLinearityBoundHigh { get; set; }

        [JsonProperty] public int CalibrationBoundsWedgeBoundError0 { get; set; }

        [JsonProperty] public int CalibrationBoundsWedgeBoundError1 { get; set; }

        [JsonProperty] public int AutoCalibrationState { get; set; }

        [JsonProperty] public int SessionDurationDays { get; set; }

        [JsonProperty] public int SensorWarmupDuration { get; set; }
    }
}

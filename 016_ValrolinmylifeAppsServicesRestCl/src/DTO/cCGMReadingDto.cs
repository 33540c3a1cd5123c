using Valrolin.mylife.Apps.Services.RestCloud.Model;
using System;
using Newtonsoft.Json;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    /// <summary>
    /// Wire form of cCGMReading without ChangeIndicator and without the RateNaNConverter bridge, so
    /// Rate travels as a plain double.
    /// </summary>
    public class cCGMReadingDto : cDataTransferObjectBase
    {
        [JsonProperty] public Guid ID { get; set; }

        [JsonProperty] public Guid TransmitterCgmDataID { get; set; }

        [JsonProperty] public int CgmReadingType { get; set; } // overall type - parse further

        // DisplayDevice0 = 0,
        // DisplayDevice1 = 1,
        // Receiver = 2,
        // UploadDevice = 3,
        // DisplayDevice2 = 4

        [JsonProperty] public double EgvMmolL { get; set; } // Predicted Value

        [JsonProperty] public DateTime RecordedSystemTime { get; set; } // Time of receiving reading

        [JsonProperty] public string TransmitterId { get; set; } // C-number; unique ID of sensor

        [JsonProperty] public uint EgvTransmitterTime { get; set; } // Time ID of reading

        [JsonProperty] public DateTime EgvSystemTime { get; set; }

        [JsonProperty] public uint SequenceNumber { get; set; }

        [JsonProperty] public int AlgorithmState { get; set; } // reading state - parse 256 states

        /// <summary>
        /// Egv and PredictedEgv are uint. Negative JSON values make deserialization fail; they are
        /// not clamped.
        /// </summary>
        [JsonProperty] public uint Egv { get; set; } //Unfiltered/ raw value 

        [JsonProperty] public uint PredictedEgv { get; set; } // Predicted Value

        [JsonProperty] public double Rate { get; set; } // Rate of change per minute

        [JsonProperty] public bool IsBgGeneratedOnTransmitter { get; set; } // Manual

        [JsonProperty] public int AberrationState { get; set; } // calibration state - parse 3 states
    }
}

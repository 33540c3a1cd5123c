using System;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cCGMReading : cBaseEntity
    {
        public int ChangeIndicator { get; set; }

        public Guid TransmitterCgmDataID { get; set; }

        public int CgmReadingType { get; set; } // overall type - parse further

        // DisplayDevice0 = 0,
        // DisplayDevice1 = 1,
        // Receiver = 2,
        // UploadDevice = 3,
        // DisplayDevice2 = 4

        public double EgvMmolL { get; set; } // Predicted Value

        public DateTime RecordedSystemTime { get; set; } // Time of receiving reading

        public string TransmitterId { get; set; } // C-number; unique ID of sensor

        public uint EgvTransmitterTime { get; set; } // Time ID of reading

        public DateTime EgvSystemTime { get; set; }

        public uint SequenceNumber { get; set; }

        public int AlgorithmState { get; set; } // reading state - parse 256 states

        public uint Egv { get; set; } //Unfiltered/ raw value 

        public uint PredictedEgv { get; set; } // Predicted Value

        public double Rate { get; set; } // Rate of change per minute

        /// <summary>
        /// Nullable view of Rate: NaN reads as null and null writes NaN, e.g. setting null makes
        /// Rate NaN, while 1.5 stays 1.5. Default Newtonsoft serialization reads this alongside
        /// Rate, so when JSON holds both, the one read later wins.
        /// </summary>
        public double? RateNaNConverter
        {
            set => Rate = value ?? Double.NaN;
            get => !double.IsNaN(Rate) ? Rate : null;

        }

        public bool IsBgGeneratedOnTransmitter { get; set; } // Manual

        public int AberrationState { get; set; } // calibration state - parse 3 states

        public cCGMData CGMData { get; set; }
    }
}

/*
 * Defines a value-type record of five fields (ID, serial number, birth date, active flag and
 * activation date), nested in a static holder class.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class cDoseCertificateDataHelper
    {
        public struct  DoseCertificateData
        {
            public string ID { get; set; }
            public string SerialNumber { get; set; }
            public DateTime BirthDate { get; set; }
            public bool Active { get; set; }
            public DateTime ActivationDate { get; set; }

            /// <summary>
            /// Chaining to this() zero-initialises every field first, so the auto-properties can be
            /// assigned inside the struct constructor.
            /// </summary>
            public DoseCertificateData(string poID, string poSerialNumber, DateTime poBirthDate, bool poActive, DateTime poActivationDate)
                : this()
            {
                ID = poID;
                SerialNumber = poSerialNumber;
                BirthDate = poBirthDate;
                Active = poActive;
                ActivationDate = poActivationDate;
            }
        }
    }
}

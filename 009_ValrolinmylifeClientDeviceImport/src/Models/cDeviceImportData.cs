/*
 * Carries the result of one device readout: the upload and device records, the device and PC clock
 * times at readout, a user-correction flag, and the readout entries kept in time order.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.DeviceImport.Models
{
    public class cDeviceImportData
    {
        private List<cDeviceImportEntry> moDeviceReadoutEntries;

        public object OmnipodTempBasalRates;
        public object OmnipodMarkers;

        public cDeviceImportData()
        {
            moDeviceReadoutEntries = new List<cDeviceImportEntry>();
        }


        public cDeviceUpload DeviceDataSet { get; set; }
        public cDevice Device { get; set; }

        public IEnumerable<cDeviceImportEntry> DeviceReadoutEntries
        {
            get
            {
                return moDeviceReadoutEntries;
            }
        }

        /// <summary>
        /// Each call appends and then re-sorts the whole list, so several loads merge into one
        /// sequence ordered by event time and then by event type id. List.Sort is not stable, so
        /// entries equal on both keys can end up in any order.
        /// </summary>
        public void LoadImportEntries(IEnumerable<cDeviceImportEntry> poDeviceImportEntries)
        {
            moDeviceReadoutEntries.AddRange(poDeviceImportEntries);
            moDeviceReadoutEntries.Sort(new cDeviceImportEntryComparer());
        }

        public Instant DeviceDateTimeOnReadout { get; set; }
        public Instant PcDateTimeOnReadout { get; set; }
        public bool DataCorrectionByUserIsNeeded { get; set; }
        public cDeviceUpload LastDeviceUpload { get; set; }




        /// <summary>
        /// Orders by EventDateTime first, and EventTypeId decides only on a tie. For example, two
        /// entries at 10:00 with type ids 5 and 3 sort as 3, then 5.
        /// </summary>
        private class cDeviceImportEntryComparer : IComparer<cDeviceImportEntry>
        {
            public int Compare(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                int liResult = x.EventDateTime.CompareTo(y.EventDateTime);
                if (liResult != 0)
                {
                    return liResult;
                }
                else
                {
                    return x.EventTypeId.CompareTo(y.EventTypeId);
                }
            }
        }
    }

}

/*
 * Reads history records in the layout whose time is a 4-byte count of seconds and which carries a
 * 4-byte sequence number. ReadC19Entries fetches, CRC-checks and parses up to piCount buffers. It
 * stops at the first sequence number not above the last imported one. It builds entries through
 * the factory with the pump version passed in by the caller.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    internal class cQuarovoPumpImporter15
    {
        protected readonly cDateTimeService moDateTimeService;

        private aQuarovoPumpImporter moYpsopumpImporter;

        public cQuarovoPumpImporter15(aQuarovoPumpImporter poYpsopumpImporter, cDateTimeService poDateTimeService)
        {
            moYpsopumpImporter = poYpsopumpImporter;
            moDateTimeService = poDateTimeService;
        }

        private static int GetCharValueAsNumber(byte[] paBuffer, int piStart, int piLength)
        {
            return aQuarovoPumpImporter.GetCharValueAsNumber(paBuffer, piStart, piLength);
        }

        /// <summary>
        /// No flag carries over between records: the loop ends at the first record whose sequence
        /// number is at or below piLastSequenceNumber. With last = 500, records 503, 502, 500 yield
        /// two entries.
        /// </summary>
        internal List<cQuarovoPumpImportEntry> ReadC19Entries(UInt32 piLastSequenceNumber, int piCount, Func<byte[]> poGetNextEntry, iQuarovoPumpEntryFactory poEntryFactory, CancellationToken poCancellationToken, eQuarovoPumpVersion pePumpVersion)
        {
            List<cQuarovoPumpImportEntry> laResult = new List<cQuarovoPumpImportEntry>();
            for (UInt16 i = 0; i < piCount; i++)
            {
                // Cancellation is checked before each read, so a cancelled import stops between
                // entries.
                poCancellationToken.ThrowIfCancellationRequested();
                aLogger.LogDebug(this, "poGetNextEntry() in cYpsopumpImporter15");
                byte[] lpEntryBuffer = poGetNextEntry();
                aQuarovoPumpImporter.CheckCRC(lpEntryBuffer);

                LocalDateTime loEntryTimePart;
                int liEntryType, liEntryValue1, liEntryValue2, liEntryValue3;
                UInt32 liEventSequenceNumber;
                UInt16 liEventIndex;

                // 1.5 device entry values
                ReadValuesFromBuffer(lpEntryBuffer, out loEntryTimePart, out liEntryType, out liEntryValue1, out liEntryValue2, out liEntryValue3, out liEventSequenceNumber, out liEventIndex);

                if (liEventSequenceNumber <= piLastSequenceNumber)
                {
                    break;
                }

                // The caller's pump version goes into each entry, where it decides the prime event
                // codes and the cartridge value scaling; a null entry is skipped but still counted
                // for progress.
                var lpEntry = poEntryFactory.GetEntry(pePumpVersion, moDateTimeService.ConvertToInstant(loEntryTimePart), liEntryType, liEntryValue1, liEntryValue2, liEntryValue3, liEventSequenceNumber);
                if (lpEntry != null)
                {
                    laResult.Add((cQuarovoPumpImportEntry)lpEntry);
                }
                moYpsopumpImporter.OnEntryReadProgressReport();
            }

            return laResult;
        }

        /// <summary>
        /// Bytes 0 to 3 hold the seconds, 4 the 1-byte type, and 5, 7 and 9 the 2-byte values.
        /// Offset 11 holds the 4-byte sequence number and 15 the 2-byte index. A count of 90061
        /// seconds gives one day, one hour, one minute and one second after the epoch built below.
        /// </summary>
        protected static void ReadValuesFromBuffer(byte[] paBuffer, out LocalDateTime pdtDateTimeWithoutTimeZone, out int piEntryType, out int piEntryValue1, out int piEntryValue2, out int piEntryValue3, out UInt32 piEventSequenceNumber, out ushort piEventIndex)
        {
            // read date and time
            int liSecondsSince2000 = GetCharValueAsNumber(paBuffer, 0, 4);

            // calculate date and time from second value
            pdtDateTimeWithoutTimeZone = new LocalDateTime(2000, 1, 1, 0, 0).PlusSeconds(liSecondsSince2000);

            piEntryType = GetCharValueAsNumber(paBuffer, 4, 1);
            piEntryValue1 = GetCharValueAsNumber(paBuffer, 5, 2);
            piEntryValue2 = GetCharValueAsNumber(paBuffer, 7, 2);
            piEntryValue3 = GetCharValueAsNumber(paBuffer, 9, 2);

            piEventSequenceNumber = (UInt32)GetCharValueAsNumber(paBuffer, 11, 4);
            piEventIndex = (UInt16)GetCharValueAsNumber(paBuffer, 15, 2);
        }
    }
}

/*
 * Reads history records in the layout whose time is stored byte by byte and whose counter is 16
 * bits. ReadC19Entries takes buffers one at a time from the supplied delegate and checks each
 * one's CRC. It then parses each buffer with ReadValuesFromBuffer and applies the counter rule to
 * decide when to stop. Finally it hands the fields to the entry factory, with the version fixed to
 * QuarovoPump. The owning importer gets a progress report after each entry that does not end the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NodaTime;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    internal class cQuarovoPumpImporter10
    {
        protected readonly cDateTimeService moDateTimeService;

        /// <summary>
        /// Owning importer; used here only to report per-entry progress.
        /// </summary>
        private aQuarovoPumpImporter moYpsopumpImporter;

        public cQuarovoPumpImporter10(aQuarovoPumpImporter poYpsopumpImporter, cDateTimeService poDateTimeService)
        {
            moYpsopumpImporter = poYpsopumpImporter;
            moDateTimeService = poDateTimeService;
        }

        private static int GetCharValueAsNumber(byte[] paBuffer, int piStart, int piLength)
        {
           return  aQuarovoPumpImporter.GetCharValueAsNumber(paBuffer, piStart, piLength);
        }

        /// <summary>
        /// Byte 0 is added to 2000 for the year, and bytes 1 to 5 are month, day, hour, minute and
        /// second. Offsets 6 and 8 hold the 2-byte counter and index, 10 the 1-byte type, and 11,
        /// 13 and 15 the 2-byte values. Impossible date fields make the LocalDateTime constructor
        /// throw.
        /// </summary>
        protected static void ReadValuesFromBuffer(byte[] paBuffer, out LocalDateTime pdtDateTimeWithoutTimeZone, out int piEntryType, out int piEntryValue1, out int piEntryValue2, out int piEntryValue3, out UInt16 piEventCounterNumber, out ushort piEventIndex)
        {
            int liYear = 2000 + (paBuffer[0] & 0xFF);
            int liMonth = paBuffer[1] & 0xFF;
            int liDay = paBuffer[2] & 0xFF;
            int liHour = paBuffer[3] & 0xFF;
            int liMinute = paBuffer[4] & 0xFF;
            int liSecond = paBuffer[5] & 0xFF;

            pdtDateTimeWithoutTimeZone = new LocalDateTime(liYear, liMonth, liDay, liHour, liMinute, liSecond);

            piEventCounterNumber = (UInt16)GetCharValueAsNumber(paBuffer, 6, 2);
            piEventIndex = (UInt16)GetCharValueAsNumber(paBuffer, 8, 2);

            piEntryType = GetCharValueAsNumber(paBuffer, 10, 1);
            piEntryValue1 = GetCharValueAsNumber(paBuffer, 11, 2);
            piEntryValue2 = GetCharValueAsNumber(paBuffer, 13, 2);
            piEntryValue3 = GetCharValueAsNumber(paBuffer, 15, 2);
        }

        internal List<cQuarovoPumpImportEntry> ReadC19Entries(UInt16 piLastCounterNumber, int piCount, Func<byte[]> poGetNextEntry, iQuarovoPumpEntryFactory poEntryFactory, CancellationToken poCancellationToken)
        {
            // Stays true only while every counter read so far is below piLastCounterNumber; once
            // one counter reaches or passes it, the flag stays false for the rest of the loop.
            bool lbCounterNumberCheckFinished = true;
            List<cQuarovoPumpImportEntry> laResult = new List<cQuarovoPumpImportEntry>();
            for (UInt16 i = 0; i < piCount; i++)
            {
                // Cancellation is checked before each read, so a cancelled import stops between
                // entries.
                poCancellationToken.ThrowIfCancellationRequested();
                aLogger.LogDebug(this, "poGetNextEntry() in cYpsopumpImporter10");
                byte[] lpEntryBuffer = poGetNextEntry();
                aQuarovoPumpImporter.CheckCRC(lpEntryBuffer);

                LocalDateTime loEntryTimePart;
                int liEntryType, liEntryValue1, liEntryValue2, liEntryValue3;
                UInt16 liEventCounterNumber, liEventIndex;

                ReadValuesFromBuffer(lpEntryBuffer, out loEntryTimePart, out liEntryType, out liEntryValue1, out liEntryValue2, out liEntryValue3, out liEventCounterNumber, out liEventIndex);

                // we need to make sure that counter number is above last recorded counter number!
                lbCounterNumberCheckFinished &= liEventCounterNumber < piLastCounterNumber;
                // With last = 100, counters 150, 120, 100 keep 150 and 120 and stop at 100.
                // Counters 50, 40 are both kept, because the flag is still true.
                if (!lbCounterNumberCheckFinished && (liEventCounterNumber <= piLastCounterNumber))
                {
                    break;
                }

                // A null from the factory skips the entry without stopping the loop, and progress
                // is still reported.
                var lpEntry = poEntryFactory.GetEntry(eQuarovoPumpVersion.QuarovoPump, moDateTimeService.ConvertToInstant(loEntryTimePart), liEntryType, liEntryValue1, liEntryValue2, liEntryValue3, liEventCounterNumber);
                if (lpEntry != null)
                {
                    laResult.Add((cQuarovoPumpImportEntry) lpEntry);
                }
                moYpsopumpImporter.OnEntryReadProgressReport();
            }

            return laResult;
        }
    }
}

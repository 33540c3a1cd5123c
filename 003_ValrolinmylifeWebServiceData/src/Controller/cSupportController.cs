/*
 * Stores support sequences in two steps. AddSupportSequence inserts a record with a UTC timestamp
 * and the params serialized to JSON, then writes the new id back onto the object.
 * UpdateSupportSequenceFilenames later fills in the log and settings filenames, so it must run
 * after the insert has set that id.
 */
using System;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.Models;

namespace Valrolin.mylife.WebService.Data.Controller
{
    public static class cSupportController
    {
        /// <summary>Add a support sequence identified by a JSON string in its params property.</summary>
        /// <returns>The supportSeqId created.</returns>
        public static int AddSupportSequence(cMylifeSupportSequence poSupportSeq)
        {
            poSupportSeq.Timestamp = DateTime.UtcNow;

            using (var loAdapter = new DataSetMylifeTableAdapters.T_SUPPORT_SEQUENCETableAdapter())
            {
                // Both filename columns start out empty. The scalar returned by the insert is
                // converted to int and used as the record id.
                var liResult = Convert.ToInt32(loAdapter.InsertSequence(
                    poSupportSeq.Timestamp,
                    JsonConvert.SerializeObject(poSupportSeq.Params),
                    string.Empty,
                    string.Empty));

                poSupportSeq.Id = liResult;
                return liResult;
            }
        }

        /// <summary>Update the filenames of an existing support sequence record.</summary>
        public static void UpdateSupportSequenceFilenames(cMylifeSupportSequence poSupportSeq)
        {
            // Rejects an id of zero or below, such as on an object that never went through
            // AddSupportSequence.
            if (poSupportSeq.Id <= 0)
            {
                throw new ArgumentException("Support id may not be 0 on update.");
            }

            using (var loAdapter = new DataSetMylifeTableAdapters.T_SUPPORT_SEQUENCETableAdapter())
            {
                loAdapter.UpdateFileNames(poSupportSeq.LogFilename, poSupportSeq.SettingsFilename, poSupportSeq.Id);
            }
        }
    }
}

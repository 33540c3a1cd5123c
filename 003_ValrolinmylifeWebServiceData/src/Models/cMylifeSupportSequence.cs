/*
 * Support sequence record with an id, a timestamp, log and settings file names, and parameters
 * held as an ordered list of pairs that allows repeated keys.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cMylifeSupportSequence
    {
        public int Id { get; set; }
        public DateTime Timestamp { get; set; }
        public List<KeyValuePair<string, string>> Params { get; set; }
        public string LogFilename { get; set; }
        public string SettingsFilename { get; set; }
    }
}

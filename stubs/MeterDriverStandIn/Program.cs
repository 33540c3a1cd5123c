// Stands in for a Dorbetia meter driver program (<exe dir>\Device\<driver>.exe), which 009's
// cDeviceImportDorbetia starts with the path of its [Properties] file. This stand-in reads no
// meter: it creates the alive file, then writes the transfer file with the serial number and the
// readings found in its DataSource, else in StandInMeter.readings in its ConfigDir (first line the
// serial number, then one "dd.MM.yyyy HH:mm;type;value" line per reading) and ends with Success=3;
// a missing readings file ends with its Error and Success=1. Asked to show its file selection
// (Action=ShowSelection), it returns that readings file as the chosen one, with Success=3. Its
// files are in the system's default encoding, as 009 writes and reads them.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace StandInMeter
{
    internal static class Program
    {
        private static int Main(string[] paArgs)
        {
            var laProperties = File.ReadAllLines(paArgs[0], Encoding.Default);
            string Get(string ptKey) => laProperties.Where(l => l.StartsWith(ptKey + "=")).Select(l => l.Substring(ptKey.Length + 1)).FirstOrDefault();

            File.WriteAllText(Get("AliveFile"), "alive");
            string ltNl = Environment.NewLine;
            string ltReadingsFile = string.IsNullOrEmpty(Get("DataSource")) ? Get("ConfigDir") + "StandInMeter.readings" : Get("DataSource");
            if (Get("Action") == "ShowSelection")
            {
                File.WriteAllText(Get("TransferFile"), "[Return]" + ltNl + "Result=" + ltReadingsFile + ltNl + "Success=3" + ltNl, Encoding.Default);
            }
            else if (!File.Exists(ltReadingsFile))
            {
                File.WriteAllText(Get("TransferFile"), "[Return]" + ltNl + "Error=Cannot read " + ltReadingsFile + ltNl + "Success=1" + ltNl, Encoding.Default);
            }
            else
            {
                var laReadings = File.ReadAllLines(ltReadingsFile);
                File.WriteAllText(Get("TransferFile"), "[Data]" + ltNl + string.Join(ltNl, laReadings.Skip(1)) + ltNl +
                    "[Return]" + ltNl + "Serialnr=" + laReadings[0] + ltNl + "Success=3" + ltNl, Encoding.Default);
            }
            File.Delete(Get("AliveFile"));
            return 0;
        }
    }
}

/*
 * Holds one saved filter for glucose entries as a set of independent on/off flags plus a name and
 * Id, and turns itself into an XML string with DataContractSerializer. ObjectsAreEqual compares
 * two instances field by field, with null handling, so callers can tell whether settings changed.
 * No code here ties the flags together: setting AllDay does not clear NightTime or the meal flags,
 * and AllWeek does not touch the weekday flags.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// The DTO handling the FilterSettings.
    /// </summary>
    [DataContract()]
    public class cFilterSettingsDTO : cDataTransferObjectBase
    {
        /// <summary>
        /// Each DataMember takes its element name from nameof, so renaming a property also renames
        /// its element in the serialized XML, and XML written before the rename no longer fills
        /// that property when read.
        /// </summary>
        [DataMember(Name = nameof(Name))]
        public string Name { get; set; }

        [DataMember(Name = nameof(ShowManualGlucoseEntries))]
        public bool ShowManualGlucoseEntries { get; set; }

        [DataMember(Name = nameof(ShowDeviceGlucoseEntries))]
        public bool ShowDeviceGlucoseEntries { get; set; }

        /// <summary>
        /// AllDay and the single time-of-day periods through AfterDinner are stored side by side,
        /// and no code here makes them exclusive, so all of them can be true at once.
        /// </summary>
        [DataMember(Name = nameof(AllDay))]
        public bool AllDay { get; set; }

        [DataMember(Name = nameof(NightTime))]
        public bool NightTime { get; set; }

        [DataMember(Name = nameof(BeforeBreakfast))]
        public bool BeforeBreakfast { get; set; }

        [DataMember(Name = nameof(AfterBreakfast))]
        public bool AfterBreakfast { get; set; }

        [DataMember(Name = nameof(BeforeLunch))]
        public bool BeforeLunch { get; set; }

        [DataMember(Name = nameof(AfterLunch))]
        public bool AfterLunch { get; set; }

        [DataMember(Name = nameof(BeforeDinner))]
        public bool BeforeDinner { get; set; }

        [DataMember(Name = nameof(AfterDinner))]
        public bool AfterDinner { get; set; }

        [DataMember(Name = nameof(AllWeek))]
        public bool AllWeek { get; set; }

        [DataMember(Name = nameof(Monday))]
        public bool Monday { get; set; }

        [DataMember(Name = nameof(Tuesday))]
        public bool Tuesday { get; set; }

        [DataMember(Name = nameof(Wednesday))]
        public bool Wednesday { get; set; }

        [DataMember(Name = nameof(Thursday))]
        public bool Thursday { get; set; }

        [DataMember(Name = nameof(Friday))]
        public bool Friday { get; set; }

        [DataMember(Name = nameof(Saturday))]
        public bool Saturday { get; set; }

        [DataMember(Name = nameof(Sunday))]
        public bool Sunday { get; set; }

        /// <summary>
        /// Today through Last6Month are separate flags as well, and nothing here keeps only one
        /// period selected.
        /// </summary>
        [DataMember(Name = nameof(Today))]
        public bool Today { get; set; }

        [DataMember(Name = nameof(Yesterday))]
        public bool Yesterday { get; set; }

        [DataMember(Name = nameof(LastWeek))]
        public bool LastWeek { get; set; }

        [DataMember(Name = nameof(LastMonth))]
        public bool LastMonth { get; set; }

        [DataMember(Name = nameof(Last3Month))]
        public bool Last3Month { get; set; }

        [DataMember(Name = nameof(Last6Month))]
        public bool Last6Month { get; set; }

        [DataMember(Name = nameof(Id))]
        public int Id { get; set; }

        /// <summary>
        /// Builds a serializer for this exact type and writes the object as XML into a
        /// StringBuilder. With no Order on the DataMember attributes, DataContractSerializer writes
        /// base class members first and then the elements in alphabetical order of their names.
        /// </summary>
        public string Serialize()
        {
            // Create a data contract serializer
            var xmlSerializer = new DataContractSerializer(typeof(cFilterSettingsDTO));
            var sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                xmlSerializer.WriteObject(writer, this);
            } //Dispose is called here, so that the Stream is flushed

            // return string representation of serialized object
            return sb.ToString();
        }

        public static bool ObjectsAreEqual(cFilterSettingsDTO poFilter1, cFilterSettingsDTO poFilter2)
        {
            // The same reference, including both null, is equal without looking at any field.
            if (poFilter1 == poFilter2)
            {
                return true;
            }
            // Exactly one side is null at this point, so the two differ.
            if ((poFilter1 == null) || (poFilter2 == null))
            {
                return false;
            }

            // All 26 properties take part, and string.Equals treats two null Names as equal and is
            // case-sensitive. A new property must be added here too, or two filters differing only
            // in it count as equal.
            return
                string.Equals(poFilter1.Name, poFilter2.Name) &&
                poFilter1.ShowManualGlucoseEntries == poFilter2.ShowManualGlucoseEntries &&
                poFilter1.ShowDeviceGlucoseEntries == poFilter2.ShowDeviceGlucoseEntries &&
                poFilter1.AllDay == poFilter2.AllDay &&
                poFilter1.NightTime == poFilter2.NightTime &&
                poFilter1.BeforeBreakfast == poFilter2.BeforeBreakfast &&
                poFilter1.AfterBreakfast == poFilter2.AfterBreakfast &&
                poFilter1.BeforeLunch == poFilter2.BeforeLunch &&
                poFilter1.AfterLunch == poFilter2.AfterLunch &&
                poFilter1.BeforeDinner == poFilter2.BeforeDinner &&
                poFilter1.AfterDinner == poFilter2.AfterDinner &&
                poFilter1.AllWeek == poFilter2.AllWeek &&
                poFilter1.Monday == poFilter2.Monday &&
                poFilter1.Tuesday == poFilter2.Tuesday &&
                poFilter1.Wednesday == poFilter2.Wednesday &&
                poFilter1.Thursday == poFilter2.Thursday &&
                poFilter1.Friday == poFilter2.Friday &&
                poFilter1.Saturday == poFilter2.Saturday &&
                poFilter1.Sunday == poFilter2.Sunday &&
                poFilter1.Today == poFilter2.Today &&
                poFilter1.Yesterday == poFilter2.Yesterday &&
                poFilter1.LastWeek == poFilter2.LastWeek &&
                poFilter1.LastMonth == poFilter2.LastMonth &&
                poFilter1.Last3Month == poFilter2.Last3Month &&
                poFilter1.Last6Month == poFilter2.Last6Month &&
                poFilter1.Id == poFilter2.Id;
        }
    }
}

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Data transfer object for a patient profile.
    /// </summary>
    [DataContract()]
    public class cPatientProfileDTO : cDataTransferObjectBase
    {
        #region public properties

        /// <summary>
        /// Gets and sets the PatientId.
        /// </summary>
        [DataMember(Name = nameof(PatientId))]
        public Guid PatientId { get; set; }

        /// <summary>
        /// Gets and sets the AvBloodGlucoseReadingExcellentSmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvBloodGlucoseReadingExcellentSmallerThan))]
        public string AvBloodGlucoseReadingExcellentSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the AvBloodGlucoseReadingGoodSmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvBloodGlucoseReadingGoodSmallerThan))]
        public string AvBloodGlucoseReadingGoodSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the AvBloodGlucoseReadingSatisfactorySmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvBloodGlucoseReadingSatisfactorySmallerThan))]
        public string AvBloodGlucoseReadingSatisfactorySmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the FrequencyBgExcellentGreaterThan
        /// </summary>
        [DataMember(Name = nameof(FrequencyBgExcellentGreaterThan))]
        public int FrequencyBgExcellentGreaterThan { get; set; }

        /// <summary>
        /// Gets and sets the FrequencyBgGoodGreaterThan
        /// </summary>
        [DataMember(Name = nameof(FrequencyBgGoodGreaterThan))]
        public int FrequencyBgGoodGreaterThan { get; set; }

        /// <summary>
        /// Gets and sets the FrequencyBgSatisfactoryGreaterThan
        /// </summary>
        [DataMember(Name = nameof(FrequencyBgSatisfactoryGreaterThan))]
        public int FrequencyBgSatisfactoryGreaterThan { get; set; }

        /// <summary>
        /// Gets and sets the FrequencyBgPoorGreaterThan
        /// </summary>
        [DataMember(Name = nameof(FrequencyBgPoorGreaterThan))]
        public int FrequencyBgPoorGreaterThan { get; set; }

        /// <summary>
        /// Gets and sets the GlucoseHyper
        /// </summary>
        [DataMember(Name = nameof(GlucoseHyper))]
        public string GlucoseHyper { get; set; }

        /// <summary>
        /// Gets and sets the GlucoseTargetLower
        /// </summary>
        [DataMember(Name = nameof(GlucoseTargetLower))]
        public string GlucoseTargetLower { get; set; }

        /// <summary>
        /// Gets and sets the GlucoseTargetUpper
        /// </summary>
        [DataMember(Name = nameof(GlucoseTargetUpper))]
        public string GlucoseTargetUpper { get; set; }

        /// <summary>
        /// Gets and sets the GlucoseHYPO
        /// </summary>
        [DataMember(Name = nameof(GlucoseHYPO))]
        public string GlucoseHYPO { get; set; }

        /// <summary>
        /// Gets and sets the AvNumberOfHyposExcellentSmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvNumberOfHyposExcellentSmallerThan))]
        public int AvNumberOfHyposExcellentSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the AvNumberOfHyposGoodSmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvNumberOfHyposGoodSmallerThan))]
        public int AvNumberOfHyposGoodSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the AvNumberOfHyposSatisfactorySmallerThan
        /// </summary>
        [DataMember(Name = nameof(AvNumberOfHyposSatisfactorySmallerThan))]
        public int AvNumberOfHyposSatisfactorySmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the StandardDeviationExcellentSmallerThan
        /// </summary>
        [DataMember(Name = nameof(StandardDeviationExcellentSmallerThan))]
        public decimal StandardDeviationExcellentSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the StandardDeviationGoodSmallerThan
        /// </summary>
        [DataMember(Name = nameof(StandardDeviationGoodSmallerThan))]
        public decimal StandardDeviationGoodSmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the StandardDeviationSatisfactorySmallerThan
        /// </summary>
        [DataMember(Name = nameof(StandardDeviationSatisfactorySmallerThan))]
        public decimal StandardDeviationSatisfactorySmallerThan { get; set; }

        /// <summary>
        /// Gets and sets the TrackedEventTypeIDs
        /// </summary>
        [DataMember(Name = nameof(TrackedEventTypeIDs))]
        public string TrackedEventTypeIDs { get; set; }

        /// <summary>
        /// Gets and sets the NightTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(NightTimeRangeFrom))]
        public long NightTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the NightTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(NightTimeRangeTo))]
        public long NightTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the BeforeBreakfastTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(BeforeBreakfastTimeRangeFrom))]
        public long BeforeBreakfastTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the BeforeBreakfastTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(BeforeBreakfastTimeRangeTo))]
        public long BeforeBreakfastTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the AfterBreakfastTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(AfterBreakfastTimeRangeFrom))]
        public long AfterBreakfastTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the AfterBreakfastTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(AfterBreakfastTimeRangeTo))]
        public long AfterBreakfastTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the BeforeLunchTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(BeforeLunchTimeRangeFrom))]
        public long BeforeLunchTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the BeforeLunchTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(BeforeLunchTimeRangeTo))]
        public long BeforeLunchTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the AfterLunchTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(AfterLunchTimeRangeFrom))]
        public long AfterLunchTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the AfterLunchTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(AfterLunchTimeRangeTo))]
        public long AfterLunchTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the BeforeDinnerTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(BeforeDinnerTimeRangeFrom))]
        public long BeforeDinnerTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the BeforeDinnerTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(BeforeDinnerTimeRangeTo))]
        public long BeforeDinnerTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the AfterDinnerTimeRangeFrom
        /// </summary>
        [DataMember(Name = nameof(AfterDinnerTimeRangeFrom))]
        public long AfterDinnerTimeRangeFrom { get; set; }

        /// <summary>
        /// Gets and sets the AfterDinnerTimeRangeTo
        /// </summary>
        [DataMember(Name = nameof(AfterDinnerTimeRangeTo))]
        public long AfterDinnerTimeRangeTo { get; set; }

        /// <summary>
        /// Gets and sets the Id
        /// </summary>
        [DataMember(Name = nameof(Id))]
        public int Id { get; set; }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Compare two <see cref="cPatientProfileDTO"/> objects.
        /// </summary>
        /// <param name="poProfile1"><see cref="cPatientProfileDTO"/> object to compare.</param>
        /// <param name="poProfile2"><see cref="cPatientProfileDTO"/> object to compare.</param>
        /// <returns>True, if the two values are equal, otherwise false.</returns>
        public static bool ObjectsAreEqual(cPatientProfileDTO poProfile1, cPatientProfileDTO poProfile2)
        {
            // The same instance, or both null, counts as equal.
            if (poProfile1 == poProfile2)
            {
                return true;
            }
            // Exactly one null is never equal.
            if ((poProfile1 == null) || (poProfile2 == null))
            {
                return false;
            }

            // The glucose thresholds are stored as strings, so they compare as text. For example,
            // "5.0" and "5" are different values. The night and meal time range members are not
            // part of this comparison, so profiles that differ only in those ranges compare equal.
            return
                poProfile1.PatientId == poProfile2.PatientId &&
                poProfile1.AvBloodGlucoseReadingExcellentSmallerThan == poProfile2.AvBloodGlucoseReadingExcellentSmallerThan &&
                poProfile1.AvBloodGlucoseReadingGoodSmallerThan == poProfile2.AvBloodGlucoseReadingGoodSmallerThan &&
                poProfile1.AvBloodGlucoseReadingSatisfactorySmallerThan == poProfile2.AvBloodGlucoseReadingSatisfactorySmallerThan &&
                poProfile1.FrequencyBgExcellentGreaterThan == poProfile2.FrequencyBgExcellentGreaterThan &&
                poProfile1.FrequencyBgGoodGreaterThan == poProfile2.FrequencyBgGoodGreaterThan &&
                poProfile1.FrequencyBgSatisfactoryGreaterThan == poProfile2.FrequencyBgSatisfactoryGreaterThan &&
                poProfile1.FrequencyBgPoorGreaterThan == poProfile2.FrequencyBgPoorGreaterThan &&
                poProfile1.GlucoseHyper == poProfile2.GlucoseHyper &&
                poProfile1.GlucoseTargetLower == poProfile2.GlucoseTargetLower &&
                poProfile1.GlucoseTargetUpper == poProfile2.GlucoseTargetUpper &&
                poProfile1.GlucoseHYPO == poProfile2.GlucoseHYPO &&
                poProfile1.AvNumberOfHyposExcellentSmallerThan == poProfile2.AvNumberOfHyposExcellentSmallerThan &&
                poProfile1.AvNumberOfHyposGoodSmallerThan == poProfile2.AvNumberOfHyposGoodSmallerThan &&
                poProfile1.AvNumberOfHyposSatisfactorySmallerThan == poProfile2.AvNumberOfHyposSatisfactorySmallerThan &&
                poProfile1.StandardDeviationExcellentSmallerThan == poProfile2.StandardDeviationExcellentSmallerThan &&
                poProfile1.StandardDeviationGoodSmallerThan == poProfile2.StandardDeviationGoodSmallerThan &&
                poProfile1.StandardDeviationSatisfactorySmallerThan == poProfile2.StandardDeviationSatisfactorySmallerThan &&
                poProfile1.TrackedEventTypeIDs == poProfile2.TrackedEventTypeIDs &&
                poProfile1.Id == poProfile2.Id;
        }

        /// <summary>
        /// Serializes this profile to an XML string with DataContractSerializer. The output
        /// includes every data member, including the time ranges that equality ignores.
        /// </summary>
        public string Serialize()
        {
            // Create a data contract serializer
            var xmlSerializer = new DataContractSerializer(typeof(cPatientProfileDTO));
            var sb = new StringBuilder();
            // The writer must be disposed before sb.ToString() is read. Otherwise buffered output
            // is not flushed into the builder.
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                xmlSerializer.WriteObject(writer, this);
            } //Dispose is called here, so that the Stream is flushed

            // return string representation of serialized object
            return sb.ToString();
        }

        #endregion public methods
    }
}

/*
 * Converts a patient's glucose targets, rating thresholds, tracked event types and daily time
 * ranges between cPatientProfile and cPatientProfileDTO. Each direction returns null for null
 * input and otherwise maps every field with a fixed converter for each kind of value. Blood
 * glucose thresholds go through BloodGlucoseConverter as text, and standard deviations go through
 * sBloodGlucose in mg/dL. The tracked event type list goes through IntegerListConverter as a
 * string, and the day-period ranges go through TimeTypeConverter as long integers. Counts,
 * frequency thresholds and identifiers are copied unchanged, and the two methods must stay
 * symmetric or a field is lost on a round trip.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cPatientProfileFactory
    {
        /// <summary>
        /// Converter set supplied by the constructor and used for every conversion here except the
        /// standard deviations.
        /// </summary>
        private readonly cDataTransportTypeConverters moConverters;

        public cPatientProfileFactory(cDataTransportTypeConverters poConverters)
        {
            moConverters = poConverters;

        }







        /// <summary>
        /// A null DTO gives null, which cPatientFactory passes straight into
        /// cPatient.PatientProfile.
        /// </summary>
        public cPatientProfile FromDataTransport(cPatientProfileDTO poData)
        {
            if(poData == null)
            {
                return null;
            }

            // The two converters used most often are read once into locals, so every conversion
            // below goes through the same instances.
            var loBGConverter = moConverters.BloodGlucoseConverter;
            var loTimeConverter = moConverters.TimeTypeConverter;
            



            // Seven glucose thresholds come from the DTO's text form through ToBloodGlucose. The
            // three standard deviations are numbers read as mg/dL through sBloodGlucose.FromMgDl,
            // bypassing the converter set. Hypo counts and the four frequency thresholds are
            // copied as they are, and the DTO's GlucoseHYPO feeds GlucoseHypo. Tracked event type
            // IDs arrive as one string and become a list of integers. Each of the seven day
            // periods (night plus before and after each of three meals) has a From and a To time,
            // fourteen values in all, each turned from a long integer into a local time.
            return new cPatientProfile
            {
                PatientId = poData.PatientId,
                AvBloodGlucoseReadingExcellentSmallerThan = loBGConverter.ToBloodGlucose( poData.AvBloodGlucoseReadingExcellentSmallerThan),
                AvBloodGlucoseReadingGoodSmallerThan = loBGConverter.ToBloodGlucose(poData.AvBloodGlucoseReadingGoodSmallerThan),
                AvBloodGlucoseReadingSatisfactorySmallerThan = loBGConverter.ToBloodGlucose(poData.AvBloodGlucoseReadingSatisfactorySmallerThan),
                AvNumberOfHyposExcellentSmallerThan = poData.AvNumberOfHyposExcellentSmallerThan,
                AvNumberOfHyposGoodSmallerThan = poData.AvNumberOfHyposGoodSmallerThan,
                AvNumberOfHyposSatisfactorySmallerThan = poData.AvNumberOfHyposSatisfactorySmallerThan,
                StandardDeviationExcellentSmallerThan = sBloodGlucose.FromMgDl(poData.StandardDeviationExcellentSmallerThan),
                StandardDeviationGoodSmallerThan = sBloodGlucose.FromMgDl(poData.StandardDeviationGoodSmallerThan),
                StandardDeviationSatisfactorySmallerThan = sBloodGlucose.FromMgDl(poData.StandardDeviationSatisfactorySmallerThan),
                FrequencyBgExcellentGreaterThan = poData.FrequencyBgExcellentGreaterThan,
                FrequencyBgGoodGreaterThan = poData.FrequencyBgGoodGreaterThan,
                FrequencyBgPoorGreaterThan = poData.FrequencyBgPoorGreaterThan,
                FrequencyBgSatisfactoryGreaterThan = poData.FrequencyBgSatisfactoryGreaterThan,
                GlucoseHyper = loBGConverter.ToBloodGlucose(poData.GlucoseHyper),
                GlucoseTargetLower = loBGConverter.ToBloodGlucose (poData.GlucoseTargetLower),
                GlucoseTargetUpper = loBGConverter.ToBloodGlucose(poData.GlucoseTargetUpper),
                GlucoseHypo = loBGConverter.ToBloodGlucose(poData.GlucoseHYPO),
                ListOfTrackedEventTypeIDs =  moConverters.IntegerListConverter.ToList( poData.TrackedEventTypeIDs),
                NightTimeRangeFrom = loTimeConverter.ToLocalTimeType( poData.NightTimeRangeFrom),
                NightTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.NightTimeRangeTo),
                BeforeBreakfastTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.BeforeBreakfastTimeRangeFrom),
                BeforeBreakfastTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.BeforeBreakfastTimeRangeTo),
                AfterBreakfastTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.AfterBreakfastTimeRangeFrom),
                AfterBreakfastTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.AfterBreakfastTimeRangeTo),
                BeforeLunchTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.BeforeLunchTimeRangeFrom),
                BeforeLunchTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.BeforeLunchTimeRangeTo),
                AfterLunchTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.AfterLunchTimeRangeFrom),
                AfterLunchTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.AfterLunchTimeRangeTo),
                BeforeDinnerTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.BeforeDinnerTimeRangeFrom),
                BeforeDinnerTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.BeforeDinnerTimeRangeTo),
                AfterDinnerTimeRangeFrom = loTimeConverter.ToLocalTimeType(poData.AfterDinnerTimeRangeFrom),
                AfterDinnerTimeRangeTo = loTimeConverter.ToLocalTimeType(poData.AfterDinnerTimeRangeTo),
                Id = poData.Id,
            };
        }



       
        /// <summary>
        /// Mirror of FromDataTransport, where null again gives null. Each value goes back through
        /// the inverse call: ToText for the glucose thresholds, AsMgDl for the standard deviations,
        /// ToString for the event type list and ToLongInt for the fourteen time ranges.
        /// </summary>
        public cPatientProfileDTO ToDataTransport(cPatientProfile pData)
        {
            if (pData == null)
            {
                return null;
            }

            var loBGConverter = moConverters.BloodGlucoseConverter;
            var loTimeConverter = moConverters.TimeTypeConverter;
           

            // Fields are listed in a different order than in FromDataTransport, but each entity
            // field still maps to the DTO field it was read from, including GlucoseHypo back into
            // GlucoseHYPO. A new field must be added to both initializers.
            return new cPatientProfileDTO
            {
                PatientId = pData.PatientId,
                AvBloodGlucoseReadingExcellentSmallerThan = loBGConverter.ToText(pData.AvBloodGlucoseReadingExcellentSmallerThan),
                AvBloodGlucoseReadingGoodSmallerThan = loBGConverter.ToText(pData.AvBloodGlucoseReadingGoodSmallerThan),
                AvBloodGlucoseReadingSatisfactorySmallerThan = loBGConverter.ToText(pData.AvBloodGlucoseReadingSatisfactorySmallerThan),
                FrequencyBgExcellentGreaterThan = pData.FrequencyBgExcellentGreaterThan,
                FrequencyBgGoodGreaterThan = pData.FrequencyBgGoodGreaterThan,
                FrequencyBgSatisfactoryGreaterThan = pData.FrequencyBgSatisfactoryGreaterThan,
                FrequencyBgPoorGreaterThan = pData.FrequencyBgPoorGreaterThan,
                GlucoseHyper = loBGConverter.ToText(pData.GlucoseHyper),
                GlucoseHYPO = loBGConverter.ToText(pData.GlucoseHypo),
                GlucoseTargetLower = loBGConverter.ToText(pData.GlucoseTargetLower),
                GlucoseTargetUpper = loBGConverter.ToText(pData.GlucoseTargetUpper),
                TrackedEventTypeIDs = moConverters.IntegerListConverter.ToString(  pData.ListOfTrackedEventTypeIDs),
                AvNumberOfHyposExcellentSmallerThan = pData.AvNumberOfHyposExcellentSmallerThan,
                AvNumberOfHyposGoodSmallerThan = pData.AvNumberOfHyposGoodSmallerThan,
                AvNumberOfHyposSatisfactorySmallerThan = pData.AvNumberOfHyposSatisfactorySmallerThan,
                StandardDeviationExcellentSmallerThan = pData.StandardDeviationExcellentSmallerThan.AsMgDl,
                StandardDeviationGoodSmallerThan = pData.StandardDeviationGoodSmallerThan.AsMgDl,
                StandardDeviationSatisfactorySmallerThan = pData.StandardDeviationSatisfactorySmallerThan.AsMgDl,
                NightTimeRangeFrom = loTimeConverter.ToLongInt(pData.NightTimeRangeFrom),
                NightTimeRangeTo = loTimeConverter.ToLongInt(pData.NightTimeRangeTo),
                BeforeBreakfastTimeRangeFrom = loTimeConverter.ToLongInt(pData.BeforeBreakfastTimeRangeFrom),
                BeforeBreakfastTimeRangeTo = loTimeConverter.ToLongInt(pData.BeforeBreakfastTimeRangeTo),
                AfterBreakfastTimeRangeFrom = loTimeConverter.ToLongInt(pData.AfterBreakfastTimeRangeFrom),
                AfterBreakfastTimeRangeTo = loTimeConverter.ToLongInt(pData.AfterBreakfastTimeRangeTo),
                BeforeLunchTimeRangeFrom = loTimeConverter.ToLongInt(pData.BeforeLunchTimeRangeFrom),
                BeforeLunchTimeRangeTo = loTimeConverter.ToLongInt(pData.BeforeLunchTimeRangeTo),
                AfterLunchTimeRangeFrom = loTimeConverter.ToLongInt(pData.AfterLunchTimeRangeFrom),
                AfterLunchTimeRangeTo = loTimeConverter.ToLongInt(pData.AfterLunchTimeRangeTo),
                BeforeDinnerTimeRangeFrom = loTimeConverter.ToLongInt(pData.BeforeDinnerTimeRangeFrom),
                BeforeDinnerTimeRangeTo = loTimeConverter.ToLongInt(pData.BeforeDinnerTimeRangeTo),
                AfterDinnerTimeRangeFrom = loTimeConverter.ToLongInt(pData.AfterDinnerTimeRangeFrom),
                AfterDinnerTimeRangeTo = loTimeConverter.ToLongInt(pData.AfterDinnerTimeRangeTo),
                Id = pData.Id,

            };
        }


    }
}

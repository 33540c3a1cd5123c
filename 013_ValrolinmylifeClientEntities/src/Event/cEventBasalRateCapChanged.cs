/*
 * Event recording a change of the basal rate cap. Its device text is decoded into old and new cap
 * values and shown in a translated sentence, with the raw text as fallback.
 */
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventBasalRateCapChanged : cEvent
    {
        /// <summary>
        /// Hides the inherited instance property of the same name, so code typed as this class sees
        /// 26 while code typed as cEvent reads the property.
        /// </summary>
        public new const int EventTypeId = 26;

        #region Public =============================================================================
        #region Methods ===========================================================================
        public override string GetFormattedInformationFromDevice()
        {
            if (cBasalRateCapCodec.TryDecode(InformationFromDevice, out var dOldBasalRateCap, out var dNewBasalRateCap))
            {
                // The template receives the new cap as {0} and the old cap as {1}.
                return string.Format(MylifeTranslationDesigner.GetString("BasalRateCapChanged") ,
                                     dNewBasalRateCap.ToString(),
                                     dOldBasalRateCap.ToString());
            }
            else
            {
                return InformationFromDevice;
            }

        }
        #endregion Methods
        #endregion Public
    }
}

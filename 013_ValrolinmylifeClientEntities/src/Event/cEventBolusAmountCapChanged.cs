/*
 * Event recording a change of the bolus amount cap. Its device text is decoded into old and new
 * cap values and shown in a translated sentence, with the raw text as fallback.
 */
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventBolusAmountCapChanged : cEvent
    {
        /// <summary>
        /// Hides the inherited instance property, so code typed as this class sees 25 while code
        /// typed as cEvent reads the property.
        /// </summary>
        public new const int EventTypeId = 25;

        #region Public =============================================================================
        #region Methods ===========================================================================
        public override string GetFormattedInformationFromDevice()
        {
            if (cBolusAmountCapCodec.TryDecode( InformationFromDevice,  out var dOldBasalRateCap,  out var dNewBasalRateCap))
            {
                // The template receives the decoded new cap as {0} and the old cap as {1}.
                return string.Format(MylifeTranslationDesigner.GetString("BolusAmountCapChanged") ,  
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

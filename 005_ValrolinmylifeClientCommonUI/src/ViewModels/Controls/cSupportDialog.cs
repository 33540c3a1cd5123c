/*
 * Picks a translated support text for a dialog from the country name passed in.
 */
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cSupportDialog
    {
        private const string FRANCE = "France";

        public string ContentText { get; set; }

        public cSupportDialog(string ptCountry)
        {
            // Ordinal, case-sensitive comparison: "France" matches, "france" does not, and a null
            // ptCountry throws here.
            if (ptCountry.Equals(FRANCE))
            {
                ContentText = MylifeTranslationDesigner.GetString("SupportFranceText");
            }
            else
            {
                ContentText = MylifeTranslationDesigner.GetString("SupportText");
            }
        }
    }
}

/*
 * Turns an application update description into strings for display: a translated version
 * comparison, the info text, the install link and a translated severity label.
 */
using System;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.EntitiesWS;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cUpdateDialog
    {
        public cUpdateDialog(cApplicationUpdateDTO poUpdateObject)
        {
            var versionServer = cOnlineServiceWrapper.GetAppVersionLong();
            // The translated pattern gets the update object's version as argument 0 and the value
            // from GetAppVersionLong as argument 1.
            Version = string.Format(MylifeTranslationDesigner.GetString("UpdateVersionComparison"), poUpdateObject.Version, versionServer);
            InfoText = poUpdateObject.InfoText;
            InstallUrl = poUpdateObject.InstallURL;
            SeverityLevel = poUpdateObject.Severity;
            // Derived from SeverityLevel, so it must stay after the assignment above.
            Severity = GetSeverityLevel(SeverityLevel);
        }

        public string Version { get; set; }

        public string InfoText { get; set; }

        public Uri InstallUrl { get; set; }

        public int SeverityLevel { get; set; }

        public string Severity { get; set; }

        /// <summary>
        /// Compares the number against each of the four eSeverity members cast to int; any other
        /// number yields an empty label rather than an error.
        /// </summary>
        private string GetSeverityLevel(int piSeverityLevel)
        {
            switch (piSeverityLevel)
            {
                case (int)eSeverity.Critical:
                    return MylifeTranslationDesigner.GetString("SeverityCritical");
                case (int)eSeverity.High:
                    return MylifeTranslationDesigner.GetString("SeverityImportand");
                case (int)eSeverity.Medium:
                    return MylifeTranslationDesigner.GetString("SeverityMinor");
                case (int)eSeverity.Low:
                    return MylifeTranslationDesigner.GetString("SeverityUpdate");
                default:
                    return "";
            }
        }
    }
}

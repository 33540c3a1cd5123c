using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.Desktop.DataSource;
using Xunit;

namespace Valrolin.mylife.Client.DesktopUI.Tests
{
    /// <summary>
    /// A new user's first start, over what the build lays beside the program.
    /// </summary>
    public class cFirstRunTests : IDisposable
    {
        private readonly string mtDir = Path.Combine(Path.GetTempPath(), "DesktopUIFirstRun" + Guid.NewGuid().ToString("N"));

        public cFirstRunTests()
        {
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "mylife Software");
            Directory.CreateDirectory(mtDir);
        }

        public void Dispose()
        {
            Directory.Delete(mtDir, true);
        }

        [Fact]
        public void SetupWizardOffersEnglishAndItsManualAndGoesForwardOnceACountryIsChosen()
        {
            // As SetupWizard builds it from what cDesktopExecutionContextService hands over; the language
            // service comes first, as from the program's container.
            var loLanguageService = new cLanguageService();
            var loWizard = new cSetupWizard(cManufacturerDefaults.GetDefaultPreferences(), loLanguageService, new cDistributorDataSource(mtDir));

            loWizard.SelectedLanguage = loWizard.AvailableLanguages.Single(loL => loL.Model.Name == cLanguageService.ENGLISH_GB);
            loWizard.SelectedManualLanguage = loWizard.AvailableManualLanguages.Single(loL => loL.Model.Name == cLanguageService.ENGLISH_GB);
            Assert.False(loWizard.UserCanGoForward);
            loWizard.SelectedCountry = loWizard.AvailableCountries.First();

            Assert.True(loWizard.UserCanGoForward);
        }

        [Fact]
        public void SupportDetailsAreGatheredWhereTheProgramKeepsItsLogAndSettings()
        {
            // cAboutSoftwarePage makes a FolderBrowserDialog when built, which needs a display under Mono:
            // the folder its gathering step reads is taken as it stands.
            string ltGathered = (string)typeof(cAboutSoftwarePage).GetField("MYLIFE_IN_APP_DATA", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            // The folder 018 gives to Logger.Initialize and to the user settings store.
            string ltProgram = new cDesktopApplicationService(new cTempFileDeletionService()).GetCurrentUserApplicationDataPath();

            Assert.Equal(ltProgram, ltGathered.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}

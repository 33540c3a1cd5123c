/*
 * Two first-run checks over the shared container and store. Default preferences saved through the
 * user data source must read back and format dates as dd.mm.yy. A search for a last name with no
 * patient selected must find the patient.
 */
using System.IO;
using System.Threading.Tasks;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// A new user's first run, over the container and store of cCommonUITests.
    /// </summary>
    public partial class cCommonUITests
    {
        [Fact]
        public void DefaultPreferencesSavedOnFirstRunAreReadBackAndFormatDates()
        {
            // What cDesktopExecutionContextService.WriteDefaultUserSettingsIfNeeded saves when the wizard's
            // Finish hands the defaults back unchanged.
            var loFactory = moContainer.Resolve<cUserPreferencesFactory>();
            // The defaults get a user id and are converted to a transport object whose patient
            // path points at the test folder before saving.
            cUserPreferences loDefaults = cManufacturerDefaults.GetDefaultPreferences();
            loDefaults.UserId = "DESKTOPUSERID";
            var loDto = loFactory.ToDataTransport(loDefaults);
            loDto.PatientPreferencesPath = mtDir;
            var loStore = moContainer.Resolve<iDataSources>().GetUserDataSource();
            loStore.SaveUserPreferences(loDto);
            // The cached user settings are dropped, so the read below has to come back from the
            // store rather than from the cache.
            cCacheUserSettings.DisposeInstance();

            cUserPreferences loRead = loFactory.FromDataTransport(loStore.GetUserPreferences());

            // 17 May 1980 in the default short date format gives "17.05.80".
            Assert.Equal("17.05.80", new cDefaultFormattingService(new cTestExecutionContext(loRead)).GetShortDate(new LocalDate(1980, 5, 17)));
        }

        [Fact]
        public async Task SearchForALastNameWithNoPatientSelectedFindsThePatient()
        {
            // Called with no times, this adds the patient with no readings.
            cPatient loPatient = AddPatientWithEvents();
            // The page is built by hand; the two arguments passed as null are not needed by the
            // search.
            var loPage = new cSearchResultsPage(moContainer.Resolve<cLanguageService>(), moContainer.Resolve<iFormatting>(), moContainer.Resolve<iEventService>(),
                moContainer.Resolve<cDateTimeService>(), null, null, moContainer.Resolve<IExecutionContext>(), moContainer.Resolve<iDeviceService>(),
                moContainer.Resolve<iUIPatientService>(), moContainer.Resolve<iUIFilterSelectorService>());

            await loPage.StartSearchForSearchTerm("Muster");

            // Searching "Muster" with no patient selected must give exactly one result, the added
            // patient.
            Assert.Equal(loPatient.Id, Assert.Single(loPage.SearchResults).Model.PatientPresenter.Patient.Id);
        }
    }
}

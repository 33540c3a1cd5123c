using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Desktop.DataSource;
using Valrolin.mylife.Data.Models;
using Xunit;

namespace Valrolin.mylife.Data.Desktop.Tests
{
    /// <summary>
    /// What the cloud stand-in serves from its data folder: distributors, countries, language packs
    /// and the account's CGM readings.
    /// </summary>
    public partial class cCloudSyncTests
    {
        private string DataFolder => Path.Combine(msRoot, "cloud");

        /// <summary>
        /// The path of a file in the stand-in's data folder, its folder made.
        /// </summary>
        private string DataPath(params string[] paPath)
        {
            string ltPath = Path.Combine(DataFolder, Path.Combine(paPath));
            Directory.CreateDirectory(Path.GetDirectoryName(ltPath));
            return ltPath;
        }

        /// <summary>
        /// Both distributors of the data folder are stored, less the entry it marks deleted; the
        /// program asks for them with its fixed token.
        /// </summary>
        [Fact]
        public async Task DistributorsOfTheDataFolderAreStored()
        {
            var loA = NewClient("a");
            File.WriteAllText(DataPath("distributors.json"), "[{\"Id\":7,\"Name1\":\"Valrolin CH\",\"LastEditTimeStamp\":\"2021-03-01T00:00:00Z\"},{\"Id\":9,\"Name1\":\"Valrolin AT\",\"LastEditTimeStamp\":\"2021-03-02T00:00:00Z\"},{\"Id\":8,\"Name1\":\"Gone\",\"LastEditTimeStamp\":\"2021-03-02T00:00:00Z\",\"Deleted\":true}]");

            Assert.True(await loA.Online.SyncDistributors("XYZ"));
            Assert.Equal(new[] { (7, "Valrolin CH"), (9, "Valrolin AT") }, loA.Online.GetValrolinDistributors().Select(d => (d.Id, d.Name1)).OrderBy(d => d.Id));
        }

        /// <summary>
        /// With the shipped data, each country the setup wizard offers (and stores by that name) is
        /// found through the program's country service client, as the support upload asks for it, and
        /// the shipped account's country gives its server.
        /// </summary>
        [Fact]
        public void CountriesTheSetupWizardStoresAreFoundInTheShippedData()
        {
            foreach (string ltFile in new[] { "countries.json", Path.Combine("accounts", LOGIN + ".json") })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudData", ltFile), DataPath(ltFile));
            var loCountries = new cDistributorDataSource(Directory.CreateDirectory(Path.Combine(msRoot, "app")).FullName).GetDistributorCountries();
            var loLocation = new cWebserviceProxy(moServer.RootUrl).GetUserLocationService(moServer.RootUrl);

            Assert.NotEmpty(loCountries);
            Assert.All(loCountries, c => Assert.Equal(2, JsonConvert.DeserializeObject<cCsCountry>(loLocation.GetCountry(c)).IsoAlpha2.Length));
            Assert.Equal(moServer.RootUrl, loLocation.GetUserServer(LOGIN));
        }

        /// <summary>
        /// The culture's pack is listed for the program's version and fetched from its address, as the
        /// program downloads it.
        /// </summary>
        [Fact]
        public void LanguagePackIsListedAndFetched()
        {
            var loA = NewClient("a");
            var laPack = new byte[] { 80, 75, 5, 6, 1, 2 };
            File.WriteAllBytes(DataPath("languages", "de-DE.zip"), laPack);

            var loPack = Assert.Single(loA.Online.CheckForLanguageUpdates(ePlatform.Desktop, Client.Services.cOnlineService.GetAppVersionLong(), DateTime.MinValue));

            Assert.Equal("de-DE", loPack.Language);
            Assert.Equal(laPack, new WebClient().DownloadData(loPack.ResourceUrl));
        }

        /// <summary>
        /// CGM readings through the factory's REST source at the REST cloud's address (cOnlineDataSource
        /// asks the country service for it with task-based WCF calls, which Mono's WCF client cannot
        /// make): signed in as the API user, the account's readings within the asked range come back
        /// encrypted and land decrypted in the CGM cache.
        /// </summary>
        [Fact]
        public async Task CgmReadingsOfTheAccountInTheAskedRangeComeIntoTheCache()
        {
            var loA = NewClient("a");
            moServer.AddAccount("00000000-0000-0000-0000-000000000001", "PLACEHOLDER_API_KEY");
            File.WriteAllText(DataPath("accounts", LOGIN + ".json"), "{\"CgmReadings\":[{\"Egv\":110,\"EgvSystemTime\":\"2021-03-02T08:00:00Z\"},{\"Egv\":140,\"EgvSystemTime\":\"2021-03-03T09:30:00Z\"},{\"Egv\":200,\"EgvSystemTime\":\"2021-03-03T18:00:00Z\"}]}");
            string ltToken = JObject.Parse(moServer.Login(1, "1.0.0.0", LOGIN, PASSWORD))["AuthToken"].ToString();
            var loOnlineId = Guid.NewGuid();
            var loRest = loA.Factory.GetRestCloudDataSource(null, null, null);
            loRest.SetUrl(moServer.RestUrl);

            await loRest.GetCGMReadings(loOnlineId, ltToken, new DateTime(2021, 3, 1), new DateTime(2021, 3, 3, 12, 0, 0));

            Assert.Equal(new uint[] { 110, 140 }, loA.Cgm.GetCgmEntries(new DateTime(2021, 3, 1), new DateTime(2021, 3, 3), loOnlineId).Select(r => r.Egv).OrderBy(e => e));
        }
    }
}

/*
 * Finds which UI languages and manuals are installed under the brand-specific local application
 * data folder, and switches the app's current locale. Static members work out brand-dependent
 * folder names and language-pack file patterns from the toggle-switch service when the type is
 * first used. The constructor registers a file-based resource manager for the Languages folder,
 * fills the process-wide manual culture list, and keeps only cultures the OS knows.
 * SupportedLanguages is assigned from outside, while CollectSupportedLanguageList scans
 * translation files. ChangeLocaleTo updates the resource manager service and then notifies
 * LanguageChangedEvent subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Core.AppLanguage
{
    public class cLanguageService
    {

        public const string ISRAEL = "Deutschland";
        public const string LANG_PACK_FILE_REGEX_POST_PATTERN = "-LangPack_[a-zA-Z]{2}\\-[a-zA-Z]{2}_\\d{8}\\.zip$";
        public const string LANG_RESOURCE_CULTURE_MATCH_PATTERN = "MylifeTranslation\\.([a-zA-Z]{2}\\-[a-zA-Z]{2})";

        public const string ENGLISH_IL = "en-IL";
        public const string HEBREW_IL = "he-IL";
        public const string ARABIC_IL = "ar-IL";
        public const string ENGLISH_GB = "en-GB";
        public const string ENGLISH_CA = "en-CA";

        public const string MANUALS_FOLDER = "Docs";
        /// <summary>
        /// Static initializers run in textual order, so the brand check reads the toggle-switch
        /// service the first time this type is touched; for a non-mylife brand this gives
        /// LocalApplicationData combined with "Valrolin Software".
        /// </summary>
        public static string LOCAL_APPLICATION_DATA_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetLocalApplicationDataFolderName());
        public static string LANGUAGES_FOLDER = "Languages";
        /// <summary>
        /// A composite format string with version, culture and date placeholders; unlike the regex
        /// built by GetLangPackFileRegexPattern, its dots are not escaped.
        /// </summary>
        public static string LANG_PACK_ZIP_FILE_PATTERN = GetLangPackFileRegexPatternString();
        public static string LANG_PACK_FILE_REGEX_PRE_PATTERN = GetLangPackPrePattern();

        /// <summary>
        /// The culture list is fetched once, but the Select is deferred, so each lookup projects
        /// the names again.
        /// </summary>
        public IEnumerable<string> SupportedOSCultureNames { get; } = CultureInfo.GetCultures(CultureTypes.AllCultures).Select(x => x.Name);
        private List<cLocale> moSupportedLanguages = new List<cLocale>();
        private List<cLocale> moManualLanguages = new List<cLocale>();

        public static List<string> MANUAL_LANGUAGES = new List<string>();

        private static cLanguageService moInstance;

        /// <summary>
        /// Shared instance for hosts without the container (the Mac uploader).
        /// </summary>
        public static cLanguageService Instance => moInstance ?? (moInstance = new cLanguageService());

        /// <summary>
        /// Non-mylife brands default to en-CA, and all others to en-GB.
        /// </summary>
        public string DefaultCulture => cToggleSwitchService.Instance.IsNonMylifeBrand ? ENGLISH_CA : ENGLISH_GB;

        public cLanguageService()
        {
            // Resources are read from "MylifeTranslation" files under the local Languages
            // folder.
            cResourceManagerService.RegisterManager("AppLanguage", ResourceManager.CreateFileBasedResourceManager("MylifeTranslation", Path.Combine(LOCAL_APPLICATION_DATA_PATH, LANGUAGES_FOLDER), null), true);

            // MANUAL_LANGUAGES is static, so the Docs scan runs once per process unless it found
            // nothing, in which case each new instance scans again; a missing Docs folder makes
            // Directory.GetFiles throw here.
            if (!@MANUAL_LANGUAGES.Any()) GetAvailableManualLanguages();
            foreach (var ltCulture in MANUAL_LANGUAGES)
            {
                // Drops tags that fit the file-name pattern but name no culture the OS knows.
                if(IsCultureSupportedByOS(ltCulture))
                    moManualLanguages.Add(new cLocale(ltCulture));
            }
        }

        /// <summary>
        /// Dots in the version are escaped so they match literally, e.g. "2.1" gives
        /// "altevo-2\.1-LangPack_en-GB_20240101.zip"-style matches.
        /// </summary>
        public static string GetLangPackFileRegexPattern(string ptVersion)
        {
            // The regex has no start anchor, so it also matches a full path ending in the file
            // name; a null version throws.
            return LANG_PACK_FILE_REGEX_PRE_PATTERN + ptVersion.Replace(".", "\\.") + LANG_PACK_FILE_REGEX_POST_PATTERN; 
        }

        private static string GetLocalApplicationDataFolderName()
        {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
                return "Valrolin Software";

            return "mylife Software";
        }

        private static string GetLangPackFileRegexPatternString()
        {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
                return "valrolin-{0}-LangPack_{1}_{2}.zip";

            return "altevo-{0}-LangPack_{1}_{2}.zip";
        }

        private static string GetLangPackPrePattern()
        {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
                return "valrolin-";

            return "altevo-";
        }

        public bool IsCultureSupportedByOS(string ptCulture)
        {
            // Case-insensitive, so "EN-gb" matches "en-GB".
            return SupportedOSCultureNames.Any(ltCulture => ltCulture.Equals(ptCulture, StringComparison.InvariantCultureIgnoreCase));
        }

        public List<cLocale> SupportedLanguages
        {
            get { return moSupportedLanguages; }
            set { moSupportedLanguages = value; }
        }

        public int GetIndexOf(string ptCulture)
        {
            // Uses an exact, case-sensitive name match and returns -1 when the culture is absent,
            // for example before SupportedLanguages is filled.
            return moSupportedLanguages.FindIndex(loLocale => loLocale.Name == ptCulture);
        }

        /// <summary>
        /// The languages whose text lies in the local Languages folder.
        /// </summary>
        public static List<cLocale> CollectSupportedLanguageList()
        {
            var languages = new List<cLocale>();
            var files = Directory.GetFiles(Path.Combine(LOCAL_APPLICATION_DATA_PATH, LANGUAGES_FOLDER));

            // Needs a culture segment, so the neutral "MylifeTranslation.resources" is skipped,
            // while "MylifeTranslation.de-DE.resources" yields de-DE.
            var regex = new Regex(LANG_RESOURCE_CULTURE_MATCH_PATTERN + @"\.resources");
            foreach (var file in files)
            {
                var match = regex.Match(file);
                if (match.Success && match.Groups.Count > 1)
                {
                    var countryLanguage = match.Groups[1].Value;
                    languages.Add(new cLocale(countryLanguage));
                }
            }

            return languages;
        }

        private static void GetAvailableManualLanguages()
        {
            var sourceFiles = Directory.GetFiles(Path.Combine(LOCAL_APPLICATION_DATA_PATH, MANUALS_FOLDER), "*manual*");
            // Requires a lowercase language and then an uppercase region, so
            // "user_manual_de-DE.pdf" gives "de-DE" but "de-de" is ignored; only the first match
            // in the full path is taken.
            var pattern = @"(([a-z]{2})\-([A-Z]{2}))";

            // Cleared first so a repeat scan does not double the list, though several manuals for
            // one culture each still add an entry.
            MANUAL_LANGUAGES.Clear();

            foreach (var file in sourceFiles)
            {
                var regX = Regex.Match(file, pattern);

                if (regX.Success)
                    MANUAL_LANGUAGES.Add(regX.Value);
            }
        }

        public List<cLocale> ManualLanguages
        {
            get { return moManualLanguages; }
            set { moManualLanguages = value; }
        }

        public virtual cLocale CurrentLanguage => cResourceManagerService.CurrentLocale;
        
        public event EventHandler LanguageChangedEvent;
        public void ChangeLocaleTo(cLocale poLocale)
        {
            // The locale is switched before the event is raised, so handlers read the new
            // CurrentLanguage.
            cResourceManagerService.ChangeLocale(poLocale.Name);
            // An empty property name signals that every bound property may have changed.
            LanguageChangedEvent?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}

/*
 * Checks translation lookups against the shipped language folder: English texts by key and by
 * generated property, and an empty string for an unknown key. It also checks a locale change with
 * its event and its fallback to English, and the pattern that picks out language pack files of one
 * program version. The language service path is set in the static constructor, so it is in place
 * before any test reads a text.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Xunit;

namespace Valrolin.mylife.Core.AppLanguage.Tests
{
    public class cTranslationTests
    {
        static cTranslationTests()
        {
            // The build lays the shipped folder beside the program, as first run copies it to
            // local application data; the tests read it there instead of the user's folder.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
        }

        [Fact]
        public void GetString_ReturnsShippedEnglishText()
        {
            Assert.Equal("Number of BG readings", MylifeTranslationDesigner.GetString("NumberOfBGReadings"));
            Assert.Equal("Above hyperglycaemia", MylifeTranslation.Above_Hyperglycaemia);
            // An unknown key gives an empty string, not null or an exception.
            Assert.Equal("", MylifeTranslationDesigner.GetString("NoSuchKey"));
        }

        [Fact]
        public void ChangeLocale_RaisesLocaleChanged_AndMissingCultureFallsBackToEnglish()
        {
            cLocale loRaised = null;
            LocaleChangedEventHander loHandler = (poSender, poArgs) => loRaised = poArgs.NewLocale;
            cResourceManagerService.LocaleChanged += loHandler;
            try
            {
                cResourceManagerService.ChangeLocale("de-DE");
            }
            finally
            {
                // The handler is detached in finally, so it does not stay on the static event if
                // ChangeLocale throws.
                cResourceManagerService.LocaleChanged -= loHandler;
            }

            Assert.Equal(new cLocale("de-DE"), loRaised);
            Assert.Equal(loRaised, cResourceManagerService.CurrentLocale);
            // No German pack is shipped, so the English texts answer.
            Assert.Equal("Cancel", MylifeTranslationDesigner.GetString("Cancel"));
            Assert.Equal("Cancel", MylifeTranslation.Cancel);
        }

        [Theory]
        [InlineData("altevo-2.1-LangPack_de-DE_20240101.zip", true)]
        [InlineData("altevo-2.2-LangPack_de-DE_20240101.zip", false)]
        [InlineData("altevo-201-LangPack_de-DE_20240101.zip", false)]
        public void GetLangPackFileRegexPattern_MatchesOnlyPacksOfTheVersion(string ptFileName, bool pbExpected)
        {
            // The pattern is matched against a whole temporary path, so it must find the name at
            // the path's end. The 201 case shows that the version's dot is matched literally, not
            // as any character.
            Assert.Equal(pbExpected, System.Text.RegularExpressions.Regex.IsMatch(Path.Combine(Path.GetTempPath(), ptFileName), cLanguageService.GetLangPackFileRegexPattern("2.1")));
        }
    }
}

using System;
using System.IO;
using Foundation;
using AppKit;
using Valrolin.mylife.Core.AppLanguage;

namespace MacUploader
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            Util.WriteToFile("*****Application Start *****");
            InitializeUserSettings();
            // Any stored value, even "0", counts as present, so only the first launch stores "0"
            // and every later launch stores "1".
            if (NSUserDefaults.StandardUserDefaults.StringForKey("UnioInstalNewDriver") != null)
            {
                NSString key = new NSString("UnioInstalNewDriver");
                NSString obj = new NSString("1");
                NSUserDefaults.StandardUserDefaults.SetValueForKey(obj, key);
               
            }
            else
            {
                NSString key = new NSString("UnioInstalNewDriver");
                NSString obj = new NSString("0");
                NSUserDefaults.StandardUserDefaults.SetValueForKey(obj, key);
            }
            NSApplication.Main(args);
        }

        /// <summary>
        /// Lays the program's "mylife Software" folder (its texts) in the user's local application
        /// data on a first run, as the desktop program does, and the manuals folder the language
        /// service reads; the languages offered are the cultures of the texts found there.
        /// </summary>
        private static void InitializeUserSettings()
        {
            string ltUserPath = cLanguageService.LOCAL_APPLICATION_DATA_PATH;
            string ltResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(ltUserPath));
            // Only a new user's folder is filled; an existing one keeps what is in it.
            if (!Directory.Exists(ltUserPath))
            {
                foreach (var ltFile in Directory.GetFiles(ltResourcesPath, "*", SearchOption.AllDirectories))
                {
                    var ltTarget = ltUserPath + ltFile.Substring(ltResourcesPath.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(ltTarget));
                    File.Copy(ltFile, ltTarget);
                }
            }
            Directory.CreateDirectory(Path.Combine(ltUserPath, cLanguageService.MANUALS_FOLDER));

            cLanguageService.Instance.SupportedLanguages = cLanguageService.CollectSupportedLanguageList();
        }
    }
}

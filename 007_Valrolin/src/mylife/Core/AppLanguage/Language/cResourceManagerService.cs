using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Valrolin.mylife.Core.AppLanguage.Language
{
    /// <summary>
    /// Keeps the registered resource managers and the current locale, and tells listeners when
    /// the locale changes.
    /// </summary>
    public static class cResourceManagerService
    {
        #region members

        private static readonly Dictionary<string, ResourceManager> moResourceManagers = new Dictionary<string, ResourceManager>();

        public static cLocale CurrentLocale { get; private set; } = new cLocale(CultureInfo.CurrentUICulture.Name);

        public static event LocaleChangedEventHander LocaleChanged;

        #endregion

        #region methods

        /// <summary>
        /// A name already registered keeps its manager unless pbReplace is set.
        /// </summary>
        public static void RegisterManager(string ptName, ResourceManager poResourceManager, bool pbReplace)
        {
            if (pbReplace || !moResourceManagers.ContainsKey(ptName))
                moResourceManagers[ptName] = poResourceManager;
        }

        /// <summary>
        /// Sets the thread cultures and the translation cultures. Texts missing for the culture
        /// come from the neutral (English) resources.
        /// </summary>
        public static void ChangeLocale(string ptCultureName)
        {
            var loLocale = new cLocale(ptCultureName);
            var loCultureInfo = new CultureInfo(loLocale.Name);

            Thread.CurrentThread.CurrentCulture = loCultureInfo;
            Thread.CurrentThread.CurrentUICulture = loCultureInfo;
            MylifeTranslation.Culture = loCultureInfo;
            MylifeTranslationDesigner.Culture = loCultureInfo;

            CurrentLocale = loLocale;
            LocaleChanged?.Invoke(null, new LocaleChangedEventArgs(loLocale));
        }

        #endregion
    }
}

namespace Valrolin.mylife.Core.AppLanguage {
    using System;
    using System.Globalization;
    using System.Web;
    using System.Resources;


    /// <summary>
    ///  Facade for localizing user interface Strings.
    /// </summary>
    public class MylifeTranslationDesigner {

        /// <summary>
        /// Flag to choose to use .Net 'MylifeTranslation.Designer' resource file or use external .po update resources.
        /// Important: not remove this flag.
        /// </summary>
        private static bool moUseDllResources = false;

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// When true, makes the GetString method use the static Culture setting.
        /// Must be false when the culture should be taken from GetCultureInfoFn.
        /// </summary>
        public static bool moUseStaticCultureInfo = true;

        internal MylifeTranslationDesigner() {
        }

        /// <summary>
        /// Choose whether to use the standard hardcoded resource file (you can then use the standard VS generated code) or .po resources
        /// </summary>
        public static bool UseDllResources
        {
            get => moUseDllResources;     
            set
            {              
                moUseDllResources = value;

                // replace the resource manager of MylifeTranslation
                ResourceManager resourceManNew = moUseDllResources ? 
                    new global::System.Resources.ResourceManager("Valrolin.mylife.Core.AppLanguage.MylifeTranslation", typeof(MylifeTranslation).Assembly)
                    : global::System.Resources.ResourceManager.CreateFileBasedResourceManager("MylifeTranslation", System.IO.Path.Combine(cLanguageService.LOCAL_APPLICATION_DATA_PATH, "Languages"), null);

                typeof(MylifeTranslation).GetField("resourceMan", System.Reflection.BindingFlags.Static |
                                                                System.Reflection.BindingFlags.NonPublic).SetValue(null, resourceManNew);

            }
        }

       

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    ResourceManager rs_manager = null;
                    if (!moUseDllResources)
                    {
                        rs_manager = global::System.Resources.ResourceManager.CreateFileBasedResourceManager("MylifeTranslation", System.IO.Path.Combine(cLanguageService.LOCAL_APPLICATION_DATA_PATH, "Languages"), null);                       
                    }
                    else
                    {
                        rs_manager = new global::System.Resources.ResourceManager("Valrolin.mylife.Core.AppLanguage.MylifeTranslation", typeof(MylifeTranslation).Assembly);
                    }
                    resourceMan = rs_manager;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Culture used by GetString when the static culture setting is active.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        
        /// <summary>
        /// Function to return the JavaScript encoded value for the specifed key.
        /// If no translation exists for this key, an empty string is encoded.
        /// </summary>        
        public static string GetJSEncodedString(string ptKey, global::System.Globalization.CultureInfo poCulture = null) {
            return HttpUtility.JavaScriptStringEncode(MylifeTranslationDesigner.GetString(ptKey, poCulture));
        }

        public static string GetJSEncodedString(string ptKey) {
            return HttpUtility.JavaScriptStringEncode(MylifeTranslationDesigner.GetString(ptKey, global::System.Globalization.CultureInfo.CurrentCulture));
        }

        

        /// <summary>
        /// Function to return the with the specified key associated translation for the current culture info.
        /// If no translation exists for this key, an empty string is returned.
        /// </summary>
        public static string GetString(string ptKey) {

            // get the current culture info for use
            CultureInfo loCultureInfo = null;
            if (!moUseStaticCultureInfo)
            {
                // use standard dynamic culture info instance
                if (GetCultureInfoFn != null)
                {
                    loCultureInfo = GetCultureInfoFn();
                }

                if (loCultureInfo == null)
                {
                    if (Valrolin.mylife.Core.ToggleSwitch.cToggleSwitchService.Instance.IsNonMylifeBrand)
                    {
                        loCultureInfo = new CultureInfo("en-CA");
                    }
                    else
                    {
                        loCultureInfo = new CultureInfo("en-GB");
                    }
                }
            }
            else
            {
                // use static culture info instance
                loCultureInfo = Culture;
            }
            return MylifeTranslationDesigner.GetString(ptKey, loCultureInfo);
        }
        public static string GetString(string ptKey, CultureInfo poCulture) {

            CultureInfo loCultureInfo = poCulture;
            if (loCultureInfo == null && GetCultureInfoFn != null)
            {
                loCultureInfo = GetCultureInfoFn();
            }

            if (loCultureInfo == null)
            {
                if (Valrolin.mylife.Core.ToggleSwitch.cToggleSwitchService.Instance.IsNonMylifeBrand)
                {
                    loCultureInfo = new CultureInfo("en-CA");
                }
                else
                {
                    loCultureInfo = new CultureInfo("en-GB");
                }
            }

            // get a translation only if resource manager is containing this resource, return empty string otherwise
            if (ResourceManager.GetString(ptKey, loCultureInfo) == null)            
                return "";            
            else            
                return MylifeTranslationDesigner.ResourceManager.GetString(ptKey, loCultureInfo);       
        }

       
        #region members

        /// <summary>
        /// Chooses how GetString determines the culture.
        /// UseStaticCultureInfo == false - the culture is taken from GetCultureInfoFn, with a brand dependent fallback;
        /// UseStaticCultureInfo == true - the static Culture property is used.
        /// Default value is true.
        /// </summary>        
        public static bool UseStaticCultureInfo
        {
            get => moUseStaticCultureInfo;
            set => moUseStaticCultureInfo = value;
        }
        public static Func<CultureInfo> GetCultureInfoFn = null;
        
        #endregion
    }
}

/*
 * Reads text resources embedded in assemblies. GetScript, GetHtml and GetStyle each read from the
 * executing assembly. They build the manifest name from the root namespace, a folder name and the
 * given name, with slashes turned into dots, and return the whole stream as a string.
 * GetAssemblyEmbededResource instead looks up a loaded assembly by its simple name. It reads the
 * resource under the exact name given and reports a missing assembly or resource as an
 * ArgumentException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;


namespace Dorbetia.UI.SvgCharts.Controller
{
    public static class cResourceController
    {
        public const String ROOT_NAMESPACE = "Dorbetia.UI.SvgCharts";
        public const String HTML_PATH = "Html";
        public const String SCRIPT_PATH = "Scripts";
        public const String STYLE_PATH = "Styles";

        public static String GetScript(String ptScriptName)
        {
            try
            {
                Assembly loCurrentAssembly = Assembly.GetExecutingAssembly();

                // Slashes become dots because manifest names use dots for folders; e.g. "sdx/x.js"
                // becomes "Dorbetia.UI.SvgCharts.Scripts.sdx.x.js".
                ptScriptName = ptScriptName.Replace("\\", ".").Replace("/", ".");
                var loResourceNameSpace = String.Join(".", ROOT_NAMESPACE, SCRIPT_PATH) + "." + ptScriptName;
                // If no resource has this name, GetManifestResourceStream returns null and the
                // StreamReader constructor throws ArgumentNullException.
                return new StreamReader(loCurrentAssembly.GetManifestResourceStream(loResourceNameSpace)).ReadToEnd();
            }
            catch (Exception)
            {
                // The bare rethrow keeps the original stack trace, so callers see the same
                // exception as without the try block.
                throw;
            }
        }

        public static String GetHtml(String ptHtmlName)
        {
            Assembly loCurrentAssembly = Assembly.GetExecutingAssembly();

            // Same name mapping as GetScript; for example, "chart_web_page.html" becomes
            // "Dorbetia.UI.SvgCharts.Html.chart_web_page.html".
            ptHtmlName = ptHtmlName.Replace("\\", ".").Replace("/", ".");
            var loResourceNameSpace = String.Join(".", ROOT_NAMESPACE, HTML_PATH) + "." + ptHtmlName;
            return new StreamReader(loCurrentAssembly.GetManifestResourceStream(loResourceNameSpace)).ReadToEnd();
        }
        public static String GetStyle(String ptStyleName)
        {
            Assembly loCurrentAssembly = Assembly.GetExecutingAssembly();
            ptStyleName = ptStyleName.Replace("\\", ".").Replace("/", ".");
            var loResourceNameSpace = String.Join(".", ROOT_NAMESPACE, STYLE_PATH) + "." + ptStyleName;
            return new StreamReader(loCurrentAssembly.GetManifestResourceStream(loResourceNameSpace)).ReadToEnd();
        }
        /// <summary>
        /// Has an empty body and does nothing when called.
        /// </summary>
        public static void Compress()
        {

        }
        /// <summary>
        /// Loads an embedded resource from a specified assembly 
        /// </summary>
        public static String GetAssemblyEmbededResource(String ptAssemblyName, String ptPath)
        {
            Assembly loCurrentAssembly = GetAssemblyByName(ptAssemblyName);
            if (loCurrentAssembly == null)
            {
                throw new ArgumentException(String.Format("Assembly '{0}' not found.", ptAssemblyName));
            }
            // No prefix is added here, so ptPath must be the full manifest resource name.
            Stream loAssemblyResourceStream = loCurrentAssembly.GetManifestResourceStream(ptPath);
            if (loAssemblyResourceStream == null)
            {
                throw new ArgumentException(String.Format("Assembly '{0}' Resource not found.", ptPath));
            }

            return new StreamReader(loAssemblyResourceStream).ReadToEnd();
        }
        private static Assembly GetAssemblyByName(String name)
        {
            // SingleOrDefault returns null when no loaded assembly matches, which the caller turns
            // into an ArgumentException. It throws InvalidOperationException if two loaded
            // assemblies share the name.
            return AppDomain.CurrentDomain.GetAssemblies().
                         SingleOrDefault(assembly => assembly.GetName().Name == name);
        }
    }
}

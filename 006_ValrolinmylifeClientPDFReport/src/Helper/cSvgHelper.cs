using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
    /// <summary>
    /// Prepares the chart SVG exported by the browser for the XML parser and the SVG library.
    /// </summary>
    internal static class cSvgHelper
    {
        #region Constants

        private const string XLINK_NAMESPACE = "http://www.w3.org/1999/xlink";

        private static readonly string[] marrXmlEntities = { "amp", "lt", "gt", "quot", "apos" };

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the HTML named entities (e.g. &amp;nbsp; or &amp;auml;), which XML does not
        /// know, by numeric character references. Null stays null.
        /// </summary>
        public static string EscapeHtmlCharactersForXml(string ptSvg)
        {
            if (ptSvg == null)
            {
                return null;
            }
            return Regex.Replace(ptSvg, "&([a-zA-Z][a-zA-Z0-9]*);", poMatch =>
            {
                string lsDecoded = WebUtility.HtmlDecode(poMatch.Value);
                if (marrXmlEntities.Contains(poMatch.Groups[1].Value) || lsDecoded == poMatch.Value)
                {
                    return poMatch.Value;
                }
                return string.Concat(lsDecoded.Select(pcChar => "&#" + (int)pcChar + ";"));
            });
        }

        /// <summary>
        /// Parses the SVG with the xlink prefix declared, since the exported SVG uses xlink:href
        /// without declaring it.
        /// </summary>
        public static XmlDocument LoadDocumentWithXlinkNamespace(string ptSvg)
        {
            NameTable loNameTable = new NameTable();
            XmlNamespaceManager loNamespaceManager = new XmlNamespaceManager(loNameTable);
            loNamespaceManager.AddNamespace("xlink", XLINK_NAMESPACE);
            XmlParserContext loContext = new XmlParserContext(loNameTable, loNamespaceManager, null, XmlSpace.None);

            XmlDocument loDocument = new XmlDocument(loNameTable);
            using (XmlReader loReader = XmlReader.Create(new StringReader(ptSvg), null, loContext))
            {
                loDocument.Load(loReader);
            }
            return loDocument;
        }

        /// <summary>
        /// Shows only the window x, y, width, height of the SVG: the root gets that viewBox and
        /// the window's size.
        /// </summary>
        public static string SetViewPortWindow(int piX, int piY, int piWidth, int piHeight, string ptSvg)
        {
            XmlDocument loDocument = LoadDocumentWithXlinkNamespace(ptSvg);
            XmlElement loSvg = loDocument.DocumentElement;
            loSvg.SetAttribute("viewBox", $"{piX} {piY} {piWidth} {piHeight}");
            loSvg.SetAttribute("width", piWidth.ToString());
            loSvg.SetAttribute("height", piHeight.ToString());
            return loDocument.OuterXml;
        }

        /// <summary>
        /// Removes the image elements, whose pictures the SVG library cannot load.
        /// </summary>
        public static void FixNoImageXmlElements(List<XmlNode> plstImageNodes)
        {
            foreach (XmlNode loImage in plstImageNodes)
            {
                loImage.ParentNode?.RemoveChild(loImage);
            }
        }

        #endregion
    }
}

using System.Globalization;
using System.Xml;


namespace Valrolin.mylife.Client.PDFReport.Helper.InsulinReport
{
    /// <summary>
    /// Extension methods needed for creating the insulin chart.
    /// </summary>
    internal static class XmlDocumentExtensions
    {
        /// <summary>
        /// Intregrades a node to it's xml ownder.
        /// </summary>
        /// <param name="ownerContext">the owner context of the node to be integrated.</param>
        /// <param name="poNodeToImport">the node to import and integrade.</param>
        public static void IntegrateNode(this XmlElement ownerContext, XmlNode poNodeToImport)
        {
            // ImportNode with a deep copy lets a node from another XmlDocument be appended,
            // because AppendChild throws when the node belongs to a different document.
            var importedNode = ownerContext.OwnerDocument.ImportNode(poNodeToImport, true);
            ownerContext.AppendChild(importedNode);
        }

        /// <summary>
        /// Builds an xml element for a chart svg type.
        /// </summary>
        /// <param name="document">the owner document if it.</param>
        /// <param name="pfWidth">the with of the shape.</param>
        /// <param name="pfHeight">the height of the shape.</param>
        /// <returns>the generated svg element.</returns>
        public static XmlElement BuildXmlElementForSvg(this XmlDocument document, float pfWidth, float pfHeight)
        {
            // The viewBox starts at the origin and matches the width and height one to one, so
            // user units equal the element size. The numbers use the invariant culture, so the
            // decimal separator in the attribute is always a point.
            var viewBox = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", 0, 0, pfWidth, pfHeight);
            var svgNode = document.CreateElement("svg");
            svgNode.SetAttribute("id", "chartSvg");
            svgNode.SetAttribute("width", pfWidth.ToString(CultureInfo.InvariantCulture));
            svgNode.SetAttribute("height", pfHeight.ToString(CultureInfo.InvariantCulture));
            svgNode.SetAttribute("preserveAspectRation", "xMinYMin meet");
            svgNode.SetAttribute("viewBox", viewBox);

            return svgNode;
        }

        /// <summary>
        /// Generates a transform attribute for a  SVG element to be created by the client.
        /// </summary>
        /// <param name="poNodeToExtend">the node to be extended.</param>
        /// <param name="piDailyChartTranslateYSize">the y translation value.</param>
        /// <returns></returns>
        public static XmlAttribute GenerateTransformAttribute(this XmlNode poNodeToExtend, int piDailyChartTranslateYSize)
        {
            var transformAttr = poNodeToExtend.OwnerDocument.CreateAttribute("transform");
            // The value is negated, so a positive size moves the content up, for example 120 gives
            // "translate(0,-120)".
            transformAttr.Value = string.Format("translate(0,{0})", piDailyChartTranslateYSize * -1);
            return transformAttr;
        }
    }
}

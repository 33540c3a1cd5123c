using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert generic List to XML and vice versa.
    /// </summary>
    public class cListConverter<T> : ITypeConverter
    {
        /// <summary>
        /// ToList
        /// </summary>
        /// <param name="pValue">XML-String</param>
        /// <returns>list</returns>
        public List<T> ToList(string pValue)
        {
            // Null or empty input yields an empty list rather than null, so callers can iterate
            // without checking.
            if (string.IsNullOrEmpty(pValue))
            {
                return new List<T>();
            }

            XmlSerializer oSerializer = new XmlSerializer(typeof(List<T>));

            using (StringReader oStringReader = new StringReader(pValue))
            {
                // Malformed XML is not caught here; the serializer's exception reaches the caller.
                return (List<T>)oSerializer.Deserialize(oStringReader);
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="list"></param>
        /// <returns>list as XML</returns>
        public string ToString(List<T> list)
        {
            // A new serializer is built on every call; the XML it writes is what ToList expects on
            // reading back.
            XmlSerializer oSerializer = new XmlSerializer(typeof(List<T>));

            using (StringWriter oStringWriter = new StringWriter())
            {
                oSerializer.Serialize(oStringWriter, list);
                return oStringWriter.ToString();
            }
        }
    }
}

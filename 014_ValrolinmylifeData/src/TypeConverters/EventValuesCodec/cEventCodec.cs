using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters.EventValuesCodec
{
    /// <summary>
    /// Encodes and decodes event value parameters.
    /// </summary>
    internal class cEventCodec
    {
        #region methods

        /// <summary>
        /// Gets the given values as JSON.
        /// </summary>
        /// <param name="phValues">The values as a dictionary.</param>
        /// <returns>The values as JSON.</returns>
        public static string GetAsJson(Dictionary<string, object> phValues)
        {
            // The writer fills this builder, so its text is complete only after the using block
            // has closed the writer.
            StringBuilder oStringBuilder = new StringBuilder();

            using (JsonWriter oJsonWriter = new JsonTextWriter(new StringWriter(oStringBuilder)))
            {
                // The invariant culture keeps the number format independent of the device's
                // locale.
                oJsonWriter.Culture = System.Globalization.CultureInfo.InvariantCulture;
                oJsonWriter.WriteStartObject();

                // Values are written in dictionary enumeration order; decoding is by key, so order
                // carries no meaning.
                foreach (KeyValuePair<string, object> oKeyValuePair in phValues)
                {
                    oJsonWriter.WritePropertyName(oKeyValuePair.Key);
                    // WriteValue handles primitive types only; a complex object passed here would
                    // throw.
                    oJsonWriter.WriteValue(oKeyValuePair.Value);
                }

                oJsonWriter.WriteEndObject();
            }

            return oStringBuilder.ToString();
        }

        /// <summary>
        /// Tries to get the JSON entries of the given value.
        /// </summary>
        /// <param name="ptValue">The value.</param>
        /// <param name="poResult">The resulting dictionary of name-value pairs.</param>
        /// <returns><code>true</code> if the specified string is a JSON, <code>false</code> otherwise.</returns>
        public static bool TryGetJsonEntries(string ptValue, out Dictionary<string, object> poResult)
        {
            // The out dictionary is never null, even when false is returned.
            poResult = new Dictionary<string, object>();

            // Null, empty or whitespace-only input counts as not JSON.
            if (string.IsNullOrWhiteSpace(ptValue))
            {
                return false;
            }

            try
            {
                using (JsonTextReader oJsonTextReader = new JsonTextReader(new StringReader(ptValue)))
                {
                    oJsonTextReader.Culture = System.Globalization.CultureInfo.InvariantCulture;
                    // Floats are read as decimal so amounts such as 0.1 round-trip exactly and are
                    // not reduced to double precision.
                    oJsonTextReader.FloatParseHandling = FloatParseHandling.Decimal;
                    // The reader is flat: nested objects and arrays are not built, and a property
                    // holding one gets only its start token as the value.
                    while (oJsonTextReader.Read())
                    {
                        if (oJsonTextReader.TokenType == JsonToken.PropertyName && oJsonTextReader.Value != null)
                        {
                            string tName = (string)oJsonTextReader.Value;
                            // Reads the value token that follows the property name.
                            if (oJsonTextReader.Read())
                            {
                                // A duplicate property name makes Add throw an ArgumentException,
                                // which the handler below does not catch.
                                poResult.Add(tName, oJsonTextReader.Value);
                            }
                        }
                    }
                }

                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to get a decimal value.
        /// </summary>
        /// <param name="poEntries">The JSON entries.</param>
        /// <param name="ptKey">The key.</param>
        /// <param name="pdValue">the value.</param>
        /// <returns><code>true</code> if the entry with given key exists and the value can correctly be converted
        /// to a decimal, <code>false</code> otherwise.</returns>
        public static bool TryGetDecimal(Dictionary<string, object> poEntries, string ptKey, out decimal pdValue)
        {
            // Convert.ToDecimal accepts numeric strings and other numbers too, so "1.5" in quotes
            // also decodes.
            return TryGetValue(poEntries, ptKey, Convert.ToDecimal, out pdValue);
        }

        /// <summary>
        /// Tries to get an integer value.
        /// </summary>
        /// <param name="poEntries">The JSON entries.</param>
        /// <param name="ptKey">The key.</param>
        /// <param name="piValue">the value.</param>
        /// <returns><code>true</code> if the entry with given key exists and the value can correctly be converted
        /// to an integer, <code>false</code> otherwise.</returns>
        public static bool TryGetInteger(Dictionary<string, object> poEntries, string ptKey, out int piValue)
        {
            return TryGetValue(poEntries, ptKey, Convert.ToInt32, out piValue);
        }

        /// <summary>
        /// Tries to get a boolean value.
        /// </summary>
        /// <param name="poEntries">The JSON entries.</param>
        /// <param name="ptKey">The key.</param>
        /// <param name="pbValue">the value.</param>
        /// <returns><code>true</code> if the entry with given key exists and the value can correctly be converted
        /// to a boolean, <code>false</code> otherwise.</returns>
        public static bool TryGetBoolean(Dictionary<string, object> poEntries, string ptKey, out bool pbValue)
        {
            return TryGetValue(poEntries, ptKey, Convert.ToBoolean, out pbValue);
        }

        /// <summary>
        /// Try to get a value of type T.
        /// </summary>
        /// <typeparam name="T">The type of the value to get.</typeparam>
        /// <param name="poEntries">The JSON entries.</param>
        /// <param name="ptKey">The key.</param>
        /// <param name="poConverter">The converter.</param>
        /// <param name="poValue">The value.</param>
        /// <returns><code>true</code> if the entry with given key exists and the value can correctly be converted
        /// to type T, <code>false</code> otherwise.</returns>
        protected static bool TryGetValue<T>(Dictionary<string, object> poEntries, string ptKey,
                                             Func<object, T> poConverter, out T poValue)
        {
            // A missing key is a silent false; only a failed conversion is logged.
            if (poEntries.TryGetValue(ptKey, out object oValue))
            {
                try
                {
                    // A JSON null converts to 0 or false rather than failing.
                    poValue = poConverter(oValue);
                    return true;
                }
                catch (Exception oException)
                {
                    aLogger.LogException<cEventCodec>(oException, "");
                }
            }

            // Any failure leaves the default value, 0 or false.
            poValue = default(T);
            return false;
        }
        #endregion
    }
}

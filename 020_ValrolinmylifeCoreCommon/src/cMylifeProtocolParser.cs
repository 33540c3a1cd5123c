/*
 * Splits a start-up URI's query into lower-case keys with unescaped values, then copies known keys
 * into static fields that hold them until the program handles them. Call parseParameter first,
 * because SetStartupParameter looks up lower-case keys only.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Reads the parameters of the URI the program is started with (e.g.
    /// mylife://open?patientonlineguid=...&amp;devicetype=...) and keeps them until they are handled.
    /// </summary>
    public static class cMylifeProtocolParser
    {
        #region startup parameters

        /// <summary>
        /// Guid.Empty, -1 and empty strings mean the parameter was not given.
        /// </summary>
        public static Guid STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
        public static Guid STARTUP_USER_ID = Guid.Empty;
        public static string STARTUP_DEVICETYPE = string.Empty;
        public static int STARTUP_DEVICETYPEID = -1;
        public static string STARTUP_SERIALNUMBER = string.Empty;
        public static string STARTUP_TASK = string.Empty;

        #endregion startup parameters

        #region methods

        /// <summary>
        /// The key=value pairs after the '?' of the URI, keys in lower case.
        /// </summary>
        public static Dictionary<string, string> parseParameter(string ptUri)
        {
            var ldicParameters = new Dictionary<string, string>();
            // Without a '?', IndexOf gives -1, so the whole URI is parsed as the query.
            int liQuery = ptUri.IndexOf('?');
            // A trailing '/' is cut before splitting: "?task=Sync&userid=ab/" gives the pairs
            // task=Sync and userid=ab.
            foreach (string lsPair in ptUri.Substring(liQuery + 1).TrimEnd('/').Split('&'))
            {
                int liEquals = lsPair.IndexOf('=');
                // Pairs without '=' or with an empty key are skipped.
                if (liEquals > 0)
                {
                    // A repeated key keeps its last value.
                    ldicParameters[lsPair.Substring(0, liEquals).ToLowerInvariant()] = Uri.UnescapeDataString(lsPair.Substring(liEquals + 1));
                }
            }
            return ldicParameters;
        }

        public static void SetStartupParameter(Dictionary<string, string> pdicParameters)
        {
            string lsValue;
            // A value that fails to parse still overwrites the field, with Guid.Empty or, for the
            // device type id, 0.
            if (pdicParameters.TryGetValue("patientonlineguid", out lsValue)) Guid.TryParse(lsValue, out STARTUP_PATIENT_ONLINE_GUID);
            if (pdicParameters.TryGetValue("userid", out lsValue)) Guid.TryParse(lsValue, out STARTUP_USER_ID);
            if (pdicParameters.TryGetValue("devicetype", out lsValue)) STARTUP_DEVICETYPE = lsValue;
            if (pdicParameters.TryGetValue("devicetypeid", out lsValue)) int.TryParse(lsValue, out STARTUP_DEVICETYPEID);
            if (pdicParameters.TryGetValue("serialnumber", out lsValue)) STARTUP_SERIALNUMBER = lsValue;
            if (pdicParameters.TryGetValue("task", out lsValue)) STARTUP_TASK = lsValue;
        }

        #endregion methods
    }
}

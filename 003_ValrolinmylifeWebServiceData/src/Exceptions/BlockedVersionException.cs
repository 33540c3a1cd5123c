/*
 * SOAP fault for a blocked client version, carrying the platform number and version string as
 * data-contract members alongside the fault code BlockedVersion.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Valrolin.mylife.WebService.Data.Exceptions
{
    [DataContract]
    public class BlockedVersionException : FaultException
    {
        [DataMember]
        public int Platform { get; private set; }
        [DataMember]
        public string Version { get; private set; }

        /// <summary>
        /// For platform 3 and version "2.0" the reason reads "Version 2.0 for platform 3 not
        /// supported."
        /// </summary>
        public BlockedVersionException(int piPlatform, string ptVersion)
            : base("Version " + ptVersion + " for platform " + piPlatform + " not supported." , new System.ServiceModel.FaultCode("BlockedVersion"))
        {
            Platform = piPlatform;
            Version = ptVersion;
        }
    }
}

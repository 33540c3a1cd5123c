/**
 * @file    ApplicationUpdateService.cs
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace MacUploader
{
    /**
     * Data transfer object class.
     **/
    public class cApplicationUpdateDTO : cDataTransferObjectBase
    {

        /**
	     * Application version.
	     */
        [DataMember(Name = "Version")]
        public string Version { get; set; }

        /**
         * Platform.
         */
        [DataMember(Name = "Platform")]
        public int Platform { get; set; }

        /**
	     * Severity.
	     */
	    [DataMember(Name = "Severity")]
	    public int Severity { get; set; }

        /**
	     * Info text.
	     */
        [DataMember(Name = "InfoText")]
        public string InfoText { get; set; }

        /**
	     * Install URL.
	     */
        [DataMember(Name = "InstallURL")]
        public Uri InstallURL { get; set; }
    }
}

using System;
using System.IO;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Names and places of the manufacturer's program on the user's machine.
    /// </summary>
    public static class cManufacturerConstants
    {
        public const string APPLICATION_NAME = "mylife";

        /// <summary>Local application data of the program: ...\Valrolin\mylife.</summary>
        public static readonly string SOFTWARE_APPLICATION_SETTINGS_PATH =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valrolin", APPLICATION_NAME);

        /// <summary>The data uploader's folder in the user's documents: ...\Valrolin\DataUploader.</summary>
        public static readonly string SOFTWARE_APPLICATION_DATAUPLOADER_DOCUMENTS_PATH_FOR_USER =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Valrolin", "DataUploader");

        /// <summary>Text file with one startup task a line.</summary>
        public static readonly string SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION =
            Path.Combine(SOFTWARE_APPLICATION_DATAUPLOADER_DOCUMENTS_PATH_FOR_USER, "Startup.txt");

        public static readonly string SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION =
            Path.Combine(SOFTWARE_APPLICATION_DATAUPLOADER_DOCUMENTS_PATH_FOR_USER, "Tracer.log");
    }
}

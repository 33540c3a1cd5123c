namespace Valrolin.mylife.Client.PDFReport.Model.Information
{
    /// <summary>
    /// Fixed PDF document metadata for the Valrolin Software branded report.
    /// </summary>
    public class cPDFMetaDataInformationCa : iPDFMetaDataInformation
    {
        public string Author => "Valrolin AG";

        public string Creator => "Valrolin Software";

        public string Keywords => "Valrolin AG, Valrolin Software, Valrolin Software Report";

        public string Producer => "Valrolin Software";

        public string Subject => "Valrolin Software Report";

        public string Title => "Valrolin Software Report";
    }
}

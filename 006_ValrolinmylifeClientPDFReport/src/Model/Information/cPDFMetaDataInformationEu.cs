/*
 * Supplies fixed PDF document metadata strings for the mylife-branded report. Every property
 * returns a constant, so each report carries identical author, creator, title and keywords.
 */
namespace Valrolin.mylife.Client.PDFReport.Model.Information
{
    public class cPDFMetaDataInformationEu : iPDFMetaDataInformation
    {
        public string Author => "Valrolin AG";

        public string Creator => "mylife Software";

        public string Keywords => "Valrolin AG, MyLife Software, mylife Software Report";

        public string Producer => "mylife Software";

        public string Subject => "mylife Software Report";

        public string Title => "mylife Software Report";
    }
}

/*
 * Read-only document properties such as author, title and subject that describe a generated PDF.
 */
namespace Valrolin.mylife.Client.PDFReport.Model.Information
{
    public interface iPDFMetaDataInformation
    {
        string Author { get;}
        string Creator { get;}
        string Keywords { get;}
        string Producer { get;}
        string Subject { get;}
        string Title { get;}
    }
}

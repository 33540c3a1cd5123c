/*
 * Four page formats built on DIN A4 and US Letter.
 */
namespace Valrolin.mylife.Client.PDFReport.Model
{
    enum ePageFormat
    {
        DinA4,
        DinA4Quer,
        USLetter,
        USLetterQuer,
    }
}

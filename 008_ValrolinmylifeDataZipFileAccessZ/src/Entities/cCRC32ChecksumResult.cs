/*
 * Holds the outcome of a CRC32 check in one of three shapes. The parameterless constructor marks
 * it valid, the string constructor records checksum text that could not be read, and the
 * two-number constructor records the actual and expected values of a mismatch.
 */
namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Entities
{
  public class cCRC32ChecksumResult
  {
    public cCRC32ChecksumResult(string ptInvalidCRC)
    {
      IsValid = false;
      IsInvalidFormat = true;
      InvalidCRC = ptInvalidCRC;
    }

    public cCRC32ChecksumResult(uint piCRCActual, uint piCRCExcpected)
    {
      IsValid = false;
      IsInvalidFormat = false;
      CRCActual = piCRCActual;
      CRCExcpected = piCRCExcpected;
    }

    public cCRC32ChecksumResult()
    {
      IsValid = true;
    }

    public bool IsInvalidFormat { get; private set; }

    public string InvalidCRC { get; private set; }
    public uint CRCActual { get; private set; }
    public uint CRCExcpected { get; private set; }

    public bool IsValid { get; private set; }
  }
}

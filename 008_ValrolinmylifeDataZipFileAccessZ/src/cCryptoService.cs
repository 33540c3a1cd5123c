/*
 * Encrypts and decrypts whole streams with AES, using a key and IV built from the UTF-8 bytes of
 * fixed strings. Each static helper creates its own service instance, wraps one side in a
 * CryptoStream, copies data through it in 16384-byte chunks, then disposes the stream and the
 * algorithm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
  class cCryptoService : IDisposable
  {
    private const int BUFFER_SIZE = 16384;
    private static readonly byte[] KEY = Encoding.UTF8.GetBytes(@"PLACEHOLDER_KEY!");
    private static readonly byte[] SALT = Encoding.UTF8.GetBytes(@"PLACEHOLDER_IV!!");

    /// <summary>
    /// Read-mode stream: reading from it yields plaintext pulled from the encrypted input; the
    /// caller must dispose it.
    /// </summary>
    public CryptoStream Decrypt(Stream poInputStreamEncrypted)
    {
      var loDecryptor = moAlgorithm.CreateDecryptor(moAlgorithm.Key, moAlgorithm.IV);
      CryptoStream loCryptoStream = new CryptoStream(poInputStreamEncrypted, loDecryptor, CryptoStreamMode.Read);
      
      return loCryptoStream;

    }

    public CryptoStream Encrypt(Stream poInputStreamDecrypted)
    {
      var loEncryptor = moAlgorithm.CreateEncryptor(moAlgorithm.Key, moAlgorithm.IV);
      CryptoStream loCryptoStream = new CryptoStream(poInputStreamDecrypted, loEncryptor, CryptoStreamMode.Write);

      return loCryptoStream;

    }

    public static void DecryptToStream(Stream poInputStreamEncrypted, Stream poOutputStreamDecrypted)
    {
      using (cCryptoService loCryptoService = new cCryptoService())
      {
        using (CryptoStream loCryptoStream = loCryptoService.Decrypt(poInputStreamEncrypted))
        {
          loCryptoStream.CopyTo(poOutputStreamDecrypted, BUFFER_SIZE);
        }
      }
    }
    public static void EncryptToStream(Stream poInputStreamDecrypted, Stream poOutputStreamEncrypted)
    {
      using (cCryptoService loCryptoService = new cCryptoService())
      {
        // Disposing this write-mode CryptoStream flushes the final padded block, so output is
        // incomplete until the using block ends.
        using (CryptoStream loCryptoStream = loCryptoService.Encrypt(poOutputStreamEncrypted))
        {
          poInputStreamDecrypted.CopyTo(loCryptoStream, BUFFER_SIZE);
        }
      }
    }
    #region IDisposable implementation
    private bool mbDisposed = false;
    private SymmetricAlgorithm moAlgorithm;

    public cCryptoService()
    {
      // Fixed key and IV make output from one instance decryptable by any other.
      moAlgorithm = new AesManaged
      {
        Key = KEY,
        IV = SALT
      };
    }

    void IDisposable.Dispose()
    {
      
      // The flag keeps a second Dispose call from touching the algorithm again.
      if (!mbDisposed)
      {
        moAlgorithm.Dispose();
        mbDisposed = true;
      }
    }
    #endregion  
  }
}

/*
 * Round-trips a sync DTO through cCryptoUtils.EncryptDto and DecryptDto with a Rijndael service
 * and a 32-character key. It checks that the wire string starts with an IV in base64 and that the
 * patient id, token and platform come back unchanged.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Xunit;

namespace Valrolin.mylife.Apps.Services.RestCloud.Tests
{
    public class cCryptoUtilsTests
    {
        private const string SECRET_KEY = "0123456789abcdef0123456789abcdef";

        [Fact]
        public void EncryptedSyncPayloadCarriesItsIvAndDecryptsBack()
        {
            var loService = new cCryptoRijndaelService();
            var loDto = new cSyncDecryptedDto { PatientID = Guid.NewGuid(), Token = "token", ClientPlatform = 3, AppVersion = "4.2", SyncInputObjects = new List<cSyncInputObjectDto>() };

            string lsWire = cCryptoUtils.EncryptDto(loDto, SECRET_KEY, loService);

            // 16 bytes encode to 24 base64 characters, two of them padding, so the first 24
            // characters of the wire string must decode to a 16-byte IV.
            Assert.Equal(16, Convert.FromBase64String(lsWire.Substring(0, 24)).Length);
            var loBack = cCryptoUtils.DecryptDto(new cSyncEncryptedDto { EncryptedRequestBody = lsWire }, SECRET_KEY, loService);
            Assert.Equal(loDto.PatientID, loBack.PatientID);
            Assert.Equal("token", loBack.Token);
            Assert.Equal(3, loBack.ClientPlatform);
        }
    }
}

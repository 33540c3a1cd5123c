/*
 * Carries a sync request body as one encrypted string.
 */
namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cSyncEncryptedDto
    {
        public string EncryptedRequestBody { get; set; }
    }
}

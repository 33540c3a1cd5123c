/*
 * Wrapper that carries an encrypted request body as a single string.
 */
namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cEncryptedDto
    {
        public string EncryptedRequestBody { get; set; }
    }
}

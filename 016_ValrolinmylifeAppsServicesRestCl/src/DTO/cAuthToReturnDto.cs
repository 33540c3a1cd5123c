/*
 * Holds the token string that PostAuth returns inside its response wrapper.
 */
namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cAuthToReturnDto
    {
        public string Token { get; set; }
    }
}

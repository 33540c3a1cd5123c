/*
 * Stores an API client's key, display name and a flag marking it blocked.
 */
namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cAPIUser : cBaseEntity
    {
        public string APIKey { get; set; }

        public string Name { get; set; }

        public bool Blocked { get; set; }
    }
}

/*
 * Version record per platform, with a flag marking it blocked.
 */
namespace Valrolin.mylife.WebService.Data.Models
{
    public class cMylifeVersion
    {
        public int PlatformId { get; set; }
        public string Version { get; set; }
        public bool IsBlocked { get; set; }
    }
}

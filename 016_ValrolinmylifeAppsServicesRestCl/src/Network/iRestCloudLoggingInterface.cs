/*
 * Asynchronous debug logging sink that receives the calling object and a message.
 */
using System.Threading.Tasks;

namespace Valrolin.mylife.Apps.Services.RestCloud.Network
{
    public interface iRestCloudLoggingInterface
    {
        Task LogDebug(object poCaller, string poMsg);
    }
}

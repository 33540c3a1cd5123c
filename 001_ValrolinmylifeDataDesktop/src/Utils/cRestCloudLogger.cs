/*
 * Forwards REST cloud debug logging to aLogger synchronously and returns an already completed
 * task, so awaiting callers never wait.
 */
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.Network;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.Desktop.Utils {
  public class cRestCloudLogger : iRestCloudLoggingInterface{
    public Task LogDebug(object poCaller, string poMsg) {
      aLogger.LogDebug(poCaller,poMsg);
      return Task.FromResult<object>(null);
    }
  }
}

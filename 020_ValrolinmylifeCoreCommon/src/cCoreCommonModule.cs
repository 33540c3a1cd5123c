using Autofac;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Registers this library's services. It offers none that are resolved from the container:
    /// its helpers are static and its data types are created directly.
    /// </summary>
    public class cCoreCommonModule : Module
    {
    }
}

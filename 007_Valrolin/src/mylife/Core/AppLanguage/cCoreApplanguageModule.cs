/*
 * Registers the language service with Autofac as one shared instance for the whole container.
 */
using Autofac;

namespace Valrolin.mylife.Core.AppLanguage
{
    public class cCoreApplanguageModule : Module
    {
        protected override void Load(ContainerBuilder poContainerBuilder)
        {
            poContainerBuilder.RegisterType<cLanguageService>().SingleInstance();
        }
    }
}

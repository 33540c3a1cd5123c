/*
 * Defines an Autofac module whose Load override adds no registrations to the container.
 */
using Autofac;

namespace Valrolin.mylife.CommonUIResources
{
    public class cUICoreResourcesModule : Module
    {
        protected override void Load(ContainerBuilder poContainerBuilder)
        {
        }
    }
}

/*
 * Autofac module that registers each type in this assembly that is assignable to ITypeConverter
 * under its own type, so converters are resolved by class. It also registers the example user data
 * service as one shared instance behind every interface it implements.
 */
using System.Reflection;
using Autofac;
using Module = Autofac.Module;

namespace Valrolin.mylife.Data
{
    public class cDataModule : Module
    {
        protected override void Load(ContainerBuilder poContainerBuilder)
        {
            var loExecutingAssembly = Assembly.GetExecutingAssembly();

            poContainerBuilder.RegisterAssemblyTypes(loExecutingAssembly)
                              .Where(t => typeof(TypeConverters.ITypeConverter).IsAssignableFrom(t))
                              .AsSelf();
            poContainerBuilder.RegisterType<DesignTimeData.cExampleUserDataService>().AsImplementedInterfaces().SingleInstance();
        }
    }
}

// Stand-in for Autofac.Extras.CommonServiceLocator's AutofacServiceLocator (package not served):
// a Common Service Locator that resolves from an Autofac component context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext moContainer;

        /// <summary>
        /// This stub keeps a null context without complaint, unlike Autofac's class, which throws
        /// ArgumentNullException.
        /// </summary>
        public AutofacServiceLocator(IComponentContext poContainer)
        {
            moContainer = poContainer;
        }

        protected override object DoGetInstance(Type poServiceType, string psKey)
        {
            return psKey != null ? moContainer.ResolveNamed(psKey, poServiceType) : moContainer.Resolve(poServiceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type poServiceType)
        {
            var loEnumerableType = typeof(IEnumerable<>).MakeGenericType(poServiceType);
            return ((IEnumerable)moContainer.Resolve(loEnumerableType)).Cast<object>();
        }
    }
}

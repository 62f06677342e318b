/*
 * Adapts a StructureMap container to MVC's IDependencyResolver contract, returning null for
 * unresolvable single services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using StructureMap;

namespace EVVEVAN.Common.Web.Mvc.Util
{
    public class StructureMapDependancyResolver : IDependencyResolver
    {
        private readonly IContainer _container;

        public StructureMapDependancyResolver(IContainer container)
        {
            _container = container;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null)
                return null;
            try
            {
                // Interfaces and abstract types use TryGetInstance, which yields null when nothing
                // is registered; concrete types can be built even without a registration.
                return serviceType.IsInterface || serviceType.IsAbstract
                    ? _container.TryGetInstance(serviceType)
                    : _container.GetInstance(serviceType);
            }
            catch
            {
                // Returning null on any failure lets MVC fall back to its own default for that
                // service.
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            // Returns every registered instance of the type, or an empty sequence when there are
            // none.
            return _container.GetAllInstances(serviceType).Cast<object>();
        }
    }
}

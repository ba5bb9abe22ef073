/*
 * Holds one process-wide Unity container, created in the static constructor, and exposes generic
 * Resolve helpers that forward to it with optional resolver overrides.
 */
using Unity;

namespace QuavoRo
{
    public static partial class Container
    {
        static Container()
        {
            DefaultContainer = new UnityContainer();
        }

        public static UnityContainer DefaultContainer;
        public static ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            // An empty override array lets both overloads share one resolve path.
            return Resolve<ResolveType>(new Unity.Resolution.ResolverOverride[] { });
        }
        public static ResolveType Resolve<ResolveType>(params Unity.Resolution.ResolverOverride[] overrides) where ResolveType : class
        {
            return DefaultContainer.Resolve<ResolveType>(overrides);
        }
    }
}

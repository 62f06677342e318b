// Stand-in for StructureMap's static ObjectFactory, which StructureMap 4.x no longer has: it hands
// each call on to one StructureMap 4.7.1 Container, the one a site configures.

namespace StructureMap
{
    public static class ObjectFactory
    {
        public static readonly IContainer Container = new Container();

        public static ExplicitArgsExpression With<T>(T arg)
        {
            return Container.With(arg);
        }

        public static string WhatDoIHave()
        {
            return Container.WhatDoIHave();
        }
    }
}

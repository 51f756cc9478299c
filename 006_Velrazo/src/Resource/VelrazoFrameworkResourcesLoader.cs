/*
 * Fetches named resource objects through a ComponentResourceManager tied to a type's resources,
 * defaulting to this class's own type. GetObject returns whatever the manager finds for that name
 * in the current UI culture.
 */
using System;
using System.ComponentModel;

namespace Velrazo.Resource
{
    public class VelrazoFrameworkResourcesLoader
    {
        private readonly ComponentResourceManager _resources;

        public VelrazoFrameworkResourcesLoader()
        {
            _resources = new ComponentResourceManager(typeof(VelrazoFrameworkResourcesLoader));
        }

        public VelrazoFrameworkResourcesLoader(Type typ)
        {
            _resources = new ComponentResourceManager(typ);
        }

        public Object GetObject(string name)
        {
            return _resources.GetObject(name);
        }
    }
}

// Stand-in for System.Management (WMI), a host service this machine lacks: Mono's own
// ManagementObjectSearcher.Get() throws NotImplementedException. It holds only the members that
// NbiotSdkHelper calls and answers every query with no objects.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection();
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly PropertyDataCollection properties = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        public PropertyData this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class PropertyData
    {
        public object Value { get; }
    }
}

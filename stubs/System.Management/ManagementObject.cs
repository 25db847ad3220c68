// Replacement of the Windows library System.Management (WMI) (see README, stubs/): one WMI object
// and its properties, written from this project's callers.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// A WMI object: the properties a query selected, by name (as WMI, names match whatever their
    /// case). A property that was not selected is not there: reading it throws.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(IDictionary<string, object> properties)
        {
            foreach (KeyValuePair<string, object> property in properties)
            {
                this.properties[property.Key] = property.Value;
            }
        }

        public object this[string propertyName]
        {
            get { return this.properties[propertyName]; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(IDictionary<string, object> properties) : base(properties)
        {
        }
    }
}

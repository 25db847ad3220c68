// Replacement of the Windows library System.Management (WMI) (see README, stubs/): one WMI object,
// its properties and related objects, written from this project's callers.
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

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string className;
        private readonly IDictionary<string, object> instance;

        /// <summary>
        /// instance: all the object's properties; properties: those the query selected.
        /// </summary>
        internal ManagementObject(string className, IDictionary<string, object> instance, IDictionary<string, object> properties) : base(properties)
        {
            this.className = className;
            this.instance = instance;
        }

        /// <summary>
        /// The objects of relatedClass tied to this one: a Win32_DiskDrive's Win32_DiskPartition
        /// and a partition's Win32_LogicalDisk. Other pairs have none here.
        /// </summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return ManagementObjectSearcher.Objects(relatedClass, Disks.Related(this.className, this.instance, relatedClass));
        }
    }
}

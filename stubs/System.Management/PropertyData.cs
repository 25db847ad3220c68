// Replacement of the Windows library System.Management (WMI) (see README, stubs/): a WMI object's
// properties by name; written from this project's callers.
using System.Collections.Generic;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// As the object's indexer: a property the object does not have is not there, and asking for
    /// it throws.
    /// </summary>
    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(propertyName, this.owner[propertyName]); }
        }
    }
}

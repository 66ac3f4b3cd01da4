// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
using System;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// The properties of a WMI instance, found by name.
    /// </summary>
    public class PropertyDataCollection : List<PropertyData>
    {
        public PropertyData this[string propertyName]
        {
            get { return this.Find(property => property.Name == propertyName); }
        }
    }
}

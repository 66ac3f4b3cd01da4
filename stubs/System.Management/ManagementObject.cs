// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
using System;

namespace System.Management
{
    /// <summary>
    /// One WMI instance and its properties.
    /// </summary>
    public class ManagementObject
    {
        #region Properties
        private PropertyDataCollection _properties = new PropertyDataCollection();
        public PropertyDataCollection Properties
        {
            get { return this._properties; }
        }
        #endregion

        /// <summary>
        /// Returns the value of the property, or null when there is none.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            PropertyData property = this.Properties[propertyName];
            return property == null ? null : property.Value;
        }
    }
}

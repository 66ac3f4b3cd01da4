// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
using System;

namespace System.Management
{
    /// <summary>
    /// One property of a WMI instance.
    /// </summary>
    public class PropertyData
    {
        #region Name
        private string _name;
        public string Name
        {
            get { return this._name; }
        }
        #endregion
        #region Value
        private object _value;
        public object Value
        {
            get { return this._value; }
        }
        #endregion

        public PropertyData(string name, object value)
        {
            this._name = name;
            this._value = value;
        }
    }
}

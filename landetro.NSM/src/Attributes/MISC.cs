/*
 * Declares marker attributes with no data, whose presence alone tags check property classes and
 * properties, plus CheckTypeAttribute, which stores the check type given to its constructor.
 */
using System;
using System.Management;

namespace landetro.NSM.Attributes
{
    public class CheckTypeAttribute : Attribute
    {
        Type _checkType;
        public CheckTypeAttribute(Type checkType)
        {
            CheckType = checkType;
        }

        public Type CheckType
        {
            get { return _checkType; }
            private set { _checkType = value; }
        }
    }
    public class NoDataMemberAttribute : Attribute { }
    public class PowerShellAttribute : Attribute { }
    public class NotUsedAttribute : Attribute { }
    public class LinuxAttribute : Attribute { }
    public class NoComputersPropertiesAttribute : Attribute { }
    
    /// <summary>
    /// Limited to properties and allowed once per property; only its presence carries meaning.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SkipDataErrorVerifyAttribute : System.Attribute
    {
    }

    public class WMIAttribute : Attribute { }
}

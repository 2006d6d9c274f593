/*
 * Defines the settings of the generic SNMP check and ties them to SNMP_Check through the combined
 * SNMP_AllProperties class. SNMP_CustomProperties holds the community string, object id,
 * comparison operator, expected value, port, timeout and data type. Each value is kept in the base
 * property store through GetProperty and SetProperty, and each is tagged with attributes that give
 * its default and its validation limits. SNMP_AllProperties, unlike the FTP and HTTP ones, has no
 * NoComputersProperties marker.
 */
using System;
using landetro.NSM.Properties;
using landetro.NSM.Attributes;
using System.Runtime.Serialization;

using System.ComponentModel;
using landetro.NSM.Checks.CT;
using EncryptionModule;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(SNMP_Check))]
    public class SNMP_AllProperties : CheckAllProperties<SNMP_CustomProperties>
    {
        public SNMP_AllProperties()
        {
        }
    }

    [CT("Generic SNMP")]
    [TPC("Custom properties")]
    [CD("The SNMP GET message allows an information request about a specific variable on remote computer or device")]
    [CheckCategory(CheckCategories.SNMP)]
    [DataContract]
    [Serializable]
    public class SNMP_CustomProperties : CustomCheckPropeties
    {     
        /// <summary>
        /// Default "public", with NotNullOrWhiteSpace ruling out a blank value.
        /// </summary>
        [DataMember]
        [NotNullOrWhiteSpace]
        [DefaultValue("public")]
        public string CommunityString { get { return GetProperty(() => CommunityString); } set { SetProperty(() => CommunityString, value); } }

       
        [DataMember]
        [DefaultValue( "1.3.6.1.2.1.1" )]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string ObjectID { get { return GetProperty(() => ObjectID); } set { SetProperty(() => ObjectID, value); } }

        
        /// <summary>
        /// Defaults to the Contains member of SNMP_Operators.
        /// </summary>
        [DataMember]
        [DefaultValue(SNMP_Operators.Contains)]
        public SNMP_Operators Operator { get { return GetProperty(() => Operator); } set { SetProperty(() => Operator, value); } }

        
        [DataMember]
        [DefaultValue("Intel")]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string Value { get { return GetProperty(() => Value); } set { SetProperty(() => Value, value); } }


        /// <summary>
        /// Default 161, the standard SNMP agent port; MinimIntValue(0) sets the lower bound.
        /// </summary>
        [DataMember]
        [DefaultValue(161)]
        [MinimIntValue(0)]
        public int Port { get { return GetProperty(() => Port); } set { SetProperty(() => Port, value); } }

        /// <summary>
        /// Default 7000 with a lower bound of 10 from MinimIntValue.
        /// </summary>
        [DataMember]
        [MinimIntValue(10)]
        [DefaultValue(7000)]
        public int TimeoutMs { get { return GetProperty(() => TimeoutMs); } set { SetProperty(() => TimeoutMs, value); } }


        [DataMember]
        [DefaultValue(SNMP_DataTypes.String)]
        public SNMP_DataTypes DataType
        {
            get { return GetProperty(() => DataType); }
            set { SetProperty(() => DataType, value); }
        }
    }
}

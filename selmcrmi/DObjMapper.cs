using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace selmcrmi
{
    /// <summary>
    /// Copies the public read-write properties of a settings class (ComputerInfo, SQLServerInfo, ...)
    /// to and from the values of a settings object, one value per property, named as the property.
    /// Lists of strings or Guids are stored as one text, items separated by '|'; a property whose
    /// name ends in "Password" is stored encrypted (EncryptionModule). Id is the object's key and
    /// other types (child lists) are left to the caller.
    /// </summary>
    internal static class DObjMapper
    {
        public static void Read(DObj obj, object target)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties())
            {
                string text;
                if (!Mapped(property) || !obj.Values.TryGetValue(property.Name, out text))
                    continue;
                if (property.Name.EndsWith("Password"))
                    text = EncryptionModule.Encrypter.Decrypt(text);
                property.SetValue(target, FromText(property.PropertyType, text), null);
            }
        }

        public static void Write(object source, DObj obj)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties())
            {
                if (!Mapped(property))
                    continue;
                string text = ToText(property.GetValue(source, null));
                if (property.Name.EndsWith("Password"))
                    text = EncryptionModule.Encrypter.Encrypt(text);
                obj.Set(property.Name, text);
            }
        }

        private static bool Mapped(PropertyInfo property)
        {
            Type type = property.PropertyType;
            return property.CanRead && property.CanWrite && property.Name != "Id" && property.GetIndexParameters().Length == 0
                && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid)
                    || type == typeof(List<string>) || type == typeof(List<Guid>));
        }

        private static string ToText(object value)
        {
            if (value is List<string>)
                return string.Join("|", ((List<string>)value).ToArray());
            if (value is List<Guid>)
                return string.Join("|", ((List<Guid>)value).ConvertAll(id => id.ToString()).ToArray());
            return value == null ? "" : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        private static object FromText(Type type, string text)
        {
            if (type == typeof(List<string>))
                return new List<string>(text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            if (type == typeof(List<Guid>))
                return new List<string>(text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)).ConvertAll(id => new Guid(id));
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}

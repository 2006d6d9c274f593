using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace landetro.NSM
{
    /// <summary>
    /// Helpers of the engine and the model: texts, property names, attributes, serialization of
    /// the check tree, connections to other computers.
    /// </summary>
    public static class Ex
    {
        /// <summary>
        /// The text shown to the user; with arguments, the text is their format.
        /// </summary>
        public static string Translate(this string text, params object[] args)
        {
            if (args == null || args.Length == 0)
                return text;
            return string.Format(text, args);
        }

        /// <summary>
        /// The name of the property or field an expression reads: N(() => Name) gives "Name".
        /// </summary>
        public static string N<T>(this Expression<Func<T>> property)
        {
            // No expression names no property (a control mapped without one).
            if (property == null)
                return string.Empty;
            Expression body = property.Body;
            UnaryExpression unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// True when the property name is one of the properties' names.
        /// </summary>
        public static bool OR(this string propertyName, params Expression<Func<object>>[] properties)
        {
            return properties.Any(p => string.CompareOrdinal(propertyName, N(p)) == 0);
        }

        public static T As<T>(this object instance)
        {
            return (T)instance;
        }

        /// <summary>
        /// The field, made with its type's constructor when it is still null.
        /// </summary>
        public static T NotNull<T>(ref T field) where T : new()
        {
            if (field == null)
                field = new T();
            return field;
        }

        public static T FindFirstAttribute<T>(this Type type, bool inherit = true) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit).OfType<T>().FirstOrDefault();
        }

        public static T FindFirstAttribute<T>(this MemberInfo member, bool inherit = true) where T : Attribute
        {
            return member.GetCustomAttributes(typeof(T), inherit).OfType<T>().FirstOrDefault();
        }

        public static T[] GetCustomAttribute<T>(this MemberInfo member, bool inherit) where T : Attribute
        {
            return member.GetCustomAttributes(typeof(T), inherit).OfType<T>().ToArray();
        }

        /// <summary>
        /// The text shown for a member of an enumeration: its FD attribute's, else its name.
        /// </summary>
        public static string FindFDDescription(System.Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            Attributes.FDAttribute attribute = field == null ? null : field.FindFirstAttribute<Attributes.FDAttribute>(false);
            return attribute == null ? value.ToString() : attribute.GetDescription(value.GetType(), field);
        }

        /// <summary>
        /// The properties classes of all checks (the new check wizard's choice).
        /// </summary>
        public static Type[] GetAllCheckPropertiesTypes()
        {
            return typeof(Ex).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(ICheckAllProperties).IsAssignableFrom(t) && t.FindFirstAttribute<Attributes.CheckTypeAttribute>(false) != null)
                .ToArray();
        }

        #region Serialization
        /// <summary>
        /// The classes the check tree may hold: every data contract of this assembly.
        /// </summary>
        private static readonly Type[] KnownTypes = typeof(Ex).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && t.FindFirstAttribute<DataContractAttribute>(false) != null)
            .ToArray();

        public static string DCSerilalize<T>(T instance)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T), KnownTypes);
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true }))
                serializer.WriteObject(writer, instance);
            return sb.ToString();
        }

        public static T DCDeserialize<T>(string content)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T), KnownTypes);
            using (XmlReader reader = XmlReader.Create(new StringReader(content)))
                return (T)serializer.ReadObject(reader);
        }

        public static byte[] BinSerialize(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, instance);
                return ms.ToArray();
            }
        }

        public static T BinDeserialize<T>(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
                return (T)new BinaryFormatter().Deserialize(ms);
        }

        /// <summary>
        /// An object that keeps its own state is saved through it, any other as it is.
        /// </summary>
        public static SavedStateItem ToSavedItem(object item)
        {
            IPersistentState state = item as IPersistentState;
            // A list is kept as a copy, so that changes made to it in place can be undone.
            if (state == null && item is System.Collections.IList && item.GetType().IsSerializable)
                return new SavedStateItem { Value = BinDeserialize<object>(BinSerialize(item)) };
            if (state == null)
                return new SavedStateItem { Value = item };
            return new SavedStateItem { Value = state.SaveState(), PersistentStateInstance = state };
        }

        public static object FromSavedItem(SavedStateItem item)
        {
            if (item.PersistentStateInstance == null)
                return item.Value;
            item.PersistentStateInstance.RestoreState(item.Value);
            return item.PersistentStateInstance;
        }
        #endregion

        #region Computers
        /// <summary>
        /// True for an empty name, ".", localhost, this machine's name or one of its addresses.
        /// </summary>
        public static bool IsCurrentHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host) || host == ".")
                return true;
            host = host.Trim();
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
                return true;
            try
            {
                IPAddress[] local = Dns.GetHostAddresses(Dns.GetHostName());
                return Dns.GetHostAddresses(host).Any(a => IPAddress.IsLoopback(a) || local.Contains(a));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// WMI connection options of a computer: its credentials, none for this machine (WMI
        /// refuses credentials on a local connection).
        /// </summary>
        public static ConnectionOptions GetConnectionOptions(ComputerInfoWrapper computer)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.Impersonation = ImpersonationLevel.Impersonate;
            options.Authentication = AuthenticationLevel.PacketPrivacy;
            options.EnablePrivileges = true;
            if (!IsCurrentHost(computer.Name) && !string.IsNullOrWhiteSpace(computer.UserName))
            {
                options.Username = computer.UserName;
                options.Password = computer.Password;
            }
            return options;
        }
        #endregion

        /// <summary>
        /// The size of the unit in bytes.
        /// </summary>
        public static ulong GetMultiplier(UMTypes type)
        {
            switch (type)
            {
                case UMTypes.KB: return 1024UL;
                case UMTypes.MB: return 1024UL * 1024;
                case UMTypes.GB: return 1024UL * 1024 * 1024;
                case UMTypes.TB: return 1024UL * 1024 * 1024 * 1024;
                default: return 1UL;
            }
        }

        /// <summary>
        /// The script a Linux check runs: Data\SSHScripts\&lt;name&gt;.sh when the installation has one,
        /// else the check's own.
        /// </summary>
        public static string LoadSshScript(string script, string name)
        {
            string fileName = Path.Combine(PropertiesRoot.DATA_PATH, "SSHScripts", name + ".sh");
            return File.Exists(fileName) ? File.ReadAllText(fileName) : script;
        }

        /// <summary>
        /// Trace output of the engine's steps.
        /// </summary>
        public static void TraceWnd(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// The command a check ran over SSH, or its error output as an exception.
        /// </summary>
        public static T ThrowException<T>(T instance)
        {
            SshCommand command = instance as SshCommand;
            if (command != null && !string.IsNullOrWhiteSpace(command.Error))
                throw new SshException(command.Error.Trim());
            return instance;
        }

        /// <summary>
        /// A Windows API status other than success as an exception.
        /// </summary>
        public static void ThrowWin32Exception(int status)
        {
            if (status != 0)
                throw new Win32Exception(status);
        }

        /// <summary>
        /// True when every address of a ';' or ',' separated list is a valid e-mail address.
        /// </summary>
        public static bool ValidateAllEmail(this string addresses)
        {
            try
            {
                foreach (string address in addresses.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    new MailAddress(address.Trim());
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}

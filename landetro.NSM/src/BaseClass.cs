using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using landetro.NSM.Attributes;
using landetro.NSM.Interfaces;

namespace landetro.NSM
{
    /// <summary>
    /// Base of every object of the check tree. The properties keep their values in one store, read
    /// through GetProperty and written through SetProperty: a value not set yet is the property's
    /// default (GetDefaultValue, by default its DefaultValueAttribute), an EnsureNotNull property
    /// is created on first read. A value that is a child gets this object as its parent. The store
    /// goes with binary serialization (copies); XML (data contract) serialization goes through the
    /// DataMember properties.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class BaseClass : IIdentifiable, IChild, IExNotifyPropertyChanged, IExDataErrorInfo, IExDataWarningInfo, IPersistentState
    {
        private Dictionary<string, object> values;

        [NonSerialized]
        private object parent;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private Dictionary<string, object> Values
        {
            // Data contract deserialization runs no constructor, so the store is made on first use.
            get { return values ?? (values = new Dictionary<string, object>()); }
        }

        /// <summary>
        /// Made on first read, so every object has its own until a loaded or copied one replaces it.
        /// </summary>
        [DataMember]
        public Guid Id
        {
            get
            {
                object id;
                if (!Values.TryGetValue("Id", out id))
                    Values["Id"] = id = Guid.NewGuid();
                return (Guid)id;
            }
            set { SetProperty(() => Id, value); }
        }

        protected T GetProperty<T>(Expression<Func<T>> property)
        {
            string name = Ex.N(property);
            object value;
            if (Values.TryGetValue(name, out value))
                return (T)value;

            PropertyInfo pi = GetType().GetProperty(name);
            if (pi != null && pi.GetCustomAttributes(typeof(EnsureNotNullAttribute), true).Length > 0)
            {
                value = Activator.CreateInstance(pi.PropertyType);
                Values[name] = value;
                AdoptChild(value);
                return (T)value;
            }

            bool hasDefaultValue;
            value = GetDefaultValue(this, name, out hasDefaultValue);
            if (!hasDefaultValue || value == null)
                return default(T);
            if (value is T)
                return (T)value;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(target.IsEnum ? System.Enum.ToObject(target, value) : Convert.ChangeType(value, target));
        }

        protected void SetProperty<T>(Expression<Func<T>> property, T value)
        {
            string name = Ex.N(property);
            object old;
            if (Values.TryGetValue(name, out old) && Equals(old, value))
                return;
            Values[name] = value;
            AdoptChild(value);
            RaisePropertyChanged(name);
        }

        private void AdoptChild(object value)
        {
            IChild child = value as IChild;
            if (child != null)
                child.Parent = this;
            IParent childParent = value as IParent;
            if (childParent != null)
                childParent.Reparent();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (object value in Values.Values.ToArray())
                AdoptChild(value);
        }

        /// <summary>
        /// The value a property has before it is set: its DefaultValueAttribute's, if any.
        /// </summary>
        protected virtual object GetDefaultValue(object instance, string propertyName, out bool hasDefaultValue)
        {
            PropertyInfo pi = instance.GetType().GetProperty(propertyName);
            DefaultValueAttribute attribute = pi == null ? null : pi.GetCustomAttributes(typeof(DefaultValueAttribute), true).OfType<DefaultValueAttribute>().FirstOrDefault();
            hasDefaultValue = attribute != null;
            return hasDefaultValue ? attribute.Value : null;
        }

        /// <summary>
        /// The error text of a property's value, null when it is valid: the validation attributes
        /// of the property. A subclass checks its own rules first and sets @continue to false when
        /// these need not be checked.
        /// </summary>
        protected virtual string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            PropertyInfo pi = GetType().GetProperty(propertyName);
            if (pi == null || pi.GetCustomAttributes(typeof(SkipDataErrorVerifyAttribute), true).Length > 0)
                return null;
            foreach (ValidationAttribute attribute in pi.GetCustomAttributes(typeof(ValidationAttribute), true))
            {
                string error = attribute.Validate(propertyValue);
                if (error != null)
                    return error;
            }
            return null;
        }

        /// <summary>
        /// Puts the default value back into each property that has one (the editors' "click here
        /// to load defaults"); with includeChildren, also into the objects this one holds.
        /// </summary>
        public void LoadDefaultvalues(bool includeChildren)
        {
            foreach (PropertyInfo pi in GetType().GetProperties())
            {
                object value;
                if (pi.GetCustomAttributes(typeof(DefaultValueAttribute), true).Length > 0)
                    Values.Remove(pi.Name);
                else if (includeChildren && Values.TryGetValue(pi.Name, out value) && value is BaseClass)
                    ((BaseClass)value).LoadDefaultvalues(true);
            }
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Takes the values of another object of its class (an edited copy), keeping its own id.
        /// </summary>
        public void CopyData(BaseClass source)
        {
            foreach (KeyValuePair<string, object> pair in source.Values.ToArray())
            {
                if (pair.Key == "Id")
                    continue;
                Values[pair.Key] = pair.Value;
                AdoptChild(pair.Value);
            }
            RaiseAllPropertiesChanged();
        }

        protected string Translate(string text, params object[] args)
        {
            return Ex.Translate(text, args);
        }

        protected static string N<T>(Expression<Func<T>> property)
        {
            return Ex.N(property);
        }

        protected static bool OR(string propertyName, params Expression<Func<object>>[] properties)
        {
            return Ex.OR(propertyName, properties);
        }

        /// <summary>
        /// A deep copy without parent (binary serialization).
        /// </summary>
        public T Clone<T>() where T : BaseClass
        {
            T copy = Ex.BinDeserialize<T>(Ex.BinSerialize(this));
            // Binary deserialization may call OnDeserialized before a list has its items: the
            // copy's objects get their parents once it is whole.
            copy.AdoptAll();
            return copy;
        }

        private void AdoptAll()
        {
            foreach (object value in Values.Values.ToArray())
            {
                AdoptChild(value);
                BaseClass item = value as BaseClass;
                if (item != null)
                    item.AdoptAll();
                if (value is INSMCollection)
                    foreach (BaseClass child in ((System.Collections.IEnumerable)value).OfType<BaseClass>())
                        child.AdoptAll();
            }
        }

        /// <summary>
        /// The text of the class's attribute (CT, CD, TPC, CH).
        /// </summary>
        public string FindDescription<T>() where T : TextAttribute
        {
            T attribute = GetType().FindFirstAttribute<T>(true);
            return attribute == null ? null : attribute.Text;
        }

        private IEnumerable<PropertyInfo> ValidatedProperties
        {
            get
            {
                return GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0
                    && p.GetCustomAttributes(typeof(DataMemberAttribute), true).Length > 0);
            }
        }

        #region IChild
        object IChild.Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        #endregion

        #region IExNotifyPropertyChanged
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
            IExNotifyPropertyChanged owner = parent as IExNotifyPropertyChanged;
            if (owner != null)
                owner.ChildPropertyChanged(this, propertyName);
        }

        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// A change below this object is passed up the tree.
        /// </summary>
        public virtual void ChildPropertyChanged(object child, string propertyName)
        {
            IExNotifyPropertyChanged owner = parent as IExNotifyPropertyChanged;
            if (owner != null)
                owner.ChildPropertyChanged(child, propertyName);
        }
        #endregion

        #region IExDataErrorInfo
        public string this[string columnName]
        {
            get
            {
                PropertyInfo pi = GetType().GetProperty(columnName);
                if (pi == null || !pi.CanRead)
                    return null;
                bool @continue = true;
                return ValidateProperty(columnName, pi.GetValue(this, null), ref @continue);
            }
        }

        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PropertyInfo pi in ValidatedProperties)
                {
                    string error = this[pi.Name];
                    if (!string.IsNullOrEmpty(error))
                        sb.AppendLine(pi.Name + ": " + error);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// True when no property of this object, nor of the objects it holds, has an error.
        /// </summary>
        public virtual bool NoError
        {
            get
            {
                foreach (PropertyInfo pi in ValidatedProperties)
                {
                    if (!string.IsNullOrEmpty(this[pi.Name]))
                        return false;
                    IExDataErrorInfo inner = pi.GetValue(this, null) as IExDataErrorInfo;
                    if (inner != null && !inner.NoError)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region IExDataWarningInfo
        /// <summary>
        /// No property of the model has warnings of its own.
        /// </summary>
        string IExDataWarningInfo.this[string columnName]
        {
            get { return null; }
        }
        #endregion

        #region IPersistentState
        public object SaveState()
        {
            Dictionary<string, SavedStateItem> state = new Dictionary<string, SavedStateItem>();
            foreach (KeyValuePair<string, object> pair in Values)
                state[pair.Key] = Ex.ToSavedItem(pair.Value);
            return state;
        }

        public void RestoreState(object oldState)
        {
            Values.Clear();
            if (oldState != null)
            {
                foreach (KeyValuePair<string, SavedStateItem> pair in oldState.As<Dictionary<string, SavedStateItem>>())
                {
                    Values[pair.Key] = Ex.FromSavedItem(pair.Value);
                    AdoptChild(Values[pair.Key]);
                }
            }
            RaiseAllPropertiesChanged();
        }
        #endregion
    }
}

using System;

namespace landetro.NSM.Attributes
{
    /// <summary>
    /// Base of the text attributes of the check classes; Ex.FindDescription reads the text, the
    /// editors read it as the attribute's Description.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public abstract class TextAttribute : System.ComponentModel.DescriptionAttribute
    {
        protected TextAttribute(string text)
            : base(text)
        {
        }

        public string Text
        {
            get { return Description; }
        }

        /// <summary>
        /// The text shown for the class that carries the attribute.
        /// </summary>
        public string GetDescription(Type type)
        {
            return Ex.Translate(Description);
        }
    }

    /// <summary>
    /// The text shown for a member of an enumeration (combo boxes, the new check wizard's
    /// categories); without it the member's name is shown.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class FDAttribute : TextAttribute
    {
        public FDAttribute(string text) : base(text) { }

        public string GetDescription(Type enumType, System.Reflection.FieldInfo field)
        {
            return Ex.Translate(Description);
        }
    }

    /// <summary>
    /// Check title: the name the wizard and the lists show, and a new check's default name.
    /// </summary>
    public class CTAttribute : TextAttribute
    {
        public CTAttribute(string text) : base(text) { }
    }

    /// <summary>
    /// Check description.
    /// </summary>
    public class CDAttribute : TextAttribute
    {
        public CDAttribute(string text) : base(text) { }
    }

    /// <summary>
    /// Tab page caption of the properties editor.
    /// </summary>
    public class TPCAttribute : TextAttribute
    {
        public TPCAttribute(string text) : base(text) { }
    }

    /// <summary>
    /// Check help text.
    /// </summary>
    public class CHAttribute : TextAttribute
    {
        public CHAttribute(string text) : base(text) { }
    }

    /// <summary>
    /// The categories under which the new check wizard lists a check.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class CheckCategoryAttribute : Attribute
    {
        public CheckCategoryAttribute(params CheckCategories[] categories)
        {
            Categories = categories;
        }

        public CheckCategories[] Categories { get; private set; }
    }

    /// <summary>
    /// Base of the validation attributes of properties: Validate gives the error text of a value,
    /// null when it is valid.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class ValidationAttribute : Attribute
    {
        public abstract string Validate(object value);
    }

    public class NotNullOrWhiteSpaceAttribute : ValidationAttribute
    {
        public override string Validate(object value)
        {
            bool empty = value == null || (value is string && string.IsNullOrWhiteSpace((string)value));
            return empty ? Ex.Translate("This field cannot be empty") : null;
        }
    }

    public class MinimIntValueAttribute : ValidationAttribute
    {
        public MinimIntValueAttribute(long minimum)
        {
            Minimum = minimum;
        }

        public long Minimum { get; private set; }

        public override string Validate(object value)
        {
            if (value == null || Convert.ToInt64(value) >= Minimum)
                return null;
            return Ex.Translate("The value must be greater than or equal to {0}", Minimum);
        }
    }

    public class MaximIntValueAttribute : ValidationAttribute
    {
        public MaximIntValueAttribute(long maximum)
        {
            Maximum = maximum;
        }

        public long Maximum { get; private set; }

        public override string Validate(object value)
        {
            if (value == null || Convert.ToInt64(value) <= Maximum)
                return null;
            return Ex.Translate("The value must be less than or equal to {0}", Maximum);
        }
    }

    public class MinimDoubleValueAttribute : ValidationAttribute
    {
        public MinimDoubleValueAttribute(double minimum)
        {
            Minimum = minimum;
        }

        public double Minimum { get; private set; }

        public override string Validate(object value)
        {
            if (value == null || Convert.ToDouble(value) >= Minimum)
                return null;
            return Ex.Translate("The value must be greater than or equal to {0}", Minimum);
        }
    }
}

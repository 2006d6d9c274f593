/*
 * Static helpers. Two of them draw random numbers and uppercase or lowercase letter strings from
 * one shared Random. The third reports, as text, where a type lacks the DataContract or
 * Serializable attribute, or where its own read-write properties lack DataMember.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using landetro.NSM.Checks;
using System.Reflection;
using landetro.NSM.Properties;
using landetro.NSM.Attributes;
using landetro.NSM.Interfaces;

namespace landetro.NSM
{
    public static class Utils
    {
        /// <summary>
        /// One generator seeded from the tick count serves both random helpers. Random.Next treats
        /// max as exclusive, so RandomNumber(1, 6) returns 1 to 5.
        /// </summary>
        private static Random random = new Random(Environment.TickCount);
        public static int RandomNumber(int min, int max)
        {
            return random.Next(min, max);
        }


        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // NextDouble is in [0, 1), so 26 times it plus 65 floors to 65..90, the letters A
                // to Z.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLowerInvariant();
            return builder.ToString();
        }

        /// <summary>
        /// Returns an empty string when nothing is missing. Otherwise the text starts with the type
        /// name. A non-abstract type that lacks either class attribute adds the missing-contract
        /// line. Then the property names are listed on one indented line, each followed by a space.
        /// </summary>
        public static string VerifyDataContractMissing(Type type)
        {
            StringBuilder sb = new StringBuilder();
            bool found;
            object[] attrs;

            if (!type.IsAbstract)
            {
                found = true;
                attrs = type.GetCustomAttributes(typeof(System.Runtime.Serialization.DataContractAttribute), false);
                found = attrs.Length == 0 ? false : found;
                attrs = type.GetCustomAttributes(typeof(SerializableAttribute), false);
                found = attrs.Length == 0 ? false : found;
                if (!found)
                {
                    sb.AppendLine(type.Name);
                    sb.Append(" >>>>>>>> Missing DataContractAttribute");
                }
            }

            var noneFoundPropertyInfos = new System.Collections.Generic.List<PropertyInfo>();
            // GetProperties returns the public properties. Inherited, read-only, write-only,
            // NoDataMember-marked and DataMember-marked ones are skipped.
            foreach (var propertyInfo in type.GetProperties())
            {
                var pi = propertyInfo;
                if (pi.DeclaringType != type)
                    continue; //of a base class                

                if (!pi.CanRead || !pi.CanWrite)
                    continue;
                var noDataMember = pi.GetCustomAttribute<NoDataMemberAttribute>(false);
                if (noDataMember.Length > 0)
                    continue; //blocked
                attrs = pi.GetCustomAttributes(typeof(System.Runtime.Serialization.DataMemberAttribute), false);
                if (attrs.Length > 0)
                    continue;

                noneFoundPropertyInfos.Add(pi);
            }
            if (noneFoundPropertyInfos.Count == 0)
            {
                return sb.ToString();
            }
            // When the type-level check passed, the name line is still added so the property list
            // has a heading.
            if (sb.Length == 0)
            {
                sb.AppendLine(type.Name);
            }
            sb.AppendLine("** DataMemberAttribute missing");
            sb.Append("          ");
            foreach (var propertyInfo in noneFoundPropertyInfos)
            {
                var pi = propertyInfo;
                sb.Append(pi.Name + " ");
            }
            return sb.ToString();
        }

    }
}

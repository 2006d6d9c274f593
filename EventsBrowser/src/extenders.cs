using System.Collections.Generic;

namespace EventsBrowser
{
    static class Extenders
    {
        /// <summary>
        /// An extension method for the generic List.
        /// Joins the list elements with a ", " separator and encloses them in brackets (e.g. [a, b]).
        /// </summary>
        public static string Concat(this List<string> list)
        {
            string joined = string.Empty;
            foreach (string item in list)
            {
                // A separator is added only after non-blank text, so leading empty or whitespace
                // items get none: {"", "a"} gives "[a]". An empty list gives "[]".
                if (!string.IsNullOrWhiteSpace(joined))
                    joined += ", ";
                joined += item;
            }
            return "[" + joined + "]";
        }
    }
}

/*
 * Answers questions about command-line arguments of the form /name or /name:value. Names are
 * matched case-insensitively as a prefix of each argument. It also converts values to and from
 * Base64 of their UTF-8 bytes.
 */
using System;
using System.Text;

namespace CmdLineCommon
{
    public class Params
    {
        public Params(string[] parameters)
        {
            m_params = parameters;
        }

        public bool HasParameter(string name)
        {
            name = "/" + name + ":";
            foreach (String param in m_params)
            {
                if (param.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the prefix is checked, so asking for "Display" also matches "/DisplayProgress" and
        /// "/Display:x".
        /// </summary>
        public bool HasSimpleParam(string name)
        {
            name = "/" + name;
            foreach (String param in m_params)
            {
                if (param.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the zero-based position of the first argument starting with /name. For ["/a",
        /// "/b"] and name "b", the counter reaches 1 and the loop breaks.
        /// </summary>
        public int SimpleParamIndex(string name)
        {
            name = "/" + name;
            int ret = -1;
            foreach (String param in m_params)
            {
                ret += 1;
                if (param.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// For "/Mode:Full" and name "mode", the 6-character prefix "/mode:" is cut off and "Full"
        /// is returned. An absent parameter and an empty value both give an empty string.
        /// </summary>
        public string FetchParamValue(string name)
        {
            name = "/" + name + ":";
            foreach (String param in m_params)
            {
                if (param.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return param.Substring(name.Length, param.Length - name.Length);
                }
            }
            return "";
        }

        public string EncodeParam(string value)
        {
            return Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Reverses EncodeParam; input that is not valid Base64 makes Convert.FromBase64String
        /// throw a FormatException.
        /// </summary>
        public string DecodeParam(string value)
        {
            return UTF8Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        private string[] m_params;
    }
}

/*
 * Loads an XML template file and reads text properties from the Template element with ID Basic
 * under the root Templates element. XmlResolver is null, so external resources are not resolved. A
 * load error is logged, and every later GetProperty call then returns an empty string.
 */
using System;
using System.Xml;

namespace EventsBrowser.Data
{
    public class XMLParser
    {
        private XmlNode nodeMain;
        private XmlDocument doc;
         
        private String pathFile="";

        public XMLParser(String path)
        {
            try
            {
                pathFile = path;
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(pathFile);
                nodeMain = doc.SelectSingleNode("Templates/Template[@ID=\"Basic\"]");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
            LANDETROLog.LogInfo("Exiting...");
        }

        /// <summary>
        /// Returns the inner text of the first child element with this name, or an empty string
        /// when there is none.
        /// </summary>
        public String GetProperty(string name)
        {
            try {
                XmlNode node = nodeMain.SelectSingleNode(name);
                if (node == null)
                {
                    return "";
                }
                return node.InnerText;
            } catch (Exception e) {
                LANDETROLog.LogException(e);            
            }
            return "";
        }
    }
}

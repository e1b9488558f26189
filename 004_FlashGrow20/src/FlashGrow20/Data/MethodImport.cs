/*
 * Reads an XML file of exported methods and turns each method element into a Method through
 * MethodFiller_string_XMLNode, keeping file order.
 */
namespace FlashGrow20.Data
{
    using NewAppFG2;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    internal class MethodImport
    {
        public static List<Method> getMethods(string path) {
            List<Method> retVal = new List<Method>();
            StringReader reader = new StringReader(File.ReadAllText(path, System.Text.Encoding.UTF8));
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched during
            // loading.
            doc.XmlResolver = null;
            doc.Load(reader);
            // Uses the document's second top-level node as the container. Only its children named
            // method, in any letter case, are filled.
            XmlNodeList list = doc.ChildNodes[1].ChildNodes;
            foreach (XmlNode node in list) {
                if (node.Name.ToUpper() == "METHOD") {
                    using (MethodFiller_string_XMLNode filler = new MethodFiller_string_XMLNode()) {
                        retVal.Add(filler.fillMethod(node));
                    }
                }
            }
            return retVal;
        }
    }
}

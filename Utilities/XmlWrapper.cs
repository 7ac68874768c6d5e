/*
 * Appends a child element with the given name and text value under an existing element. The new
 * nodes come from the given document, so the parent must belong to that same document.
 */
#region

using System.Runtime.CompilerServices;
using System.Xml;

#endregion

namespace ElreVan.Utilities
{
    public class XmlWrapper
    {
        /// <summary>
        ///     Add an xml element with given name and value
        /// </summary>
        /// <param name="xmlDocument"> Xml document</param>
        /// <param name="xmlElement"> Xml element object</param>
        /// <param name="name"> element name</param>
        /// <param name="value"> element value</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddElement(XmlDocument xmlDocument, XmlElement xmlElement, string name, string value)
        {            
            var confXmlElement = xmlDocument.CreateElement(name);
            // As a text node, the value is escaped when the document is saved, so characters like
            // < or & stay plain text.
            var confXmlText = xmlDocument.CreateTextNode(value);
            confXmlElement.AppendChild(confXmlText);
            xmlElement.AppendChild(confXmlElement);
        }
    }
}

/*
 * Wraps one XmlDocument and edits it in place. It can create the declaration and root, add or
 * update child elements under an XPath match, remove nodes, and add, update or remove attributes
 * given as a NameValueCollection. The XPath methods look up nodes with SelectSingleNode or
 * SelectNodes and hand each match to the node or element methods, which do the attribute work.
 * Every public method reports success as a bool and turns any exception into false, so callers
 * never see the exception itself. All methods act on whatever document the xmlDoc property holds
 * at the time of the call.
 */
using System;
using System.Collections.Generic ;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Specialized;

namespace ActiveXLibrary
{
    /// <summary>
    /// XMLHelper 类
    /// </summary>
    public class XMLHelper
    {
        /// <summary>
        /// XmlDocument 对象
        /// </summary>
        XmlDocument m_XmlDoc;

        /// <summary>
        /// XmlDocument 对象
        /// </summary>
        public XmlDocument xmlDoc
        {
            get { return m_XmlDoc; }
            // Replacing the document here redirects every later call to the new one; a null value
            // makes calls that reach the document throw, and they report that as false.
            set { m_XmlDoc = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public XMLHelper()
        {
            // The helper starts with an empty document, so no XPath lookup can match until
            // CreateXmlDocument runs or another document is assigned through xmlDoc.
            xmlDoc = new XmlDocument();
        }

        #region Create a new XmlDocument.

        /// <summary>
        /// 创建一个新的 XmlDocument 节点。
        /// </summary>
        /// <param name="rootNodeName">根节点名称</param>
        /// <param name="version">The 'Version' part of the XmlDeclaration.</param>
        /// <param name="encoding">The 'Encoding' part of the XmlDeclaration.</param>
        /// <param name="standalone">The 'Standalone' part of the XmlDeclaration.</param>
        public bool CreateXmlDocument(string rootNodeName, string version, string encoding, string standalone)
        {
            try
            {
                // CreateXmlDeclaration checks its arguments: a version other than "1.0" or a
                // standalone value other than "yes", "no" or empty throws, and the method returns
                // false.
                XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration(version, encoding, standalone);

                //Create root element
                XmlNode root = xmlDoc.CreateElement(rootNodeName);

                //Append
                xmlDoc.AppendChild(xmldecl);
                // The declaration is appended before the root because XmlDocument accepts a
                // declaration only as its first node. A second call on the same document throws on
                // one of these appends and returns false.
                xmlDoc.AppendChild(root);
            }
            catch
            {
                return false;
            }
            return true; 
        }

        #endregion

        #region Create a element or attribute for a xpath.

        /// <summary>
        /// 为指定路径的节点,创建节点。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlNodeName">An element name.</param>
        /// <param name="innerText">InnerText.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateXmlNodeForXPath(string xpath, string xmlNodeName, string innerText, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Only the first node matching xpath receives the new element. An empty document
                // or no match returns false without changes.
                XmlNode node = xmlDoc.SelectSingleNode(xpath);
                if (node == null)
                {
                    return false;
                }
                // CreateElement throws for a name that is not a valid XML name, and the catch
                // turns that into false.
                XmlElement newElement = xmlDoc.CreateElement(xmlNodeName);
                newElement.InnerText = innerText;
                // Attributes are added while the element is still detached, so a failure here
                // leaves the document unchanged.
                if (!CreateAttributeForElement(newElement, xmlAttributeNameValues))
                {
                    return false;
                }
                // A new sibling is appended even when a child with the same name already exists,
                // unlike CreateOrUpdateXmlNodeForXPath, which reuses that child.
                node.AppendChild(newElement);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点,创建或更新节点。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlNodeName">An element name.</param>
        /// <param name="innerText">InnerText.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateOrUpdateXmlNodeForXPath(string xpath, string xmlNodeName, string innerText, NameValueCollection xmlAttributeNameValues)
        {
            // result records whether an existing child was found and updated, which decides after
            // the loop whether a new element is needed.
            bool result = false;
            try
            {
                XmlNode node = xmlDoc.SelectSingleNode(xpath);
                if (node == null) return false;
                // Only direct children of the first match are searched, and the loop stops at the
                // first child whose name fits.
                foreach (XmlNode sourceXmlNode in node.ChildNodes)
                {
                    // Names compare case-insensitively, so xmlNodeName "Item" updates an existing
                    // item child and leaves its original name unchanged.
                    if (sourceXmlNode.Name.ToLower() == xmlNodeName.ToLower())
                    {
                        // Setting InnerText replaces all child nodes of the matched element with
                        // one text node.
                        sourceXmlNode.InnerText = innerText;
                        // The existing child is updated through CreateOrUpdateAttributeForNode, so
                        // attributes it already has are overwritten with the new values.
                        if (!CreateOrUpdateAttributeForNode(sourceXmlNode, xmlAttributeNameValues)) return false;
                        result = true;
                        break;
                    }
                }
                if (!result)
                {
                    // No child matched, so the element is built as in CreateXmlNodeForXPath:
                    // attributes first, then it is appended last.
                    XmlElement newElement = xmlDoc.CreateElement(xmlNodeName);
                    newElement.InnerText = innerText;
                    if (!CreateAttributeForElement(newElement, xmlAttributeNameValues))
                    {
                        return false;
                    }
                    node.AppendChild(newElement);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Delete xpath node and attributte

        /// <summary>
        /// 删除指定路径的所有节点。
        /// </summary>
        /// <param name="xpath">XmlNode的XPath</param>
        /// <returns>Boolean</returns>
        public bool DeleteXmlNodeForXPath(string xpath)
        {
            try
            {
                // Every match is removed, wherever it is in the document; when nothing matches,
                // the method returns true.
                XmlNodeList nodeList = xmlDoc.SelectNodes(xpath);
                foreach (XmlNode node in nodeList)
                {
                    // ParentNode is null for attribute nodes and for the document node itself, so
                    // an XPath that selects those throws and the method returns false; nodes
                    // removed before that stay removed.
                    node.ParentNode.RemoveChild(node);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 从父节点中删除指定的节点。
        /// </summary>
        /// <param name="xmlNode">The indicated node.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteXmlNodeForNode(XmlNode xmlNode)
        {
            try
            {
                // A null node, or one with no parent such as a detached node, throws here and the
                // method returns false.
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 从父节点中删除指定的元素。
        /// </summary>
        /// <param name="xmlElement">The indicated element.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteXmlElementForXElement(XmlElement xmlElement)
        {
            try
            {
                // Works like DeleteXmlNodeForNode for callers holding an XmlElement; the root
                // element's parent is the document, so the root can be removed too.
                xmlElement.ParentNode.RemoveChild(xmlElement);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Create, Update or delete attribute for xpath of xmlAttributeNameValues's Item

        /// <summary>
        /// 为指定第一个路径的节点创建属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateAttributeForXPathFirst(string xpath, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Only the first match is changed. No match returns false, unlike
                // DeleteAttributeForXPathFirst, which treats it as success.
                XmlNode xmlNode = xmlDoc.SelectSingleNode(xpath);
                if (xmlNode == null) return false;
                return CreateAttributeForNode(xmlNode, xmlAttributeNameValues);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 为指定路径的节点创建属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateAttributeForXPath(string xpath, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Every match gets the same pairs, and the loop stops at the first failure;
                // earlier nodes keep the attributes already added, and no match returns true.
                XmlNodeList nodeList = xmlDoc.SelectNodes(xpath);
                foreach (XmlNode node in nodeList)
                {
                    if (!CreateAttributeForNode(node, xmlAttributeNameValues)) return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点创建属性。
        /// </summary>
        /// <param name="xmlNode">The indicated node.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateAttributeForNode(XmlNode xmlNode, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                if (xmlNode == null) return false;
                // A null node is an error, but a null collection means there is nothing to add, so
                // it counts as success.
                if (xmlAttributeNameValues == null) return true;
                // Keys are walked in the collection's order; a value added with a null name
                // appears under a null key.
                foreach (string key in xmlAttributeNameValues.Keys)
                {
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        // A blank or null key ends the loop instead of being skipped, so later
                        // keys are ignored and the method still returns true. With keys a, "" and
                        // b, only a is added.
                        break;
                    }
                    // XmlNode.Attributes is null for non-element nodes such as text, which throws
                    // here and makes the method return false.
                    if (xmlNode.Attributes[key] != null)
                    {
                        // Create-only: an existing attribute keeps its value, so adding id=2 to a
                        // node that has id="1" leaves id="1".
                        continue;
                    }
                    // The attribute is created by xmlDoc, so appending it to a node from another
                    // XmlDocument throws and returns false; attributes appended before that stay.
                    XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(key);
                    // The indexer joins several values stored under one key with commas, so
                    // Add("id","1") followed by Add("id","2") gives id="1,2".
                    xmlAttribute.Value = xmlAttributeNameValues[key];
                    xmlNode.Attributes.Append(xmlAttribute);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点创建属性。
        /// </summary>
        /// <param name="xmlElement">The indicated element.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateAttributeForElement(XmlElement xmlElement, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Follows the same steps and rules as CreateAttributeForNode, for callers holding
                // an XmlElement, whose Attributes collection is never null.
                if (xmlElement == null) return false;
                if (xmlAttributeNameValues == null) return true;
                foreach (string key in xmlAttributeNameValues.Keys)
                {
                    // As in CreateAttributeForNode, a blank key stops the loop and keys after it
                    // are not added.
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        break;
                    }
                    if (xmlElement.Attributes[key] != null)
                    {
                        // Existing attributes are left untouched here; the CreateOrUpdate methods
                        // are the ones that overwrite.
                        continue;
                    }
                    XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(key);
                    xmlAttribute.Value = xmlAttributeNameValues[key];
                    xmlElement.Attributes.Append(xmlAttribute);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定第一个路径的节点创建或更新属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateOrUpdateXmlAttributeForXPathFirst(string xpath, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Only the first match is changed, and no match returns false.
                XmlNode xmlNode = xmlDoc.SelectSingleNode(xpath);
                if (xmlNode == null) return false;
                if (!CreateOrUpdateAttributeForNode(xmlNode, xmlAttributeNameValues)) return false;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点创建或更新属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateOrUpdateXmlAttributeForXPath(string xpath, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Every match gets every pair, and the loop stops at the first failure; earlier
                // nodes keep their changes, and no match returns true.
                XmlNodeList nodeList = xmlDoc.SelectNodes(xpath);
                foreach (XmlNode node in nodeList)
                {
                    if (!CreateOrUpdateAttributeForNode(node, xmlAttributeNameValues)) return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点创建或更新属性。
        /// </summary>
        /// <param name="xmlNode">The indicated node.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateOrUpdateAttributeForNode(XmlNode xmlNode, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                if (xmlNode == null) return false;
                // A null collection means nothing to change and returns true, while a null node
                // returns false.
                if (xmlAttributeNameValues == null) return true;
                foreach (string key in xmlAttributeNameValues.Keys)
                {
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        // A blank key ends the loop, so pairs listed after it are neither added
                        // nor updated.
                        break;
                    }
                    // Missing attributes are added, and existing ones are overwritten in place, so
                    // id="1" given id=2 becomes id="2".
                    if (xmlNode.Attributes[key] == null)
                    {
                        XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(key);
                        xmlAttribute.Value = xmlAttributeNameValues[key];
                        // As in CreateAttributeForNode, the attribute comes from xmlDoc, so a node
                        // from another document makes this append throw and the method return
                        // false.
                        xmlNode.Attributes.Append(xmlAttribute);
                    }
                    else
                    {
                        xmlNode.Attributes[key].Value = xmlAttributeNameValues[key];
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点创建或更新属性。
        /// </summary>
        /// <param name="xmlElement">The indicated element.</param>
        /// <param name="xmlAttributeNameValues">xmlAttributeNameValues</param>
        /// <returns>是否成功.</returns>
        public bool CreateOrUpdateAttributeForElement(XmlElement xmlElement, NameValueCollection xmlAttributeNameValues)
        {
            try
            {
                // Follows the same steps and rules as CreateOrUpdateAttributeForNode, for callers
                // holding an XmlElement.
                if (xmlElement == null) return false;
                if (xmlAttributeNameValues == null) return true;
                foreach (string key in xmlAttributeNameValues.Keys)
                {
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        break;
                    }
                    if (xmlElement.Attributes[key] == null)
                    {
                        XmlAttribute xmlAttribute = xmlDoc.CreateAttribute(key);
                        xmlAttribute.Value = xmlAttributeNameValues[key];
                        xmlElement.Attributes.Append(xmlAttribute);
                    }
                    else
                    {
                        xmlElement.Attributes[key].Value = xmlAttributeNameValues[key];
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定第一个路径的节点删除属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeName">The indicated attribute.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteAttributeForXPathFirst(string xpath, string xmlAttributeName)
        {
            try
            {
                XmlNode node = xmlDoc.SelectSingleNode(xpath);
                // No match counts as success here. A match is typed XmlNode, so overload
                // resolution calls the XmlNode version of DeleteAttributeForElement.
                if (node != null && !DeleteAttributeForElement(node, xmlAttributeName)) return false;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点删除属性。
        /// </summary>
        /// <param name="xpath">The string that contains any XSL pattern.</param>
        /// <param name="xmlAttributeName">The indicated attribute.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteAttributeForXPath(string xpath, string xmlAttributeName)
        {
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes(xpath);
                foreach (XmlNode node in nodeList)
                {
                    // Each match is handled by the XmlNode overload because of its static type;
                    // the loop stops at the first failure, and no match returns true.
                    if (!DeleteAttributeForElement(node, xmlAttributeName)) return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点删除属性。
        /// </summary>
        /// <param name="xmlNode">The indicated node.</param>
        /// <param name="xmlAttributeName">The indicated attribute.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteAttributeForElement(XmlNode xmlNode, string xmlAttributeName)
        {
            try
            {
                if (xmlNode == null) return false;
                // Attributes is null for non-element nodes, which throws here and makes the method
                // return false.
                xmlNode.Attributes.Remove(xmlNode.Attributes[xmlAttributeName]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为指定路径的节点删除属性。
        /// </summary>
        /// <param name="xmlElement">The indicated element.</param>
        /// <param name="xmlAttributeName">The indicated attribute.</param>
        /// <returns>是否成功.</returns>
        public bool DeleteAttributeForElement(XmlElement xmlElement, string xmlAttributeName)
        {
            try
            {
                if (xmlElement == null) return false;
                // This overload is chosen when the caller's static type is XmlElement; the lookup
                // and removal match the XmlNode overload.
                xmlElement.Attributes.Remove(xmlElement.Attributes[xmlAttributeName]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}

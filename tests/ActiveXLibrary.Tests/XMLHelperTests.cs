/*
 * Checks XMLHelper's XPath-based editing on a small in-memory document by comparing the root's
 * OuterXml after each step. The tests pin down the helper's rules: a node is updated when its name
 * matches regardless of case, and created when nothing matches. An attribute the node already has
 * is kept by the create calls, and the First variants touch only the first node that matches. Text
 * is stored escaped, and an XPath that is malformed or matches nothing gives false and leaves the
 * document as it was.
 */
using System.Collections.Specialized;
using System.Xml;
using ActiveXLibrary;
using Xunit;

namespace ActiveXLibrary.Tests
{
    public class XMLHelperTests
    {
        static NameValueCollection Attributes(string name, string value)
        {
            // Builds a collection holding a single name and value.
            return new NameValueCollection { { name, value } };
        }

        [Fact]
        public void CreateThenAddUpdateAndDeleteNodesAndAttributesByXPath()
        {
            XMLHelper helper = new XMLHelper();
            Assert.True(helper.CreateXmlDocument("Uploads", "1.0", "utf-8", null));
            Assert.True(helper.CreateXmlNodeForXPath("/Uploads", "File", "a.txt", Attributes("id", "1")));
            Assert.Equal("<Uploads><File id=\"1\">a.txt</File></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);

            // The lowercase "file" still matches the existing File, so its text and id are
            // replaced and no second node is added.
            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "file", "b.txt", Attributes("id", "2")));
            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "Status", "Upload", null));
            // File already has an id, so id 3 is skipped and id 2 stays.
            Assert.True(helper.CreateAttributeForXPathFirst("/Uploads/File", Attributes("id", "3")));
            // The version without First applies to every node the XPath matches, so File and
            // Status both gain size.
            Assert.True(helper.CreateOrUpdateXmlAttributeForXPath("/Uploads/*", Attributes("size", "10")));
            Assert.Equal("<Uploads><File id=\"2\" size=\"10\">b.txt</File><Status size=\"10\">Upload</Status></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);

            Assert.True(helper.DeleteAttributeForXPath("/Uploads/File", "size"));
            Assert.True(helper.DeleteXmlNodeForXPath("/Uploads/Status"));
            Assert.Equal("<Uploads><File id=\"2\">b.txt</File></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);
        }

        [Fact]
        public void TextStaysTextAnExistingAttributeIsSkippedAndDeleteFirstTakesOneNode()
        {
            XMLHelper helper = new XMLHelper();
            helper.CreateXmlDocument("Uploads", "1.0", "utf-8", null);
            // The text is stored as text, so the < and & are escaped in the output and do not
            // become markup.
            Assert.True(helper.CreateXmlNodeForXPath("/Uploads", "File", "a<b & c", Attributes("id", "1")));
            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "Name", "x & y", Attributes("id", "2")));
            // Passing null attributes replaces only the text and keeps the id of 2 set just
            // before.
            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "Name", "<z>", null));
            NameValueCollection more = new NameValueCollection { { "id", "9" }, { "size", "10" } };
            // In each of these calls id already exists and is skipped, while size is added.
            Assert.True(helper.CreateAttributeForXPathFirst("/Uploads/File", more));
            Assert.True(helper.CreateAttributeForElement((XmlElement)helper.xmlDoc.SelectSingleNode("/Uploads/Name"), more));
            Assert.Equal("<Uploads><File id=\"1\" size=\"10\">a&lt;b &amp; c</File><Name id=\"2\" size=\"10\">&lt;z&gt;</Name></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);

            // Only the first match, File, loses size; Name keeps it.
            Assert.True(helper.DeleteAttributeForXPathFirst("/Uploads/*", "size"));
            Assert.Equal("<Uploads><File id=\"1\">a&lt;b &amp; c</File><Name id=\"2\" size=\"10\">&lt;z&gt;</Name></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);
        }

        [Fact]
        public void AnXPathThatFindsNothingGivesFalse()
        {
            XMLHelper helper = new XMLHelper();
            helper.CreateXmlDocument("Uploads", "1.0", "utf-8", null);
            Assert.False(helper.CreateXmlNodeForXPath("/Missing", "File", "", null));
            Assert.False(helper.CreateOrUpdateXmlNodeForXPath("/Missing", "File", "", null));
            Assert.False(helper.CreateAttributeForXPathFirst("/Missing", Attributes("id", "1")));
            Assert.False(helper.CreateOrUpdateXmlAttributeForXPathFirst("/Missing", Attributes("id", "1")));
            // A malformed XPath gives false instead of throwing an exception.
            Assert.False(helper.CreateXmlNodeForXPath("/Uploads[", "File", "", null));
            Assert.Equal("<Uploads />", helper.xmlDoc.DocumentElement.OuterXml);
        }
    }
}

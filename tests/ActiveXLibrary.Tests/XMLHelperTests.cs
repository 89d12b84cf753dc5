using System.Collections.Specialized;
using ActiveXLibrary;
using Xunit;

namespace ActiveXLibrary.Tests
{
    public class XMLHelperTests
    {
        static NameValueCollection Attributes(string name, string value)
        {
            return new NameValueCollection { { name, value } };
        }

        [Fact]
        public void CreateThenAddUpdateAndDeleteNodesAndAttributesByXPath()
        {
            XMLHelper helper = new XMLHelper();
            Assert.True(helper.CreateXmlDocument("Uploads", "1.0", "utf-8", null));
            Assert.True(helper.CreateXmlNodeForXPath("/Uploads", "File", "a.txt", Attributes("id", "1")));
            Assert.Equal("<Uploads><File id=\"1\">a.txt</File></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);

            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "file", "b.txt", Attributes("id", "2")));
            Assert.True(helper.CreateOrUpdateXmlNodeForXPath("/Uploads", "Status", "Upload", null));
            Assert.True(helper.CreateAttributeForXPathFirst("/Uploads/File", Attributes("id", "3")));
            Assert.True(helper.CreateOrUpdateXmlAttributeForXPath("/Uploads/*", Attributes("size", "10")));
            Assert.Equal("<Uploads><File id=\"2\" size=\"10\">b.txt</File><Status size=\"10\">Upload</Status></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);

            Assert.True(helper.DeleteAttributeForXPath("/Uploads/File", "size"));
            Assert.True(helper.DeleteXmlNodeForXPath("/Uploads/Status"));
            Assert.Equal("<Uploads><File id=\"2\">b.txt</File></Uploads>", helper.xmlDoc.DocumentElement.OuterXml);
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
            Assert.False(helper.CreateXmlNodeForXPath("/Uploads[", "File", "", null));
            Assert.Equal("<Uploads />", helper.xmlDoc.DocumentElement.OuterXml);
        }
    }
}

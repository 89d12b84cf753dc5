/*
 * Stand-in for the Microsoft.mshtml interop assembly (Internet Explorer's HTML document types),
 * which can't be had here. It holds only the members ActiveXUpload uses: the page's document, its
 * window and that window's execScript, and the document's Script object. The host that embeds the
 * control implements them.
 */
namespace mshtml
{
    public interface IHTMLDocument
    {
        object Script { get; }
    }

    public interface IHTMLDocument2 : IHTMLDocument
    {
        IHTMLWindow2 parentWindow { get; }
    }

    public interface IHTMLWindow2
    {
        object execScript(string code, string language);
    }
}

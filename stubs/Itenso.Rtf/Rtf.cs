// Replacement for the RTF converter library that ExtractOper uses, with only the types and members
// that it calls. The parser finds the root group of the RTF text, and the HTML conversion is handed
// on to RtfPipe.
namespace Itenso.Rtf
{
    public interface IRtfGroup
    {
        string Rtf { get; }
    }

    public interface IRtfDocument
    {
        string Rtf { get; }
    }

    public interface IRtfVisualImageAdapter
    {
    }

    // A root group, or the document made from it: both are held as their RTF text.
    internal class RtfText : IRtfGroup, IRtfDocument
    {
        public RtfText(string rtf)
        {
            Rtf = rtf;
        }

        public string Rtf { get; }
    }
}

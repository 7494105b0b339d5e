using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Itenso.Rtf.Converter.Html;

namespace PptExtract
{
    /// <summary>
    /// The RTF-to-HTML options used for the text of a shape. The text is converted without an
    /// output folder of its own and Extract exports pictures itself, so nothing is logged or saved
    /// and the converter's own defaults stay in force.
    /// </summary>
    public class ProgramSettings
    {
        public bool LogInterpreter { get; } = false;
        public string LogDirectory { get; } = "";
        public bool SaveImage { get; } = false;
        public string DestinationDirectory { get; } = "";
        public Color? ImageBackgroundColor { get; } = null;
        public bool ExtendedImageScale { get; } = false;
        public string CharacterSet { get; } = null;
        public string SourceFileNameWithoutExtension { get; } = "";
        public string ImagesPath { get; } = "";
        public bool ShowHiddenText { get; } = false;
        public bool UseNonBreakingSpaces { get; } = false;
        public RtfHtmlConvertScope ConvertScope { get; } = RtfHtmlConvertScope.None;
        public string StyleSheets { get; } = "";
        public bool ConvertVisualHyperlinks { get; } = false;
        public string VisualHyperlinkPattern { get; } = "";
        public string SpecialCharsRepresentation { get; } = null;
        public string ImageFileNamePattern { get; } = null;
        public ImageFormat ImageFormat { get; } = ImageFormat.Png;

        public string BuildDestinationFileName(string directory, string extension)
        {
            return Path.Combine(directory, SourceFileNameWithoutExtension + extension);
        }
    }
}

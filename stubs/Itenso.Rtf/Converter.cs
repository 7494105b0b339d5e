/*
 * The image types here drop every argument and save nothing, unlike the library's converters.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Itenso.Rtf.Converter.Image
{
    public class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        public RtfVisualImageAdapter(string fileNamePattern, ImageFormat imageFormat)
        {
        }
    }

    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(IRtfVisualImageAdapter imageAdapter)
        {
        }

        public string ImagesPath { get; set; }
        public Color? BackgroundColor { get; set; }
        public float ScaleExtension { get; set; }
    }

    public class RtfImageConverter
    {
        public RtfImageConverter(RtfImageConvertSettings settings)
        {
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        None,
        All
    }

    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings(IRtfVisualImageAdapter imageAdapter)
        {
        }

        public string CharacterSet { get; set; }
        public string Title { get; set; }
        public string ImagesPath { get; set; }
        public bool IsShowHiddenText { get; set; }
        public bool UseNonBreakingSpaces { get; set; }
        public RtfHtmlConvertScope ConvertScope { get; set; } = RtfHtmlConvertScope.All;
        public List<string> StyleSheetLinks { get; } = new List<string>();
        public bool ConvertVisualHyperlinks { get; set; }
        public string VisualHyperlinkPattern { get; set; }
        public string SpecialCharsRepresentation { get; set; }
    }

    public class RtfHtmlConverter
    {
        /// <summary>
        /// The settings are taken for the caller's form; RtfPipe makes the HTML with its own.
        /// </summary>
        public RtfHtmlConverter(IRtfDocument document, RtfHtmlConvertSettings settings)
        {
            this.document = document;
        }

        /// <summary>
        /// The library walks its interpreted document, but here the document's RTF text goes whole
        /// to RtfPipe.
        /// </summary>
        public string Convert()
        {
            return RtfPipe.Rtf.ToHtml(document.Rtf);
        }

        private readonly IRtfDocument document;
    }
}

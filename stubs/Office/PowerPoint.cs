// Stand-in for PowerPoint's interop types that ExtractOper uses. PowerPoint is the host program
// and implements these interfaces itself; nothing here implements them. On Windows the real
// interop assemblies replace this project.
using System.Collections;

using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Enum members here number from zero, unlike PowerPoint's own, whose values PowerPoint fixes.
    /// </summary>
    public enum PpSaveAsFileType
    {
        ppSaveAsOpenXMLPresentation
    }

    public enum PpShapeFormat
    {
        ppShapeFormatPNG
    }

    public enum PpExportMode
    {
        ppScaleToFit
    }

    public enum PpMediaType
    {
        ppMediaTypeMixed,
        ppMediaTypeOther,
        ppMediaTypeSound,
        ppMediaTypeMovie
    }

    public interface _Application
    {
        Presentations Presentations { get; }
        string Version { get; }
        void Quit();
    }

    /// <summary>
    /// Unlike the interop's, this Application has no COM class behind it, so it cannot be created
    /// with new.
    /// </summary>
    public interface Application : _Application
    {
    }

    public interface Presentations
    {
        /// <summary>
        /// These parameters, and those of SaveCopyAs and Export, are optional in the interop but
        /// required here.
        /// </summary>
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
        Presentation Open2007(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow, MsoTriState OpenAndRepair);
    }

    public interface Presentation
    {
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
        void Close();
    }

    public interface PageSetup
    {
        float SlideWidth { get; }
        float SlideHeight { get; }
    }

    public interface Slides
    {
        int Count { get; }
        Slide this[int Index] { get; }
    }

    public interface Slide
    {
        Shapes Shapes { get; }
        void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight);
    }

    public interface Shapes : IEnumerable
    {
        int Count { get; }
        ShapeRange Range(object Index);
    }

    public interface ShapeRange
    {
        void Delete();
    }

    public interface Shape
    {
        float Top { get; }
        float Left { get; }
        float Width { get; }
        float Height { get; }
        int ZOrderPosition { get; }
        MsoShapeType Type { get; }
        MsoAutoShapeType AutoShapeType { get; }
        MsoTriState HasTextFrame { get; }
        string Name { get; }
        PpMediaType MediaType { get; }
        LinkFormat LinkFormat { get; }
        TextFrame TextFrame { get; }
        FillFormat Fill { get; }
    }

    public interface LinkFormat
    {
        string SourceFullName { get; }
    }

    public interface TextFrame
    {
        TextRange TextRange { get; }
    }

    public interface TextRange
    {
        void Copy();
    }

    public interface FillFormat
    {
        float Transparency { get; }
        ColorFormat ForeColor { get; }
    }

    public interface ColorFormat
    {
        int RGB { get; }
    }
}

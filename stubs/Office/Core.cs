// Stand-in for the Office core interop types that ExtractOper uses, so that the project builds
// where Office is not installed. On Windows the real interop assemblies replace this project.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoTrue,
        msoCTrue,
        msoTriStateMixed
    }

    public enum MsoShapeType
    {
        msoAutoShape,
        msoCallout,
        msoCanvas,
        msoChart,
        msoComment,
        msoDiagram,
        msoEmbeddedOLEObject,
        msoFormControl,
        msoFreeform,
        msoGroup,
        msoInk,
        msoInkComment,
        msoLine,
        msoLinkedOLEObject,
        msoLinkedPicture,
        msoMedia,
        msoOLEControlObject,
        msoPicture,
        msoPlaceholder,
        msoScriptAnchor,
        msoShapeTypeMixed,
        msoSlicer,
        msoSmartArt,
        msoTable,
        msoTextBox,
        msoTextEffect
    }

    public enum MsoAutoShapeType
    {
        msoShapeRectangle
    }
}

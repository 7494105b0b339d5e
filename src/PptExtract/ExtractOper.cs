/*
 * Drives a COM instance of PowerPoint to turn a presentation into per-slide pieces: PNG images for
 * most shapes, HTML for text, file paths for linked audio and video, and one background image for
 * each slide. Open starts the application, accepts only versions 12.0 to 16.0, and copies the
 * source into the temp folder as a .pptx. A binary .ppt is converted first when possible. Open
 * then opens that copy, stores the slide size in screen pixels and sets the open flag. Info and
 * Extract need that flag and return JSON strings with a numeric "code". Close quits PowerPoint and
 * deletes the temp copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using System.Reflection;

using log4net;
using log4net.Core;
using log4net.Filter;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using log4net.Appender;

using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;

using Ionic.Zip;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace PptExtract
{
    /// <summary>
    /// Holds the state of one opened presentation at a time. Public int methods report failure as
    /// negative numbers, while the JSON methods use ErrorCode values.
    /// </summary>
    public class ExtractOper : IOper
    {
        /// <summary>
        /// Reads the horizontal resolution of the screen through a Graphics built on the desktop
        /// window handle, for example 96 at default scaling. Each call creates and disposes its own
        /// Graphics.
        /// </summary>
        public float DpiX()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX;
            }
        }
        /// <summary>
        /// Vertical counterpart of DpiX. It is used with DpiX to turn point sizes into pixels.
        /// </summary>
        public float DpiY()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiY;
            }
        }
        /// <summary>
        /// Returns 0 on success, -1 without an application instance, -2 when PowerPoint cannot open
        /// the source, and -3 when no output file exists after the save.
        /// </summary>
        private int SavePptAsPptx(string pptPath, string pptxPath)
        {
            // PowerPoint runs as a single instance, so the conversion uses the one that Open
            // started and leaves it running for Open to go on with.
            if (_pptApp == null)
            {
                log.Error("Can't call PowerPoint COM module when convert ppt to pptx");
                return -1;
            }
            Microsoft.Office.Interop.PowerPoint.Presentation presentation;
            try
            {
                // Opens the source read-only, titled, and without a window.
                presentation = _pptApp.Presentations.Open(pptPath, MsoTriState.msoCTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
            }
            catch (COMException e)
            {
                log.Error("Can't open ppt: " + pptPath + " err: " + e.ToString());
                return -2;
            }

            // An old file at the target path is deleted first, so that the existence check after
            // the save reflects this conversion only.
            if (File.Exists(pptxPath))
            {
                File.Delete(pptxPath);
            }
            // The copy is saved as Open XML. Close follows whether or not the save succeeded.
            // Any exception from the save is not caught here.
            presentation.SaveCopyAs(pptxPath, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation, MsoTriState.msoTriStateMixed);
            presentation.Close();
            // Success is judged only by the output file existing, not by any result from
            // SaveCopyAs.
            if (!File.Exists(pptxPath))
            {
                log.Error("conver ppt to pptx from " + pptPath + " to " + pptxPath + " error");
                return -3;
            }
            return 0;
        }
        /// <summary>
        /// Extracts the archive entry whose name equals fileName exactly into dstDir, without its
        /// folder path. Returns 0 when at least one entry matched, -1 when Open set no zip copy, -2
        /// when the archive cannot be read, and -3 when nothing matched.
        /// </summary>
        private int GetFileFromZip(string fileName, string dstDir)
        {
            if (_zipPath.Equals(""))
            {
                return -1;
            }
            int ret = -3;

            // The archive is read on first use and kept open in _zip until Close disposes it.
            if (_zip == null)
            {
                try
                {
                    _zip = ZipFile.Read(_zipPath);
                }
                catch (Exception e)
                {
                    log.Error("Can't read zip file: " + _zipPath + " err: " + e.ToString());
                    return -2;
                }
            }
            foreach (ZipEntry zip_file in _zip)
            {
                // The archive's own setting is saved, forced on for this entry and restored after
                // it, so the entry lands directly in dstDir and the flag keeps its earlier value
                // afterwards.
                bool temp_flattenFolders = _zip.FlattenFoldersOnExtract;

                _zip.FlattenFoldersOnExtract = true;
                // The comparison is case-sensitive against the entry's full path inside the
                // archive. If several entries match, each is extracted, and later ones overwrite
                // earlier ones with the same file name.
                if (zip_file.FileName == fileName)
                {
                    zip_file.Extract(dstDir, ExtractExistingFileAction.OverwriteSilently);
                    ret = 0;
                }

                _zip.FlattenFoldersOnExtract = temp_flattenFolders;
            }

            return ret;
        }

        /// <summary>
        /// Values sent as "code" in the JSON results. Errors count up from 1000: ERR_OPEN is 1001,
        /// ERR_SLIDENO 1002 and ERR_CREATEDIR 1003.
        /// </summary>
        public enum ErrorCode
        {
            SUCCESS = 0,
            ERR_MEMORY = 1000,
            ERR_OPEN,
            ERR_SLIDENO,
            ERR_CREATEDIR
        }

        /// <summary>
        /// Maps a shape type to its enum member name for the "shapeType" field of Extract's output.
        /// Values not listed give "unknown type".
        /// </summary>
        string GetShapeTypeName(MsoShapeType shpType)
        {
            switch (shpType)
            {
                case MsoShapeType.msoAutoShape:
                    return "msoAutoShape";
                case MsoShapeType.msoCallout:
                    return "msoCallout";
                case MsoShapeType.msoCanvas:
                    return "msoCanvas";
                case MsoShapeType.msoChart:
                    return "msoChart";
                case MsoShapeType.msoComment:
                    return "msoComment";
                case MsoShapeType.msoDiagram:
                    return "msoDiagram";
                case MsoShapeType.msoEmbeddedOLEObject:
                    return "msoEmbeddedOLEObject";
                case MsoShapeType.msoFormControl:
                    return "msoFormControl";
                case MsoShapeType.msoFreeform:
                    return "msoFreeform";
                case MsoShapeType.msoGroup:
                    return "msoGroup";
                case MsoShapeType.msoInk:
                    return "msoInk";
                case MsoShapeType.msoInkComment:
                    return "msoInkComment";
                case MsoShapeType.msoLine:
                    return "msoLine";
                case MsoShapeType.msoLinkedOLEObject:
                    return "msoLinkedOLEObject";
                case MsoShapeType.msoLinkedPicture:
                    return "msoLinkedPicture";
                case MsoShapeType.msoMedia:
                    return "msoMedia";
                case MsoShapeType.msoOLEControlObject:
                    return "msoOLEControlObject";
                case MsoShapeType.msoPicture:
                    return "msoPicture";
                case MsoShapeType.msoPlaceholder:
                    return "msoPlaceholder";
                case MsoShapeType.msoScriptAnchor:
                    return "msoScriptAnchor";
                case MsoShapeType.msoShapeTypeMixed:
                    return "msoShapeTypeMixed";
                case MsoShapeType.msoSlicer:
                    return "msoSlicer";
                case MsoShapeType.msoSmartArt:
                    return "msoSmartArt";
                case MsoShapeType.msoTable:
                    return "msoTable";
                case MsoShapeType.msoTextBox:
                    return "msoTextBox";
                case MsoShapeType.msoTextEffect:
                    return "msoTextEffect";
                default:
                    return "unknown type";
            }
        }

        /// <summary>
        /// Makes a shape name usable inside a file name by replacing each character that the
        /// platform forbids in file names with '_'. For example "A:B" becomes "A_B". Null gives an
        /// empty string, and the length never changes.
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            if (name == null)
            {
                return "";
            }
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// First step of RtfToHtml. It builds the RTF group tree and returns null, after logging
        /// the whole input, if parsing throws.
        /// </summary>
        private IRtfGroup ParseRtf(string sRtf)
        {
            try
            {
                RtfParserListenerStructureBuilder structureBuilder = new Itenso.Rtf.Parser.RtfParserListenerStructureBuilder();
                RtfParser parser = new RtfParser(structureBuilder);
                // Anything after the closing brace of the root group is skipped instead of being
                // parsed.
                parser.IgnoreContentAfterRootGroup = true;
                parser.Parse(new RtfSource(sRtf));

                return structureBuilder.StructureRoot;
            }
            catch (Exception exc)
            {
                log.Error("Parse Rtf " + sRtf + " error: " + exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns null on any failure. The file logger is disposed on every path.
        /// </summary>
        private IRtfDocument InterpretRtf(IRtfGroup rtfStructure, IRtfVisualImageAdapter imageAdapter)
        {
            RtfInterpreterListenerFileLogger fileLogger = null;

            try
            {
                // An interpreter log file is written only when the settings ask for it. Its name
                // comes from the settings' log directory.
                if (settings.LogInterpreter)
                {
                    string logDestinationFile = settings.BuildDestinationFileName(settings.LogDirectory, ".interpreter.log");
                    fileLogger = new RtfInterpreterListenerFileLogger(logDestinationFile);
                }

                RtfImageConverter imageConverter = null;
                // Images embedded in the RTF are written out only when SaveImage is set. Without
                // it, a null converter is passed to BuildDoc.
                if (settings.SaveImage)
                {
                    RtfImageConvertSettings imageSettings = new RtfImageConvertSettings(imageAdapter);
                    imageSettings.ImagesPath = settings.DestinationDirectory;
                    imageSettings.BackgroundColor = settings.ImageBackgroundColor;

                    // ScaleExtension is set to 0.5 only when the settings ask for extended
                    // scaling. Otherwise it keeps its default.
                    if (settings.ExtendedImageScale)
                    {
                        imageSettings.ScaleExtension = 0.5f;
                    }
                    imageConverter = new RtfImageConverter(imageSettings);
                }

                return RtfInterpreterTool.BuildDoc(rtfStructure, fileLogger, imageConverter);
            }
            catch (Exception exc)
            {
                log.Error("error while interpreting rtf: " + exc.Message);
                return null;
            }
            finally
            {
                if (fileLogger != null)
                {
                    fileLogger.Dispose();
                }
            }
        }

        /// <summary>
        /// Last step of RtfToHtml. It copies the program settings into the HTML converter settings
        /// and returns the HTML, or null after logging if conversion throws.
        /// </summary>
        private string ConvertHtml(IRtfDocument rtfDocument, IRtfVisualImageAdapter imageAdapter)
        {
            try
            {
                RtfHtmlConvertSettings htmlSettings = new RtfHtmlConvertSettings(imageAdapter);
                // CharacterSet and ConvertScope are copied only when set, so the converter's
                // defaults stay in force otherwise.
                if (settings.CharacterSet != null)
                {
                    htmlSettings.CharacterSet = settings.CharacterSet;
                }
                htmlSettings.Title = settings.SourceFileNameWithoutExtension;
                htmlSettings.ImagesPath = settings.ImagesPath;
                htmlSettings.IsShowHiddenText = settings.ShowHiddenText;
                htmlSettings.UseNonBreakingSpaces = settings.UseNonBreakingSpaces;
                if (settings.ConvertScope != RtfHtmlConvertScope.None)
                {
                    htmlSettings.ConvertScope = settings.ConvertScope;
                }
                // StyleSheets is a comma-separated list. For example "a.css,b.css" adds two
                // stylesheet links. The parts are not trimmed.
                if (!string.IsNullOrEmpty(settings.StyleSheets))
                {
                    string[] styleSheetLinks = settings.StyleSheets.Split(',');
                    htmlSettings.StyleSheetLinks.AddRange(styleSheetLinks);
                }
                htmlSettings.ConvertVisualHyperlinks = settings.ConvertVisualHyperlinks;
                if (!string.IsNullOrEmpty(settings.VisualHyperlinkPattern))
                {
                    htmlSettings.VisualHyperlinkPattern = settings.VisualHyperlinkPattern;
                }

                htmlSettings.SpecialCharsRepresentation = settings.SpecialCharsRepresentation;

                RtfHtmlConverter htmlConverter = new RtfHtmlConverter(rtfDocument, htmlSettings);
                return htmlConverter.Convert();
            }
            catch (Exception exc)
            {
                log.Error("error while converting to html: " + exc.Message);
                return null;
            }
        }

        /// <summary>
        /// Chains parse, interpret and convert, and returns null as soon as any step fails. The
        /// same image adapter goes to both the interpret and the convert step, so both name images
        /// by one pattern and format.
        /// </summary>
        private string RtfToHtml(string sRtf)
        {
            IRtfGroup rtfStructure = ParseRtf(sRtf);
            if (rtfStructure == null)
            {
                return null;
            }
            RtfVisualImageAdapter imageAdapter = new RtfVisualImageAdapter(settings.ImageFileNamePattern, settings.ImageFormat);
            IRtfDocument rtfDocument = InterpretRtf(rtfStructure, imageAdapter);
            if (rtfDocument == null)
            {
                return null;
            }
            return ConvertHtml(rtfDocument, imageAdapter);
        }

        /// <summary>
        /// Must run before Info, Extract or Close. It returns 0 on success, -1 when the application
        /// cannot be created or the file is missing, -2 for an unsupported version, and -3 when the
        /// copy cannot be opened. A missing file returns while PowerPoint is still running, so
        /// Close is still needed to quit it.
        /// </summary>
        public int Open(string filePath)
        {
            // Creates the COM object registered under this class id and casts it to the PowerPoint
            // application interface.
            _pptApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));

            if (_pptApp == null)
            {
                log.Error("Can't call PowerPoint COM module when convert ppt to pptx");
                return -1;
            }

            string version = _pptApp.Version;
            log.Info("PowerPoint version: " + version);

            // Only versions 12.0, 14.0, 15.0 and 16.0 go on. Any other string, including the
            // listed older ones and any unlisted value, quits the application and clears _pptApp.
            switch (version)
            {
                case "12.0":
                case "14.0":
                case "15.0":
                case "16.0":
                    break;
                case "8.0":
                case "9.0":
                case "10.0":
                case "11.0":
                default:
                    {
                        log.Info("Low PowerPoint version, we can't support it");
                        _pptApp.Quit();
                        _pptApp = null;
                        return -2;
                    }
            }

            if (!File.Exists(filePath))
            {
                log.Warn("Can't open file: " + filePath);
                return -1;
            }
            _filePath = filePath;
            
            // All working copies live in the user's temp folder, named after the source file's
            // base name. A source "deck.ppt" therefore gives "deck.pptx" and later "deck.zip"
            // there.
            _tmpPath = System.IO.Path.GetTempPath();
            log.Info("Temp path: " + _tmpPath);
            string fileExtension = System.IO.Path.GetExtension(filePath);
            string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);

            // Stays true when the working copy is in Open XML form. It is cleared only when a .ppt
            // cannot be converted, and it then decides whether a zip copy is made.
            _pptxFlag = true;
            _pptxPath = _tmpPath + "\\" + fileNameWithoutExtension + ".pptx";

            if (File.Exists(_pptxPath))
            {
                File.Delete(_pptxPath);
            }
            
            // The extension test ignores case, so ".PPT" is converted too. If conversion fails,
            // the binary file is copied under the .pptx name and opened as it is.
            if (fileExtension.Equals(".ppt", StringComparison.OrdinalIgnoreCase))
            {
                if (SavePptAsPptx(filePath, _pptxPath) != 0)
                {
                    File.Copy(_filePath, _pptxPath);
                    _pptxFlag = false;
                }
            }
            else
            {
                File.Copy(_filePath, _pptxPath);
            }

            // Version 12.0 is opened through Open2007, and every later accepted version through
            // Open. Both open the temp copy read-only and without a window.
            try
            {
                if (version.Equals("12.0"))
                {
                    _presentation = _pptApp.Presentations.Open2007(_pptxPath, MsoTriState.msoCTrue, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }
                else
                {
                    _presentation = _pptApp.Presentations.Open(_pptxPath, MsoTriState.msoCTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }

            }
            catch (COMException e)
            {
                log.Error("Can't open ppt: " + _pptxPath + " err: " + e.ToString());
                _pptApp.Quit();
                _pptApp = null;
                return -3;
            }
            // The slides collection is kept so that Info and Extract can check slide numbers
            // against its Count.
            _slides = _presentation.Slides;

            log.Info("Device DpiX: " + DpiX());
            log.Info("Device DpiY: " + DpiY());

            PageSetup pageSetup = _presentation.PageSetup;
            // Slide sizes are in points, 72 to the inch, and are scaled by the screen DPI and
            // truncated. For example, 720 points at 96 DPI gives 720 / 72 * 96 = 960 pixels. These
            // values are also the size of every exported image.
            _slideWidth = (int)(pageSetup.SlideWidth / 72 * DpiX());
            _slideHeight = (int)(pageSetup.SlideHeight / 72 * DpiY());

            // Only an Open XML copy is a zip archive, so only then is it copied under a .zip name
            // for GetFileFromZip. An empty _zipPath marks that no archive is available.
            if (_pptxFlag)
            {
                _zipPath = _tmpPath + "\\" + fileNameWithoutExtension + ".zip";
                try
                {
                    if (File.Exists(_zipPath))
                    {
                        File.Delete(_zipPath);
                    }
                    File.Copy(_pptxPath, _zipPath);
                }
                catch (Exception e)
                {
                    log.Error("Copy file error from " + filePath + " to " + _zipPath + " err: " + e.ToString());
                    _zipPath = "";
                }
            }
            else
            {
                _zipPath = "";
            }
            // Set only after every step above has succeeded. Info and Extract refuse to work
            // without it.
            _openFlag = true;

            return 0;
        }

        /// <summary>
        /// Returns compact JSON with "code", the slide "count" and the slide "width" and "height"
        /// in pixels, or just {"code":1001} when Open has not succeeded.
        /// </summary>
        public string Info()
        {
            if (!_openFlag)
            {
                log.Warn("Not open PPT rightly yet");
                return "{\"code\":" + (int)ErrorCode.ERR_OPEN + "}";
            }

            JObject obj = new JObject();
            if (obj == null)
            {
                log.Warn("Can't alloc JObject");
                return "{\"code\":" + (int)ErrorCode.ERR_MEMORY + "}";
            }
            // The count comes from the live slides collection, so it reflects the presentation at
            // the moment of the call.
            obj.Add("code", (int)ErrorCode.SUCCESS);
            obj.Add("count", _slides.Count);
            obj.Add("width", _slideWidth);
            obj.Add("height", _slideHeight);

            string strOut = obj.ToString(Formatting.None);

            log.Info("Info: " + strOut);

            return strOut;
        }

        /// <summary>
        /// Exports one slide, numbered from 1, into dstDir and returns indented JSON with "code", a
        /// "shapes" array and a "bkGround" image path. The slide's shapes are deleted from the open
        /// copy at the end, so a second call for the same slide before the next Open returns no
        /// shapes.
        /// </summary>
        public string Extract(int slideNo, string dstDir)
        {
            if (!_openFlag)
            {
                log.Warn("Not open PPT rightly yet");
                return "{\"code\":" + (int)ErrorCode.ERR_OPEN + "}";
            }

            // Valid numbers run from 1 to Count. For a 10-slide deck, 0 and 11 both return code
            // 1002.
            if (slideNo <= 0 || slideNo > _slides.Count)
            {
                log.Warn("Parameter slideNo overflow error, right range: 1 -- " + _slides.Count);
                return "{\"code\":" + (int)ErrorCode.ERR_SLIDENO + "}";
            }

            // A missing destination folder is created, including any missing parent folders. Only
            // a failure to create it returns code 1003.
            if (!Directory.Exists(dstDir))
            {
                try
                {
                    Directory.CreateDirectory(dstDir);
                }
                catch (Exception e)
                {
                    log.Warn("Create directory " + dstDir + " error: " + e.ToString());
                    return "{\"code\":" + (int)ErrorCode.ERR_CREATEDIR + "}";
                }
            }

            JArray shapes = new JArray();
            if (shapes != null)
            {
                // Pixels per point on each axis. At 96 DPI this is 1.333, so a shape at Left 36
                // points gets left 48.
                float dpiX = DpiX() / 72;
                float dpiY = DpiY() / 72;

                Shapes subShapes = _slides[slideNo].Shapes;
                foreach (Microsoft.Office.Interop.PowerPoint.Shape shp in subShapes)
                {
                    int top, left, width, height;
                    // Positions and sizes are truncated to whole pixels, in the same unit as the
                    // slide size from Info.
                    top = (int)(shp.Top * dpiY);
                    left = (int)(shp.Left * dpiX);
                    width = (int)(shp.Width * dpiX);
                    height = (int)(shp.Height * dpiY);

                    JObject position = new JObject(
                        new JProperty("top", top),
                        new JProperty("left", left),
                        new JProperty("width", width),
                        new JProperty("height", height),
                        new JProperty("zOrder", shp.ZOrderPosition));

                    if (position == null)
                        continue;

                    // Decides how each shape is reported. Most types become a PNG, placeholders
                    // and text boxes with text become HTML, sound and movie media become a file
                    // path, and any other type is only logged.
                    MsoShapeType shpType = shp.Type;
                    switch (shpType)
                    {
                        case Microsoft.Office.Core.MsoShapeType.msoAutoShape:
                            {
                                // Only a rectangle that has a text frame is treated as text, by
                                // jumping to the placeholder case. Every other autoshape is
                                // exported as an image through the chart case.
                                if (shp.AutoShapeType != MsoAutoShapeType.msoShapeRectangle || shp.HasTextFrame != MsoTriState.msoTrue)
                                {
                                    goto case Microsoft.Office.Core.MsoShapeType.msoChart;
                                }
                            }
                            goto case Microsoft.Office.Core.MsoShapeType.msoPlaceholder;

                        case MsoShapeType.msoShapeTypeMixed:
                        case MsoShapeType.msoCallout:
                        case MsoShapeType.msoChart:
                        case MsoShapeType.msoComment:
                        case MsoShapeType.msoFreeform:
                        case MsoShapeType.msoGroup:
                        case MsoShapeType.msoEmbeddedOLEObject:
                        case MsoShapeType.msoFormControl:
                        case MsoShapeType.msoLine:
                        case MsoShapeType.msoLinkedOLEObject:
                        case MsoShapeType.msoLinkedPicture:
                        case MsoShapeType.msoOLEControlObject:
                        case MsoShapeType.msoTextEffect:
                        case MsoShapeType.msoScriptAnchor:
                        case MsoShapeType.msoTable:
                        case MsoShapeType.msoCanvas:
                        case MsoShapeType.msoDiagram:
                        case MsoShapeType.msoInk:
                        case MsoShapeType.msoInkComment:
                        case MsoShapeType.msoSmartArt:
                        case MsoShapeType.msoSlicer:
                        case MsoShapeType.msoPicture:
                            {
                                // The image name is slide number, z-order position and the cleaned
                                // shape name. For example, slide 3, z-order 2 and name "Picture 4"
                                // give "3_2_Picture 4.png".
                                string imgPath = dstDir + "\\" + slideNo + "_" + shp.ZOrderPosition + "_" + ToFileNamePart(shp.Name) + ".png";
                                object[] oParams = new object[5];
                                oParams[0] = imgPath;
                                oParams[1] = PpShapeFormat.ppShapeFormatPNG;
                                oParams[2] = _slideWidth;
                                oParams[3] = _slideHeight;
                                oParams[4] = PpExportMode.ppScaleToFit;

                                if (oParams == null)
                                    continue;

                                // Export is called through late binding with a PNG format and the
                                // whole slide size in pixels. Export is not called directly on the
                                // interop type here. The file name is built from the slide number,
                                // the shape's z-order position, which no other shape on the slide
                                // shares, and the shape name.
                                shp.GetType().InvokeMember("Export", BindingFlags.InvokeMethod, null, shp, oParams);

                                JObject item = new JObject(new JProperty("path", imgPath));

                                JObject shape = new JObject(
                                    new JProperty("type", "picture"),
                                    new JProperty("shapeType", GetShapeTypeName(shpType)),
                                    new JProperty("name", shp.Name),
                                    new JProperty("position", position),
                                    new JProperty("picture", item));

                                if (shape == null)
                                    continue;

                                shapes.Add(shape);

                                break;
                            }
                        // Movies are reported as "video" and sounds as "audio". Mixed, other and
                        // unknown media types are skipped with a warning.
                        case MsoShapeType.msoMedia:
                            {
                                string type = "";
                                switch (shp.MediaType)
                                {
                                    case PpMediaType.ppMediaTypeMovie:
                                        type = "video";
                                        break;
                                    case PpMediaType.ppMediaTypeSound:
                                        type = "audio";
                                        break;
                                    case PpMediaType.ppMediaTypeMixed:
                                    case PpMediaType.ppMediaTypeOther:
                                    default:
                                        break;
                                }
                                if (type.Equals(""))
                                {
                                    log.Warn("ppMediaType " + shp.MediaType + " now not supported");
                                    continue;
                                }

                                // Reading LinkFormat can throw for media that is not linked. That
                                // error is swallowed, and the shape is then skipped below.
                                LinkFormat link = null;
                                try
                                {
                                    link = shp.LinkFormat;
                                }
                                catch (COMException)
                                {

                                }
                                string path = "";

                                // The source path is reported only if the linked file exists on
                                // disk. Nothing is copied into dstDir.
                                if (link != null && File.Exists(link.SourceFullName))
                                {
                                    path = link.SourceFullName;

                                }
                                else
                                {
                                    log.Warn("Extract media file error");
                                    continue;
                                }

                                JObject content = new JObject(new JProperty("path", path));

                                // The nested object's key is the media type itself, so the output
                                // reads either "video":{"path":...} or "audio":{"path":...}.
                                JObject media = new JObject(
                                    new JProperty("type", type),
                                    new JProperty("shapeType", GetShapeTypeName(shpType)),
                                    new JProperty("name", shp.Name),
                                    new JProperty("position", position),
                                    new JProperty(type, content));

                                if (media == null)
                                    continue;

                                shapes.Add(media);
                                
                                break;
                            }
                        case MsoShapeType.msoPlaceholder:
                        case MsoShapeType.msoTextBox:
                            {
                                // A placeholder or text box without a text frame, such as a
                                // picture placeholder, is exported as an image instead.
                                if (shp.HasTextFrame == MsoTriState.msoFalse)
                                {
                                    goto case MsoShapeType.msoChart;
                                }

                                // The text is passed through the system clipboard: PowerPoint
                                // copies the range, and the RTF form is read back. This overwrites
                                // the clipboard, and the Windows Forms clipboard calls need an STA
                                // thread.
                                shp.TextFrame.TextRange.Copy();

                                string textRtf = Clipboard.GetText(TextDataFormat.Rtf);
                                // RtfToHtml returns null when any stage fails, in which case the
                                // "text" value in the output is null.
                                string textHtml = RtfToHtml(textRtf);

                                JObject text = new JObject();
                                if (text == null)
                                    continue;
                                text.Add("text", textHtml);

                                // Only rectangle autoshapes that reach this case get a fill color.
                                // Placeholders and text boxes never do.
                                if (shpType == MsoShapeType.msoAutoShape)
                                {
                                    try
                                    {
                                        Microsoft.Office.Interop.PowerPoint.FillFormat fill = shp.Fill;

                                        float transparent = fill.Transparency;
                                        // A fill counts as present only when it is essentially
                                        // opaque. Its color is written as the integer RGB value
                                        // PowerPoint reports. If reading the fill throws, the
                                        // color is left out.
                                        if (transparent < 0.01)  //fill color exists
                                        {
                                            text.Add("fillColor", fill.ForeColor.RGB);
                                        }
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }

                                JObject textShape = new JObject(
                                    new JProperty("type", "text"),
                                    new JProperty("shapeType", GetShapeTypeName(shpType)),
                                    new JProperty("name", shp.Name),
                                    new JProperty("position", position),
                                    new JProperty("text", text));

                                if (textShape == null)
                                    continue;

                                shapes.Add(textShape);
                                break;
                            }
                        // Types not listed above, and any unknown value, add nothing to the
                        // output.
                        default:
                            log.Warn("Shape type " + shpType + " now not supported yet");
                            break;
                    }
                }

                {
                    // Runs once after every shape has been handled, to produce the background
                    // image.
                    Slide slide = _slides[slideNo];
                    // Deleting every shape leaves only the background for the export below. This
                    // changes the open copy in the temp folder, not the caller's file, so the
                    // shape list for this slide must already be complete at this point. A slide
                    // with no shapes has nothing to delete.
                    if (slide.Shapes.Count > 0)
                    {
                        slide.Shapes.Range(System.Reflection.Missing.Value).Delete();
                    }

                    // For example, slide 3 gives "3_bkGround.png". It is exported at the same
                    // pixel size as the shape images.
                    string bkGroundPicPath = dstDir + "\\" + slideNo + "_bkGround.png";
                    slide.Export(bkGroundPicPath, "png", _slideWidth, _slideHeight);

                    JObject ret = new JObject(
                        new JProperty("code", (int)ErrorCode.SUCCESS),
                        new JProperty("shapes", shapes),
                        new JProperty("bkGround", bkGroundPicPath));

                    // With no argument, JObject.ToString writes indented JSON, unlike the compact
                    // form Info returns.
                    String strOut = ret.ToString();

                    log.Info("Slide extract " + slideNo + " " + strOut);

                    return strOut;
                }
            }

            log.Warn("Can't alloc JObject");
            return "{\"code\":" + (int)ErrorCode.ERR_MEMORY + "}";
        }

        /// <summary>
        /// Closes the presentation, quits PowerPoint and deletes the temp copies. Each step checks
        /// for itself whether there is anything to do, and the method always returns 0.
        /// </summary>
        public int Close()
        {
            if (_presentation != null)
            {
                _presentation.Close();
                _presentation = null;
            }
            _openFlag = false;

            if (_pptApp != null)
            {
                _pptApp.Quit();
                _pptApp = null;
            }

            if (File.Exists(_zipPath))
            {
                File.Delete(_zipPath);
            }

            // Disposes the archive opened lazily by GetFileFromZip, if one was read.
            if (_zip != null)
            {
                _zip.Dispose();
            }

            // Works out a folder in the temp path named after the zip's base name and deletes it
            // recursively. When _zipPath is empty, the base name is empty too, so the path equals
            // the temp folder itself. The check below keeps the whole temp folder from being
            // deleted.
            string zipTempDir = _tmpPath + System.IO.Path.GetFileNameWithoutExtension(_zipPath);
            if (!zipTempDir.Equals(_tmpPath))
            {
                if (Directory.Exists(zipTempDir))
                {
                    Directory.Delete(zipTempDir, true);
                }
            }

            if (File.Exists(_pptxPath))
            {
                File.Delete(_pptxPath);
            }

            log.Info("PptExtract Close ppt: " + _filePath);

            return 0;
        }


        /// <summary>
        /// Supplies every option for the RTF interpreting and HTML conversion steps.
        /// </summary>
        private readonly ProgramSettings settings = new ProgramSettings();
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by Open. _pptxPath is the working copy in the temp folder, and _zipPath is its zip
        /// copy, or empty when there is none.
        /// </summary>
        private string _filePath, _tmpPath, _pptxPath, _zipPath;
        /// <summary>
        /// _pptxFlag records whether the working copy is Open XML, and _openFlag gates Info and
        /// Extract.
        /// </summary>
        private bool _pptxFlag, _openFlag;
        /// <summary>
        /// The single PowerPoint instance. Open starts it, the conversion reuses it, and Close or a
        /// failing Open quits it and clears this field.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint._Application _pptApp;
        private Microsoft.Office.Interop.PowerPoint.Presentation _presentation;
        private Microsoft.Office.Interop.PowerPoint.Slides _slides;

        /// <summary>
        /// Slide size in screen pixels, computed in Open and used as the size of every exported
        /// image.
        /// </summary>
        private int _slideWidth;
        private int _slideHeight;
        /// <summary>
        /// The archive opened from _zipPath on first use by GetFileFromZip, and disposed in Close.
        /// </summary>
        private ZipFile _zip;
    }
}

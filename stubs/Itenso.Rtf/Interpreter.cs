using System;
using System.IO;

using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;

namespace Itenso.Rtf.Interpreter
{
    public class RtfInterpreterListenerFileLogger : IDisposable
    {
        public RtfInterpreterListenerFileLogger(string fileName)
        {
            writer = new StreamWriter(fileName);
            writer.AutoFlush = true;
        }

        internal void Log(string record)
        {
            writer.WriteLine(record);
        }

        public void Dispose()
        {
            writer.Dispose();
        }

        private readonly StreamWriter writer;
    }
}

namespace Itenso.Rtf.Support
{
    public static class RtfInterpreterTool
    {
        /// <summary>
        /// Makes the document from the root group and logs it where a logger is given. RtfPipe
        /// embeds the pictures in the HTML itself, so the image converter has nothing to save.
        /// </summary>
        public static IRtfDocument BuildDoc(IRtfGroup rtfGroup, RtfInterpreterListenerFileLogger logger, RtfImageConverter imageConverter)
        {
            if (logger != null)
            {
                logger.Log("document: " + rtfGroup.Rtf);
            }
            return new RtfText(rtfGroup.Rtf);
        }
    }
}

using System.IO;

namespace Itenso.Rtf.Parser
{
    public class RtfSource
    {
        public RtfSource(string rtf)
        {
            Text = rtf;
        }

        internal string Text { get; }
    }

    public class RtfParserListenerStructureBuilder
    {
        public IRtfGroup StructureRoot { get; internal set; }
    }

    public class RtfParser
    {
        public RtfParser(RtfParserListenerStructureBuilder structureBuilder)
        {
            this.structureBuilder = structureBuilder;
        }

        public bool IgnoreContentAfterRootGroup { get; set; }

        /// <summary>
        /// Hands the root group to the structure builder. Throws when the text does not open with a
        /// group, when the root group never closes, or, unless IgnoreContentAfterRootGroup is set,
        /// when anything but white space follows it. Escaped braces do not count.
        /// </summary>
        public void Parse(RtfSource rtfSource)
        {
            string text = rtfSource.Text;
            if (!text.StartsWith("{"))
            {
                throw new InvalidDataException("RTF does not open with a group");
            }
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\')
                {
                    i++;
                }
                else if (text[i] == '{')
                {
                    depth++;
                }
                else if (text[i] == '}' && --depth == 0)
                {
                    if (!IgnoreContentAfterRootGroup && text.Substring(i + 1).Trim().Length > 0)
                    {
                        throw new InvalidDataException("content after the root group");
                    }
                    structureBuilder.StructureRoot = new RtfText(text.Substring(0, i + 1));
                    return;
                }
            }
            throw new InvalidDataException("the root group does not close");
        }

        private readonly RtfParserListenerStructureBuilder structureBuilder;
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Paragraph".
    /// </summary>
    [XmlType("Paragraph")]
    public class CunParagraph
    {
        private List<CunLine> lines = new List<CunLine>();

        public CunLine[] Lines
        {
            // Returns a copy; use Add to append.
            get { return lines.ToArray(); }
            // Null becomes an empty list, and the array is copied.
            set { lines = value == null ? new List<CunLine>() : new List<CunLine>(value); }
        }

        public void Add(CunLine line)
        {
            lines.Add(line);
        }

        public int Count
        {
            get { return lines.Count; }
        }
    }
}

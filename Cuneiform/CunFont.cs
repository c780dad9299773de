/*
 * Describes one font found on the page: its face name, its height and four style flags, each a
 * read-write property for XML serialisation. A page keeps these in CunFonts, and each word points
 * to one by the index that CunFonts.Add returned. A font is therefore stored once, however many
 * words use it.
 */
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Font".
    /// </summary>
    [XmlType("Font")]
    public class CunFont
    {
        private string name;
        private int height;
        private bool bold;
        private bool italic;
        private bool strikeout;
        private bool underline;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool Strikeout
        {
            get { return strikeout; }
            set { strikeout = value; }
        }

        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        public CunFont(string name, int height, bool bold, bool italic, bool strikeout, bool underline)
        {
            this.name = name;
            this.height = height;
            this.bold = bold;
            this.italic = italic;
            this.strikeout = strikeout;
            this.underline = underline;
        }

        /// <summary>
        /// Leaves the name null, the height 0 and every style flag false until the properties are
        /// set.
        /// </summary>
        internal CunFont() { }
    }
}

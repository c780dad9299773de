using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Fonts".
    /// </summary>
    [XmlType("Fonts")]
    public class CunFonts
    {
        private List<CunFont> fonts = new List<CunFont>();

        public CunFont[] Fonts
        {
            // Returns a copy; use Add to append.
            get { return fonts.ToArray(); }
            // Null becomes an empty list, and the array is copied.
            set { fonts = value == null ? new List<CunFont>() : new List<CunFont>(value); }
        }

        /// <summary>
        /// Appends the font and returns its index, which words store as FontIndex.
        /// </summary>
        public int Add(CunFont font)
        {
            fonts.Add(font);
            return fonts.Count - 1;
        }

        public CunFont GetFont(int index)
        {
            return fonts[index];
        }

        public int Count
        {
            get { return fonts.Count; }
        }
    }
}

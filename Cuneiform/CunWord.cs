using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Word". Rect, Text and Confidency are computed from the
    /// characters, so they are not written to the XML.
    /// </summary>
    [XmlType("Word")]
    public class CunWord
    {
        private List<CunChar> chars = new List<CunChar>();
        private int fontIndex;

        public CunChar[] Chars
        {
            // Returns a copy; use Add to append.
            get { return chars.ToArray(); }
            // Null becomes an empty list, and the array is copied.
            set { chars = value == null ? new List<CunChar>() : new List<CunChar>(value); }
        }

        /// <summary>
        /// Index into the page's CunFonts.
        /// </summary>
        public int FontIndex
        {
            get { return fontIndex; }
            set { fontIndex = value; }
        }

        /// <summary>
        /// The union of the characters' boxes; empty for a word without characters.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                Rectangle rect = Rectangle.Empty;
                for (int i = 0; i < chars.Count; i++)
                    rect = i == 0 ? chars[i].Rect : Rectangle.Union(rect, chars[i].Rect);
                return rect;
            }
        }

        /// <summary>
        /// The characters' symbols joined without separator.
        /// </summary>
        public string Text
        {
            get
            {
                string text = "";
                foreach (CunChar c in chars)
                    text += c.Symbol;
                return text;
            }
        }

        /// <summary>
        /// Average confidence of the characters, 0..100; 0 for a word without characters.
        /// </summary>
        public int Confidency
        {
            get
            {
                if (chars.Count == 0)
                    return 0;
                int sum = 0;
                foreach (CunChar c in chars)
                    sum += c.Confidency;
                return sum / chars.Count;
            }
        }

        public void Add(CunChar c)
        {
            chars.Add(c);
        }

        public int Count
        {
            get { return chars.Count; }
        }
    }
}

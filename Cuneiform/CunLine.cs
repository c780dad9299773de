using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Line".
    /// </summary>
    [XmlType("Line")]
    public class CunLine
    {
        private List<CunWord> words = new List<CunWord>();

        public CunWord[] Words
        {
            // Returns a copy; use Add to append.
            get { return words.ToArray(); }
            // Null becomes an empty list, and the array is copied.
            set { words = value == null ? new List<CunWord>() : new List<CunWord>(value); }
        }

        public void Add(CunWord word)
        {
            words.Add(word);
        }

        public int Count
        {
            get { return words.Count; }
        }
    }
}

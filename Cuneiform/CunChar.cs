/*
 * Holds one recognised character: the box it occupies on the page image, the symbol read there and
 * the recognition confidence, each as a read-write property so that XML serialisation can write it
 * and set it back.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Cuneiform
{
    /// <summary>
    /// Serialised under the element name "Char".
    /// </summary>
    [XmlType("Char")]
    public class CunChar
    {
        private Rectangle rect;
        private string symbol;
        private int confidency;

        public Rectangle Rect
        {
            get { return rect; }
            set { rect = value; }
        }

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        /// <summary>
        /// Recognition confidence, 0..100.
        /// </summary>
        public int Confidency
        {
            get { return confidency; }
            set { confidency = value; }
        }

        public CunChar(Rectangle rect, string symbol, int confidency)
        {
            this.rect = rect;
            this.symbol = symbol;
            this.confidency = confidency;
        }

        /// <summary>
        /// Leaves the box empty, the symbol null and the confidence 0 until the properties are set.
        /// </summary>
        internal CunChar() { }
    }
}

/*
 * Holds the data for one page: its paragraphs, fonts, resolution, location, size and two angle
 * values. XmlSerializer reads and writes it under the element name Page. Paragraphs are kept in a
 * private list and grow through Add, while the array property copies in and out.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Cuneiform
{
    [XmlType("Page")]
    public class CunPage
    {
        /// <summary>
        /// Stores paragraphs in Add order, and Paragraphs returns them in that same order.
        /// </summary>
        private List<CunParagraph> paragraphs = new List<CunParagraph>();
        private CunFonts fonts = new CunFonts();
        private int angle;
        private int rotation;
        /// <summary>
        /// Is 200 by 200 only when the parameterless constructor runs, because the public
        /// constructor overwrites it.
        /// </summary>
        private Size resolution = new Size(200, 200);
        private Point pageLocation = Point.Empty;
        private Size pageSize = Size.Empty;

        public CunParagraph[] Paragraphs
        {
            // Returns a fresh array each call, so editing the returned array leaves the page
            // unchanged.
            get { return paragraphs.ToArray(); }
            // Copies the given array into a new list, so later edits to the caller's array do not
            // reach the page, and null yields an empty page.
            set { paragraphs = value == null ? new List<CunParagraph>() : new List<CunParagraph>(value); }
        }

        public CunFonts Fonts
        {
            get { return fonts; }
            set { fonts = value; }
        }

        public Size Resolution
        {
            get { return resolution; }
            set { resolution = value; }
        }

        public Point PageLocation
        {
            get { return pageLocation; }
            set { pageLocation = value; }
        }

        public Size PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public int Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        public int Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public CunPage(Size resolution, Point pageLocation, Size pageSize, int angle, int rotation)
        {
            this.resolution = resolution;
            this.pageLocation = pageLocation;
            this.pageSize = pageSize;
            this.angle = angle;
            this.rotation = rotation;
        }

        public void Add(CunParagraph paragraph)
        {
            // Has no null check, so a null paragraph is stored and counted.
            paragraphs.Add(paragraph);
        }

        public int Count
        {
            // Reads the list size directly, without building the array copy that Paragraphs makes.
            get { return paragraphs.Count; }
        }

        /// <summary>
        /// Leaves every field at its initializer, an empty paragraph list, new fonts and an empty
        /// location and size.
        /// </summary>
        internal CunPage() { }
    }
}

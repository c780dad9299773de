/*
 * Keeps pages in Add order, handing them out and taking them in as copied arrays.
 */
using System.Collections.Generic;

namespace Cuneiform
{
    public class CunPages
    {
        private List<CunPage> pages = new List<CunPage>();

        public CunPage[] Pages
        {
            get { return pages.ToArray(); }
            // A null array resets to an empty list, and any other array is copied.
            set { pages = value == null ? new List<CunPage>() : new List<CunPage>(value); }
        }

        public void Add(CunPage page)
        {
            pages.Add(page);
        }

        internal CunPages(){}
    }
}

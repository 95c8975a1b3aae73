/*
 * Holds counters, flags and collections as one mutable state object, shared by whatever code holds
 * the instance; every member is a plain get/set property. The collections are handed out by
 * reference, so a caller that adds to NumIdList, IlvlList or BookmarkHt changes this object's
 * state directly.
 */
using System.Xml.XPath;
using System.Collections;

namespace OpenXMLConverter
{
    public class ParaManage
    {
        private int id;
        private int pagenum;
        private bool brInserted;
        private bool tableOfContents;
        /// <summary>
        /// ArrayList and Hashtable are untyped, so their elements come back as object and the
        /// reader must cast them.
        /// </summary>
        private ArrayList numIdList;
        private ArrayList ilvlList;
        private Hashtable bookmarkHt;
        private int annotationNumber;
        private int footnoteNumber;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int Pagenum
        {
            get { return pagenum; }
            set { pagenum = value; }
        }

        public bool BrInserted
        {
            get { return brInserted; }
            set { brInserted = value; }
        }

        public bool TableOfContents
        {
            get { return tableOfContents; }
            set { tableOfContents = value; }
        }

        public ArrayList NumIdList
        {
            get { return numIdList; }
            set { numIdList = value; }
        }

        public ArrayList IlvlList
        {
            get { return ilvlList; }
            set { ilvlList = value; }
        }

        public Hashtable BookmarkHt
        {
            get { return bookmarkHt; }
            // The setter accepts null, which would replace the empty table the constructor
            // creates.
            set { bookmarkHt = value; }
        }

        public int AnnotationNumber
        {
            get { return annotationNumber; }
            set { annotationNumber = value; }
        }

        public int FootnoteNumber
        {
            get { return footnoteNumber; }
            set { footnoteNumber = value; }
        }


        /// <summary>
        /// The counters start at set values: Id, AnnotationNumber and FootnoteNumber at 1 and
        /// Pagenum at 2, with both flags false and all three collections new and empty.
        /// </summary>
        public ParaManage()
        {
            id = 1;
            pagenum = 2;
            brInserted = false;
            tableOfContents = false;
            numIdList = new ArrayList();
            ilvlList = new ArrayList();
            bookmarkHt = new Hashtable();
            annotationNumber = 1;
            footnoteNumber = 1;
        }
    }
}

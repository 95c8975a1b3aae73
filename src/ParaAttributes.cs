/*
 * Gathers string and boolean fields as plain read/write properties, with no validation and no
 * logic tying one field to another; any caller can set any combination.
 */
using System;

namespace OpenXMLConverter
{
    public class ParaAttributes
    {
        private String type;
        private String idref;
        private String intro;
        private String startnum;
        /// <summary>
        /// Index, H, Li, Title, Center, Right and Blockquote are seven independent flags, so
        /// nothing here stops several of them from being true at once.
        /// </summary>
        private bool index;
        private bool h;
        private bool li;
        private bool title;
        private bool center;
        private bool right;
        private bool blockquote;
        /// <summary>
        /// Hlvl and Lilvl are kept as strings, so a level is stored exactly as given and is never
        /// parsed or range-checked here.
        /// </summary>
        private String hlvl;
        private String lilvl;

        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Idref
        {
            get { return idref; }
            set { idref = value; }
        }

        public String Intro
        {
            get { return intro; }
            set { intro = value; }
        }

        public String Startnum
        {
            get { return startnum; }
            set { startnum = value; }
        }

        public bool Index
        {
            get { return index; }
            set { index = value; }
        }

        public bool H
        {
            get { return h; }
            set { h = value; }
        }

        public bool Li
        {
            get { return li; }
            set { li = value; }
        }

        public bool Title
        {
            get { return title; }
            set { title = value; }
        }

        public bool Center
        {
            get { return center; }
            set { center = value; }
        }

        public bool Right
        {
            get { return right; }
            set { right = value; }
        }

        public bool Blockquote
        {
            get { return blockquote; }
            set { blockquote = value; }
        }

        public String Hlvl
        {
            get { return hlvl; }
            set { hlvl = value; }
        }

        public String Lilvl
        {
            get { return lilvl; }
            set { lilvl = value; }
        }

        /// <summary>
        /// Every string starts as empty rather than null, and every flag as false, so a new
        /// instance can be compared or concatenated without a null check until a caller assigns
        /// null.
        /// </summary>
        public ParaAttributes()
        {
            type = "";
            idref = "";
            intro = "";
            startnum = "";
            index = false;
            h = false;
            li = false;
            title = false;
            center = false;
            right = false;
            blockquote = false;
            hlvl = "";
            lilvl = "";
        }
    }
}

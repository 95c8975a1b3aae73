/*
 * Holds four mutable values, the integers Ilvl and NumId and the strings Intro and Startnum, as
 * plain get/set properties with no checks or links between them.
 */
namespace OpenXMLConverter
{
    public class IntroAndStartnumSetting
    {
        private int ilvl;
        private int numId;
        private string intro;
        private string startnum;

        public int Ilvl
        {
            get { return ilvl; }
            set { ilvl = value; }
        }

        public int NumId
        {
            get { return numId; }
            set { numId = value; }
        }

        public string Intro
        {
            get { return intro; }
            set { intro = value; }
        }

        public string Startnum
        {
            get { return startnum; }
            set { startnum = value; }
        }

        /// <summary>
        /// The empty constructor leaves both strings null and both integers at 0, so callers set
        /// them before use.
        /// </summary>
        public IntroAndStartnumSetting()
        {
        }
    }
}

/*
 * Pairs a name with a value in an immutable object: both are fixed by the constructor and exposed
 * read-only.
 */
namespace OpenXMLConverter
{
    public class MyXmlAttribute
    {
        private string name;
        private string value;

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// No null check is made, so either argument may be stored as null.
        /// </summary>
        public MyXmlAttribute( string _name, string _value )
        {
            name = _name;
            value = _value;
        }
    }
}

/*
 * Gathers namespace URIs as static read-only strings, one field per prefix, so every lookup reads
 * the same values through the class name. The constructor does nothing and holds no state.
 */
using System.Xml.Schema;
using System.Xml.XPath;

namespace OpenXMLConverter
{
    public class XmlSchemas
    {
        public XmlSchemas()
        {
        }

        public static readonly string w =
            "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        public static readonly string cp =
            "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";

        public static readonly string dc =
            "http://purl.org/dc/elements/1.1/";

        /// <summary>
        /// This is the same namespace as dcterms, under the dcq prefix used in the output.
        /// </summary>
        public static readonly string dcq =
            "http://purl.org/dc/terms/";

        /// <summary>
        /// Because dcq and dcterms are separate fields, editing one URI leaves the other unchanged.
        /// </summary>
        public static readonly string dcterms =
            "http://purl.org/dc/terms/";

        public static readonly string ep =
            "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";

        public static readonly string custom =
            "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";

        public static readonly string vt =
            "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";

        public static readonly string m =
            "http://schemas.openxmlformats.org/officeDocument/2006/math";

        /// <summary>
        /// XML namespace matching compares the full string exactly, so these URNs, like the http
        /// URIs above, must stay character for character the same.
        /// </summary>
        public static readonly string office=
            "urn:schemas-microsoft-com:office:office";

        public static readonly string vml =
            "urn:schemas-microsoft-com:vml";
    }
}

//---------------------------------------------------------------------
//  テスト用のWord文書ファイルを短いWordprocessingMLから作成する
//---------------------------------------------------------------------

using System;
using System.IO;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXMLConverter.Tests
{
    /// <summary>
    /// Builds .docx packages from short WordprocessingML fragments with the Open XML SDK, and wraps
    /// the convert, save and read-back steps the tests share.
    /// </summary>
    public static class WordDoc
    {
        /// <summary>
        /// W declares only the w prefix, which is all the styles, numbering, notes and header
        /// fragments use.
        /// </summary>
        private const string W = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";
        /// <summary>
        /// Ns adds the r, m, v and o prefixes for the main document, so bodies can use relationship
        /// ids and math markup.
        /// </summary>
        private const string Ns = W +
            " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"" +
            " xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\"" +
            " xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"";

        //---------------------------------------------------------------------
        /// <summary>
        /// 一時フォルダに文書ファイルを作成し、そのパスを返す。
        /// 各パートは要素の中身だけを渡す（nullなら作らない）。
        /// </summary>
        //---------------------------------------------------------------------
        public static string Create(
            string body,
            string styles = null,
            string numbering = null,
            string footnotes = null,
            string endnotes = null,
            string header = null,
            string core = null,
            string extended = null,
            string custom = null,
            Action<MainDocumentPart> relationships = null)
        {
            // A fresh folder per call keeps tests apart, so the fixed name test.docx never
            // collides, and neither do outputs saved beside it.
            string dir = Path.Combine(Path.GetTempPath(), "sbtif-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "test.docx");
            // Disposing the package at the end of the using block writes it to the file, so the
            // path is ready only after this block.
            using (WordprocessingDocument doc =
                WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                // body is inserted as raw text, so it must be well-formed and may use only the
                // prefixes declared in Ns.
                Write(main, "<w:document " + Ns + "><w:body>" + body + "</w:body></w:document>");
                // Each optional part is added only when its argument is non-null: content parts
                // under the main part, property parts under the package.
                if (styles != null)
                {
                    Write(main.AddNewPart<StyleDefinitionsPart>(), "<w:styles " + W + ">" + styles + "</w:styles>");
                }
                if (numbering != null)
                {
                    Write(main.AddNewPart<NumberingDefinitionsPart>(), "<w:numbering " + W + ">" + numbering + "</w:numbering>");
                }
                if (footnotes != null)
                {
                    Write(main.AddNewPart<FootnotesPart>(), "<w:footnotes " + W + ">" + footnotes + "</w:footnotes>");
                }
                if (endnotes != null)
                {
                    Write(main.AddNewPart<EndnotesPart>(), "<w:endnotes " + W + ">" + endnotes + "</w:endnotes>");
                }
                if (header != null)
                {
                    Write(main.AddNewPart<HeaderPart>(), "<w:hdr " + W + ">" + header + "</w:hdr>");
                }
                if (core != null)
                {
                    // The core root declares cp and dc, so the core fragment can use dc element
                    // names directly.
                    Write(doc.AddCoreFilePropertiesPart(),
                        "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\"" +
                        " xmlns:dc=\"http://purl.org/dc/elements/1.1/\">" + core + "</cp:coreProperties>");
                }
                if (extended != null)
                {
                    Write(doc.AddExtendedFilePropertiesPart(),
                        "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/extended-properties\">" +
                        extended + "</Properties>");
                }
                if (custom != null)
                {
                    // The custom root declares vt, so property values can use vt types such as
                    // lpwstr.
                    Write(doc.AddCustomFilePropertiesPart(),
                        "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/custom-properties\"" +
                        " xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\">" +
                        custom + "</Properties>");
                }
                if (relationships != null)
                {
                    // The callback runs while the package is still open, so it can add
                    // relationships to the main part.
                    relationships(main);
                }
            }
            return path;
        }

        private static void Write(OpenXmlPart part, string xml)
        {
            // FileMode.Create replaces any content the part already has.
            using (Stream stream = part.GetStream(FileMode.Create))
            {
                // GetBytes writes no byte order mark, so the part holds only the XML text.
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 文書ファイルを変換してSaveAsで保存し、保存されたSBTif文書を返す
        /// </summary>
        //---------------------------------------------------------------------
        public static string Convert(string path)
        {
            // Output goes beside the input; for example, test.docx becomes test.xml in the same
            // folder.
            string output = Path.ChangeExtension(path, ".xml");
            // The converter is disposed before the saved file is read back.
            using (OpenXMLConverter converter = new OpenXMLConverter())
            {
                converter.ConvertToSBF(path);
                converter.SaveAs(output);
            }
            return File.ReadAllText(output);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 保存されたSBTif文書からbody要素の中身を取り出す
        /// </summary>
        //---------------------------------------------------------------------
        public static string Body(string sbtif)
        {
            // Example: for the text <x><body>ab</body>, <body> is at index 3, so start is 9;
            // </body> is at index 11, so the length is 2 and the result is ab.
            int start = sbtif.IndexOf("<body>") + "<body>".Length;
            // If </body> is missing, the length is negative and Substring throws.
            return sbtif.Substring(start, sbtif.IndexOf("</body>") - start);
        }

        public static string ConvertBody(string body, string styles = null, string numbering = null)
        {
            // Creates a document with only body, styles and numbering, converts and saves it, and
            // returns the body contents.
            return Body(Convert(Create(body, styles, numbering)));
        }

        public static string P(string inner)
        {
            // inner is inserted unescaped, so callers pass ready-made markup.
            return "<w:p>" + inner + "</w:p>";
        }

        public static string R(string text)
        {
            // xml:space preserve keeps leading and trailing spaces, such as the one in See, so the
            // converter receives them.
            return "<w:r><w:t xml:space=\"preserve\">" + text + "</w:t></w:r>";
        }
    }
}

//---------------------------------------------------------------------
//  OpenXMLConverterのテスト
//  文書ファイルはWordDocでコードから作成し、ConvertToSBFとSaveAsで変換する
//---------------------------------------------------------------------

using System;
using System.IO;
using Xunit;
using static OpenXMLConverter.Tests.WordDoc;

namespace OpenXMLConverter.Tests
{
    /// <summary>
    /// Each test builds a small Word file through WordDoc, converts and saves it, and checks the
    /// saved text or the converter's state. Every expectation here is an assertion on what
    /// OpenXMLConverter produces.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Title has no outline level, while Heading1 carries outlineLvl 0, which the first test
        /// expects to become type h1.
        /// </summary>
        private const string HeadingStyles =
            "<w:style w:type=\"paragraph\" w:styleId=\"Title\"><w:name w:val=\"Title\"/></w:style>" +
            "<w:style w:type=\"paragraph\" w:styleId=\"Heading1\"><w:name w:val=\"heading 1\"/>" +
            "<w:pPr><w:outlineLvl w:val=\"0\"/></w:pPr></w:style>";

        /// <summary>
        /// numId 1 points at abstractNum 0, a decimal list whose level 0 starts at 3 and whose
        /// level 1 starts at 1 with lowerLetter. numId 2 points at abstractNum 1, a bullet list
        /// with no w:start. The list tests depend on these exact start values.
        /// </summary>
        private const string Numbering =
            "<w:abstractNum w:abstractNumId=\"0\">" +
            "<w:lvl w:ilvl=\"0\"><w:start w:val=\"3\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/></w:lvl>" +
            "<w:lvl w:ilvl=\"1\"><w:start w:val=\"1\"/><w:numFmt w:val=\"lowerLetter\"/><w:lvlText w:val=\"%2)\"/></w:lvl>" +
            "</w:abstractNum>" +
            "<w:abstractNum w:abstractNumId=\"1\">" +
            "<w:lvl w:ilvl=\"0\"><w:numFmt w:val=\"bullet\"/><w:lvlText w:val=\"•\"/></w:lvl>" +
            "</w:abstractNum>" +
            "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>" +
            "<w:num w:numId=\"2\"><w:abstractNumId w:val=\"1\"/></w:num>";

        /// <summary>
        /// Builds a list paragraph: numId selects a w:num entry in Numbering and ilvl is the
        /// zero-based level, so ilvl 1 is expected to give type li2.
        /// </summary>
        private static string ListItem(string numId, string ilvl, string text)
        {
            return P("<w:pPr><w:numPr><w:ilvl w:val=\"" + ilvl + "\"/><w:numId w:val=\"" + numId +
                "\"/></w:numPr></w:pPr>" + R(text));
        }

        /// <summary>
        /// Builds a paragraph that refers to a style by styleId, so its type comes from the
        /// matching w:style in the styles part.
        /// </summary>
        private static string Styled(string styleId, string text)
        {
            return P("<w:pPr><w:pStyle w:val=\"" + styleId + "\"/></w:pPr>" + R(text));
        }

        /// <summary>
        /// Returns a converter that has already converted and is not yet disposed; the caller owns
        /// it and must dispose it, as the using blocks do.
        /// </summary>
        private static OpenXMLConverter Converted(string path)
        {
            OpenXMLConverter converter = new OpenXMLConverter();
            converter.ConvertToSBF(path);
            return converter;
        }

        /// <summary>
        /// Core properties shared by two tests; dc:title and dc:creator are expected to pass into
        /// the saved info section unchanged.
        /// </summary>
        private const string Core =
            "<dc:title>Report</dc:title><dc:creator>Hanako</dc:creator>";

        //---------------------------------------------------------------------
        // 呼び出し側の仕事
        //---------------------------------------------------------------------

        [Fact]
        public void ConvertToSBF_and_SaveAs_write_info_header_and_typed_body()
        {
            // One document covers every body kind (title, heading, two items of one numbered list,
            // a one-row table) plus a header part and core properties.
            string path = Create(
                Styled("Title", "Report") +
                Styled("Heading1", "Intro") +
                ListItem("1", "0", "One") +
                ListItem("1", "0", "Two") +
                "<w:tbl><w:tr><w:tc>" + P(R("A")) + "</w:tc><w:tc>" + P(R("B")) + "</w:tc></w:tr></w:tbl>",
                styles: HeadingStyles,
                numbering: Numbering,
                header: P(R("Page header")),
                core: Core);

            // Convert saves beside the input with an .xml extension and returns the saved text.
            string sbtif = Convert(path);

            Assert.Contains("<dc:title>Report</dc:title>", sbtif);
            Assert.Contains("<dc:creator>Hanako</dc:creator>", sbtif);
            // dcq要素はDublin Core termsの名前空間に入る
            Assert.Contains(" xmlns:dcq=\"http://purl.org/dc/terms/\"><info>", sbtif);
            // No creation date is given in Core, so only the presence of dcq:created is checked.
            Assert.Contains("<dcq:created>", sbtif);
            // Header part text is expected as its own header element, and the exact Body match
            // below shows it is not written as a body paragraph.
            Assert.Contains("<header>Page header</header>", sbtif);
            // Ids count up from 1 across paragraphs and tables alike, so the table gets id 5.
            // startnum 3, from level 0's w:start, appears only on the first list item.
            Assert.Equal(
                "<para id=\"1\" type=\"title\">Report</para>" +
                "<para id=\"2\" type=\"h1\">Intro</para>" +
                "<para id=\"3\" type=\"li1\" intro=\"1\" startnum=\"3\">One</para>" +
                "<para id=\"4\" type=\"li1\" intro=\"1\">Two</para>" +
                "<table id=\"5\"><tr><td>A</td><td>B</td></tr></table>",
                Body(sbtif));
        }

        [Fact]
        public void GetInfo_and_SetInfo_read_update_and_insert_in_order()
        {
            // The extended Manager element and one custom property supply values that are read
            // back under Dublin Core names.
            string path = Create(P(R("x")), core: Core,
                extended: "<Manager>Boss</Manager>",
                custom: "<property fmtid=\"{D5CDD505-2E9C-101B-9397-08002B2CF9AE}\" pid=\"2\" name=\"リファレンス\">" +
                    "<vt:lpwstr>ref-1</vt:lpwstr></property>");
            using (OpenXMLConverter converter = Converted(path))
            {
                Assert.Equal("Report", converter.GetInfo("dc:title"));
                // Manager from the extended properties is expected to surface as dc:publisher.
                Assert.Equal("Boss", converter.GetInfo("dc:publisher"));
                // The custom property's lpwstr value is expected as dc:relation.
                Assert.Equal("ref-1", converter.GetInfo("dc:relation"));
                // No part supplies a format, yet dc:format is expected to be the Word document
                // media type.
                Assert.Equal("application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                    converter.GetInfo("dc:format"));

                // SetInfo replaces an existing value, and GetInfo sees the change at once, before
                // any save.
                converter.SetInfo("dc:title", "Changed");
                Assert.Equal("Changed", converter.GetInfo("dc:title"));

                // The document has no dc:type, so SetInfo must insert it. The saved file must show
                // it directly before dc:format, which proves insertion keeps a fixed element order
                // rather than appending at the end.
                converter.SetInfo("dc:type", "Text");
                string output = Path.GetTempFileName();
                converter.SaveAs(output);
                Assert.Contains("<dc:type>Text</dc:type><dc:format>", File.ReadAllText(output));

                // A name outside the allowed set throws a plain Exception whose message quotes the
                // name in angle brackets.
                Exception ex = Assert.Throws<Exception>(() => converter.SetInfo("dc:unknown", "v"));
                Assert.Equal("<dc:unknown>は、使用出来ない要素名です", ex.Message);
                // GetInfo also throws for dc:coverage; only the exception type is checked here.
                Assert.Throws<Exception>(() => converter.GetInfo("dc:coverage"));
            }
        }

        [Fact]
        public void Clear_returns_the_converter_to_unconverted()
        {
            using (OpenXMLConverter converter = Converted(Create(P(R("x")))))
            {
                Assert.True(converter.Converted());
                // After Clear, Converted reports false and SaveAs fails with the not-finished
                // message, the same as on a converter that never converted.
                converter.Clear();
                Assert.False(converter.Converted());
                Exception ex = Assert.Throws<Exception>(() => converter.SaveAs(Path.GetTempFileName()));
                Assert.Equal("変換処理が完了していません", ex.Message);
            }
        }

        [Fact]
        public void Language_is_ja_for_Japanese_text_and_en_otherwise()
        {
            string japanese = Create(P(R("日本語の文書")));
            // Each Create uses its own folder, so saving beside the input cannot clash with other
            // tests.
            string output = Path.ChangeExtension(japanese, ".xml");
            using (OpenXMLConverter converter = new OpenXMLConverter())
            {
                converter.ConvertToSBF(japanese);
                converter.SaveAs(output);
                // Language is judged from the text: Japanese characters are expected to give ja.
                Assert.Equal("ja", converter.GetInfo("dc:language"));
                // A paragraph with no style and no list becomes a para carrying only its id.
                Assert.Equal("<para id=\"1\">日本語の文書</para>", Body(File.ReadAllText(output)));

                // 同じインスタンスで続けて英語の文書を変換しても、前の判定は残らない
                converter.ConvertToSBF(Create(P(R("An English document"))));
                Assert.Equal("en", converter.GetInfo("dc:language"));
            }
        }

        [Fact]
        public void Errors_for_wrong_type_missing_file_and_no_conversion()
        {
            using (OpenXMLConverter converter = new OpenXMLConverter())
            {
                // A file name that is not .docx is rejected with the wrong-type message.
                Exception ex = Assert.Throws<Exception>(() => converter.ConvertToSBF("notes.txt"));
                Assert.Equal("Word文書ファイルではありません", ex.Message);

                // A .docx path that cannot be opened gives a message with the File Open Error
                // prefix followed by detail, so only the prefix is compared.
                ex = Assert.Throws<Exception>(() => converter.ConvertToSBF("/nonexistent/missing.docx"));
                Assert.StartsWith("File Open Error: ", ex.Message);

                // With no successful conversion, both SaveAs and GetInfo throw.
                Assert.Throws<Exception>(() => converter.SaveAs(Path.GetTempFileName()));
                Assert.Throws<Exception>(() => converter.GetInfo("dc:title"));
            }
        }

        //---------------------------------------------------------------------
        // 変換の規則
        //---------------------------------------------------------------------

        [Fact]
        public void Lists_get_intro_and_startnum_only_on_first_item_of_a_level()
        {
            // Traced: A is first at level 0 of numId 1, so it gets startnum 3. B continues that
            // level and gets no startnum. C is first at ilvl 1, so it gets type li2 and startnum
            // 1. D uses numId 2, a bullet list with no w:start, so it has no startnum and its
            // intro is the bullet character.
            Assert.Equal(
                "<para id=\"1\" type=\"li1\" intro=\"1\" startnum=\"3\">A</para>" +
                "<para id=\"2\" type=\"li1\" intro=\"1\">B</para>" +
                "<para id=\"3\" type=\"li2\" intro=\"1\" startnum=\"1\">C</para>" +
                "<para id=\"4\" type=\"li1\" intro=\"•\">D</para>",
                ConvertBody(
                    ListItem("1", "0", "A") + ListItem("1", "0", "B") +
                    ListItem("1", "1", "C") + ListItem("2", "0", "D"),
                    numbering: Numbering));
        }

        [Fact]
        public void Heading_level_comes_from_outlineLvl_up_to_h4()
        {
            // Style H is named heading 1 but has outlineLvl 2, and H5 has outlineLvl 4. The
            // expected output shows that the level comes from outlineLvl, not from the style name.
            string styles =
                "<w:style w:type=\"paragraph\" w:styleId=\"H\"><w:name w:val=\"heading 1\"/>" +
                "<w:pPr><w:outlineLvl w:val=\"2\"/></w:pPr></w:style>" +
                "<w:style w:type=\"paragraph\" w:styleId=\"H5\"><w:name w:val=\"heading 5\"/>" +
                "<w:pPr><w:outlineLvl w:val=\"4\"/></w:pPr></w:style>";
            // outlineLvl 2 gives h3, one more than the level. outlineLvl 4 would give h5, which is
            // past h4, so Five becomes a plain para.
            Assert.Equal(
                "<para id=\"1\" type=\"h3\">Three</para><para id=\"2\">Five</para>",
                ConvertBody(Styled("H", "Three") + Styled("H5", "Five"), styles));
        }

        [Fact]
        public void Header_row_cells_are_th_only_with_tblLook_0x20_and_cnfStyle_1()
        {
            // Only the first row's cnfStyle starts with 1; both tables reuse these same rows.
            string rows =
                "<w:tr><w:trPr><w:cnfStyle w:val=\"100000000000\"/></w:trPr><w:tc>" + P(R("H")) + "</w:tc></w:tr>" +
                "<w:tr><w:trPr><w:cnfStyle w:val=\"000000100000\"/></w:trPr><w:tc>" + P(R("D")) + "</w:tc></w:tr>";
            // 0x04A0 has bit 0x20 set, so table 1 turns the marked row into th cells. 0x0400 lacks
            // that bit, so table 2 keeps td everywhere.
            Assert.Equal(
                "<table id=\"1\"><tr><th>H</th></tr><tr><td>D</td></tr></table>" +
                "<table id=\"2\"><tr><td>H</td></tr><tr><td>D</td></tr></table>",
                ConvertBody(
                    "<w:tbl><w:tblPr><w:tblLook w:val=\"04A0\"/></w:tblPr>" + rows + "</w:tbl>" +
                    "<w:tbl><w:tblPr><w:tblLook w:val=\"0400\"/></w:tblPr>" + rows + "</w:tbl>"));
        }

        [Fact]
        public void Page_breaks_and_rendered_breaks_give_page_elements_and_keep_later_text()
        {
            // Breaks do not split paragraphs: the page element sits between Before and After.
            // pagenum is 2 at the first break and rises by one per break, whether it is an
            // explicit page break or a lastRenderedPageBreak.
            Assert.Equal(
                "<para id=\"1\">Before<page pagenum=\"2\" />After</para>" +
                "<para id=\"2\"><page pagenum=\"3\" />Next</para>",
                ConvertBody(
                    P("<w:r><w:t>Before</w:t></w:r><w:r><w:br w:type=\"page\"/></w:r><w:r><w:t>After</w:t></w:r>") +
                    P("<w:r><w:lastRenderedPageBreak/><w:t>Next</w:t></w:r>")));
        }

        [Fact]
        public void Footnotes_and_endnotes_are_numbered_in_reading_order()
        {
            // References appear in the order footnote 5, endnote 3, footnote 2, while the
            // footnotes part lists id 2 before id 5.
            string path = Create(
                P(R("a") + "<w:r><w:footnoteReference w:id=\"5\"/></w:r>" +
                  R("b") + "<w:r><w:endnoteReference w:id=\"3\"/></w:r>" +
                  R("c") + "<w:r><w:footnoteReference w:id=\"2\"/></w:r>"),
                footnotes:
                    "<w:footnote w:id=\"2\"><w:p>" + R(" Second") + "</w:p></w:footnote>" +
                    "<w:footnote w:id=\"5\"><w:p>" + R(" First") + "</w:p></w:footnote>",
                endnotes: "<w:endnote w:id=\"3\"><w:p>" + R(" End") + "</w:p></w:endnote>");
            // Numbers follow reference order, counted separately for each kind: footnote id 5
            // becomes 1, id 2 becomes 2, and endnote id 3 becomes annotation 1. The leading space
            // in each note's text is expected to be dropped.
            Assert.Equal(
                "<para id=\"1\">a<footnote notenum=\"1\">First</footnote>" +
                "b<annotation notenum=\"1\">End</annotation>" +
                "c<footnote notenum=\"2\">Second</footnote></para>",
                Body(Convert(path)));
        }

        [Fact]
        public void Footnote_text_with_markup_characters_is_escaped()
        {
            // The note text holds an escaped ampersand, which must come out escaped again. The
            // second paragraph checks that the text after the note still converts normally.
            string path = Create(
                P(R("Noted") + "<w:r><w:footnoteReference w:id=\"1\"/></w:r>") + P(R("Next")),
                footnotes: "<w:footnote w:id=\"1\"><w:p>" + R(" Smith &amp; Jones") + "</w:p></w:footnote>");
            Assert.Equal(
                "<para id=\"1\">Noted<footnote notenum=\"1\">Smith &amp; Jones</footnote></para>" +
                "<para id=\"2\">Next</para>",
                Body(Convert(path)));
        }

        /// <summary>
        /// The field begin, the TOC instruction and the separate mark open a TOC field; links that
        /// follow count as TOC entries until the field's end mark.
        /// </summary>
        private const string TocField =
            "<w:r><w:fldChar w:fldCharType=\"begin\"/></w:r>" +
            "<w:r><w:instrText xml:space=\"preserve\"> TOC \\o \"1-3\" \\h </w:instrText></w:r>" +
            "<w:r><w:fldChar w:fldCharType=\"separate\"/></w:r>";

        /// <summary>
        /// An internal hyperlink to the _Toc1 anchor, as a TOC entry carries.
        /// </summary>
        private const string TocLink = "<w:hyperlink w:anchor=\"_Toc1\"><w:r><w:t>Intro</w:t></w:r></w:hyperlink>";

        /// <summary>
        /// A paragraph holding the _Toc1 bookmark that TocLink targets.
        /// </summary>
        private const string Bookmarked =
            "<w:p><w:bookmarkStart w:id=\"0\" w:name=\"_Toc1\"/><w:r><w:t>Intro</w:t></w:r><w:bookmarkEnd w:id=\"0\"/></w:p>";

        [Fact]
        public void TOC_hyperlinks_become_index_paras_pointing_at_the_bookmark()
        {
            // The link inside the field becomes an index para whose idref 2 names the bookmarked
            // paragraph that comes later. The paragraph holding only the field end produces no
            // para. The same link after the field end, id 3, stays plain text.
            Assert.Equal(
                "<para id=\"1\" type=\"index\" idref=\"2\">Intro</para>" +
                "<para id=\"2\">Intro</para>" +
                "<para id=\"3\">Intro</para>",
                ConvertBody(
                    P(TocField + TocLink) +
                    P("<w:r><w:fldChar w:fldCharType=\"end\"/></w:r>") +
                    Bookmarked +
                    P(TocLink)));
        }

        [Fact]
        public void TOC_field_inside_a_tracked_insertion_is_seen()
        {
            // Field runs wrapped in a tracked insertion must still open the TOC field, so the link
            // after them still becomes an index entry.
            Assert.Equal(
                "<para id=\"1\" type=\"index\" idref=\"2\">Intro</para><para id=\"2\">Intro</para>",
                ConvertBody(
                    P("<w:ins w:id=\"1\" w:author=\"a\" w:date=\"2020-01-01T00:00:00Z\">" + TocField + "</w:ins>" + TocLink) +
                    Bookmarked));
        }

        [Fact]
        public void External_hyperlink_becomes_a_href()
        {
            // The callback registers external relationship rIdL1, so the hyperlink's r:id resolves
            // to the URI.
            string path = Create(
                P(R("See ") + "<w:hyperlink r:id=\"rIdL1\"><w:r><w:t>the site</w:t></w:r></w:hyperlink>" + R(".")),
                relationships: main => main.AddHyperlinkRelationship(new Uri("http://example.com/a?b=1&c=2"), true, "rIdL1"));
            // The ampersand in the query is escaped inside href, and the text around the link
            // stays in the same para.
            Assert.Equal(
                "<para id=\"1\">See <a href=\"http://example.com/a?b=1&amp;c=2\">the site</a>.</para>",
                Body(Convert(path)));
        }

        [Fact]
        public void Inline_content_control_text_is_kept()
        {
            // Runs inside an inline content control's sdtContent are expected inline with the text
            // around them.
            Assert.Equal(
                "<para id=\"1\">Name: Taro</para>",
                ConvertBody(P(R("Name: ") +
                    "<w:sdt><w:sdtPr/><w:sdtContent><w:r><w:t>Taro</w:t></w:r></w:sdtContent></w:sdt>")));
        }

        [Fact]
        public void Each_formula_is_written_once()
        {
            // A bare oMath and an oMath wrapped in oMathPara each give one math em; the wrapper
            // must not make the inner formula appear twice.
            Assert.Equal(
                "<para id=\"1\">x<em type=\"math\">a</em><em type=\"math\">b</em></para>",
                ConvertBody(P(R("x") +
                    "<m:oMath><m:r><m:t>a</m:t></m:r></m:oMath>" +
                    "<m:oMathPara><m:oMath><m:r><m:t>b</m:t></m:r></m:oMath></m:oMathPara>")));
        }

        [Fact]
        public void Em_chains_nest_and_are_dropped_when_every_child_has_the_same_types()
        {
            // These runs build three paragraphs; w:b with val 0 turns bold off.
            string bold = "<w:r><w:rPr><w:b/></w:rPr><w:t>b</w:t></w:r>";
            string boldItalic = "<w:r><w:rPr><w:b/><w:i/></w:rPr><w:t>bi</w:t></w:r>";
            string italicBold = "<w:r><w:rPr><w:i/><w:b/></w:rPr><w:t>ib</w:t></w:r>";
            string boldOff = "<w:r><w:rPr><w:b w:val=\"0\"/></w:rPr><w:t>n</w:t></w:r>";
            // Paragraph 1: b is bold only, and bi is bold and italic, so its em chain nests bold
            // inside italic. Paragraph 2: both runs are bold and italic, in either order, so every
            // child has the same types and no em is written. Paragraph 3: the val 0 run gets no
            // em.
            Assert.Equal(
                "<para id=\"1\"><em type=\"bold\">b</em><em type=\"italic\"><em type=\"bold\">bi</em></em></para>" +
                "<para id=\"2\">biib</para>" +
                "<para id=\"3\">n<em type=\"bold\">b</em></para>",
                ConvertBody(P(bold + boldItalic) + P(boldItalic + italicBold) + P(boldOff + bold)));
        }
    }
}

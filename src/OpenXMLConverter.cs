//---------------------------------------------------------------------
//  機能概要：
//  Officeの標準ファイルフォーマット2010形式で保存された、
//  Word2010文書ファイルを読み込み、SBTif文書に変換する
//---------------------------------------------------------------------

using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace OpenXMLConverter
{
    /// <summary>
    /// OpenXmlConverterクラスの実装
    /// </summary>
    [Guid("FEF529EB-0E32-458f-A222-CD65DB1F7A9F")]
    public class OpenXMLConverter:
        ISbtifMaker, IDisposable
    {
        //---------------------------------------------------------------------
        // メンバ変数
        //---------------------------------------------------------------------
        // 読み込んだ文書ファイル名
        protected string myFileName;
        // 読み込んだ文書ファイルの形式
        protected DocFileTypes myFileType;
        // OpenXML::WordprocessingDocumentパッケージ
        protected WordprocessingDocument documentPackage;
        // OpenXML::MainDocumentPartオブジェクト
        protected DocumentFormat.OpenXml.Packaging.MainDocumentPart mainDocumentPart;
        // 文章が格納されたXMLデータ
        protected XmlDocument documentXml;
        // XmlNamespaceManager
        protected XmlNamespaceManager nsManager;
        // 変換されたSBTif文書XMLデータ
        private XmlDocument sbtifXmlDocument;
        // 日本語文書判定用フラグ
        private bool isJapaneseDocument;

        //---------------------------------------------------------------------
        // コンストラクタ
        //---------------------------------------------------------------------
        public OpenXMLConverter()
        {
            // 日本語判定で使うShift_JISを.NETで使えるようにする
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// WordprocessingDocumentファイルを開き、
        /// MainDocumentPartオブジェクトのストリームを
        /// XmlDocumentに関連付ける
        /// </summary>
        /// <param name="filename">
        /// 開くWordprocessingDocumentのファイル名
        /// </param>
        //---------------------------------------------------------------------
        private void Open(string filename)
        {
            // Open must run before CreateSBF, because CreateSBF and its helpers read
            // documentPackage, mainDocumentPart, documentXml and nsManager. The file name is
            // stored first, so it is overwritten even when the extension check below rejects the
            // file. The extension is compared exactly and case-sensitively: "a.docx" is accepted,
            // "a.DOCX" falls through to the exception.
            myFileName = filename;

            // 拡張子を得る
            string ext = Path.GetExtension(filename);

            // WordprocessingDocumentのファイル形式を判別する
            if (ext == ".docx")
            {
                // The chosen file type is used again only in CreateChildOfInfoNode, where it picks
                // the MIME type written into dc:format.
                myFileType = DocFileTypes.Docx;
            }
            else if (ext == ".docm")
            {
                myFileType = DocFileTypes.Docm;
            }
            else if (ext == ".dotx")
            {
                myFileType = DocFileTypes.Dotx;
            }
            else if (ext == ".dotm")
            {
                myFileType = DocFileTypes.Dotm;
            }
            else
            {
                // The exception is thrown before any package is opened, so documentPackage,
                // documentXml and nsManager keep whatever they held from an earlier call.
                throw new Exception("Word文書ファイルではありません");
            }

            // ------------------------------------
            // ファイル開処理
            // ------------------------------------

            try
            {
                // WordProcessingDocumentオブジェクトを開く
                documentPackage =
                    WordprocessingDocument.Open(myFileName, false);

                // MainDocumentPartオブジェクトを取得する
                mainDocumentPart = documentPackage.MainDocumentPart;

                // XMLデータを格納するXmlDocumentオブジェクトを作成
                documentXml = new XmlDocument();
                // With a null resolver, the loaded part cannot pull in external DTDs or entities.
                // The same setting is repeated on each XmlDocument this class creates.
                documentXml.XmlResolver = null;
                // A package without a main part leaves documentXml empty. CreateChildOfBodyNode
                // then finds no w:document/w:body and returns without adding any paragraphs.
                if (mainDocumentPart != null)
                {
                    // XmlDocumentにXMLデータを読み込む
                    documentXml.Load(mainDocumentPart.GetStream());
                }
            }
            catch (Exception ex)
            {
                // Any failure from opening the package or parsing the part is rewrapped with only
                // its message, so the original exception type and stack are lost to the caller.
                throw new Exception("File Open Error: " + ex.Message);
            }

            // ------------------------------------
            // XPath検索に用いるXmlNamespaceManagerの初期化
            // ------------------------------------
            nsManager = new XmlNamespaceManager(documentXml.NameTable);

            // XPath prefixes are resolved to URIs through this manager. Matching goes by URI
            // rather than by the document's own prefixes, so one manager also serves the styles,
            // numbering, notes, header, property and output documents queried later.
            nsManager.AddNamespace("w", XmlSchemas.w);
            nsManager.AddNamespace("cp", XmlSchemas.cp);
            nsManager.AddNamespace("dc", XmlSchemas.dc);
            nsManager.AddNamespace("dcq", XmlSchemas.dcq);
            nsManager.AddNamespace("dcterms", XmlSchemas.dcterms);
            nsManager.AddNamespace("ep", XmlSchemas.ep);
            nsManager.AddNamespace("custom", XmlSchemas.custom);
            nsManager.AddNamespace("vt", XmlSchemas.vt);
            nsManager.AddNamespace("v", XmlSchemas.vml);
            nsManager.AddNamespace("o", XmlSchemas.office);
            nsManager.AddNamespace("m", XmlSchemas.m);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// WordprocessingDocumentパッケージを閉じる
        /// </summary>
        //---------------------------------------------------------------------
        private void Close()
        {
            //パッケージがnew()されていれば閉じる
            try
            {
                // 参照を消して閉じる
                if (documentPackage == null)
                {
                    // Calling Close twice, or Close before Open, does nothing, because the
                    // reference is cleared after the first close.
                    return;
                }
                // The reference is nulled only after Close succeeds. If Close throws,
                // documentPackage keeps the package and Dispose will try to close it again.
                documentPackage.Close();
                documentPackage = null;
            }
            catch (Exception ex)
            {
                throw new Exception("File Close Error: " + ex.Message);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// WordprocessingDocumentパッケージの終了処理
        /// finalizerを避けるためにDispose()メソッドを指定
        /// </summary>
        //---------------------------------------------------------------------
        public void Dispose()
        {
            //パッケージがnew()されていれば閉じる
            if (documentPackage != null)
            {
                // Unlike Close, a failure here is not rewrapped. The converted sbtifXmlDocument is
                // left untouched, so SaveAs still works after Dispose.
                documentPackage.Close();
                documentPackage = null;
            }
            // SuppressFinalize is called even though no finalizer is shown in this class.
            GC.SuppressFinalize(this);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// WordprocessingDocumentをSBTif文書に変換する
        /// </summary>
        /// <param name="filename">
        /// 開くWordprocessingDocumentのファイル名
        /// </param>
        //---------------------------------------------------------------------
        public void ConvertToSBF(string filename)
        {
            // Word文書ファイルを開く
            Open(filename);

            // Word文書をSBTif変換する
            isJapaneseDocument = false;
            // isJapaneseDocument is reset just above because CreateInnerXml only ever sets it to
            // true. Without the reset, a second conversion on the same instance would inherit a
            // "ja" result. If CreateSBF throws, Close is skipped and the package stays open until
            // Dispose runs.
            sbtifXmlDocument = CreateSBF();

            // Word文書ファイルを閉じる
            Close();

            // 日本語判定の結果により、文書言語のデフォルト値を上書きする
            if (isJapaneseDocument)
            {
                // SetInfo is called after Close. This is possible because it only touches
                // sbtifXmlDocument and nsManager, not the package. dc:language is never created by
                // CreateChildOfInfoNode, so this call takes SetInfo's insert path and places the
                // element in its listed order.
                SetInfo("dc:language", "ja");
            }
            else
            {
                SetInfo("dc:language", "en");
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// 文書ファイルが変換済みかどうかを問い合わせる。
        /// </summary>
        /// <returns>
        /// 文書ファイルが変換済みならtrue、未変換ならfalse
        /// </returns>
        //---------------------------------------------------------------------
        public bool Converted()
        {
            // Conversion state is tracked only through the output document, so Clear, and a failed
            // ConvertToSBF that never reached the assignment, decide this result.
            if (sbtifXmlDocument != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 変換済み状態をクリアして、未変換にインスタンスをもどす。
        /// </summary>
        //---------------------------------------------------------------------
        public void Clear()
        {
            // Only the output is dropped. The package fields and nsManager are left as they are,
            // and SetInfo, GetInfo and SaveAs will throw until the next ConvertToSBF.
            sbtifXmlDocument = null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 変換したSBTif文書XMLファイルを保存する
        /// </summary>
        /// <param name="filename">保存するSBTifのファイル名</param>
        /// <exception>
        ///   変換処理が完了していない場合System.Exception
        ///   ファイルの保存に失敗した場合、System.Exception
        /// </exception>
        //---------------------------------------------------------------------
        public void SaveAs(string filename)
        {
            // SaveAs needs a finished conversion. Calling it after Clear, or before any
            // ConvertToSBF, throws here without touching the target file.
            if (sbtifXmlDocument == null)
            {
                throw new Exception("変換処理が完了していません");
            }

            StreamWriter sw;
            try
            {
                // The writer is opened with overwrite (append false) and Encoding.UTF8, which
                // writes a byte order mark. Open failures are rewrapped with their message only.
                sw = new StreamWriter(filename, false, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            try
            {
                // With PreserveWhitespace false, XmlDocument.Save indents its output. That would
                // add whitespace inside mixed content such as para text, so it is switched on
                // before saving.
                sbtifXmlDocument.PreserveWhitespace = true;
                sbtifXmlDocument.Save(sw);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // The writer is closed in finally, so the file handle is released even when Save
                // fails partway. In that case a partly written file can remain.
                sw.Close();
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// info要素の子要素名を指定し、子要素のvalueを設定する
        /// </summary>
        /// <param name="name">要素名の指定</param>
        /// <param name="value">要素に設定するテキスト</param>
        /// <exception>
        ///   変換処理が完了していない場合はSystem.Exception
        ///   指定されたinfo子要素が見つからなかった場合はSystem.Exception
        /// </exception>
        //---------------------------------------------------------------------
        public void SetInfo(string name, string value)
        {
            // SetInfo either overwrites the text of an existing info child or creates the child in
            // a fixed position. Both paths need the conversion result and the sbtif/info element.
            if (sbtifXmlDocument == null)
            {
                throw new Exception("変換処理が完了していません");
            }
            XmlNode infoNode = sbtifXmlDocument.SelectSingleNode("sbtif/info");
            if (infoNode == null)
            {
                throw new Exception("<info>要素が見つかりませんでした");
            }
            // name is used as an XPath relative to info. Prefixed names such as "dc:title" resolve
            // through nsManager to the same URIs used when the elements were created, so they are
            // found.
            XmlNode targetNode = infoNode.SelectSingleNode(name, nsManager);

            if (targetNode != null)
            {//既に値が存在していた場合
                // The first matching element is overwritten. No second copy is created.
                targetNode.InnerText = value;
                return;
            }
            {//info要素の子要素が無かった場合、新しく作成する
                //info要素の子要素のチェック
                string[] infoChildElements = {
			"orig_file_name",
			"filter",
			// 基本情報（文書に格納されるが公開しない）
			"dc:title",
			"dc:creator",
			"dc:subject",
			"dc:description",
			"dc:publisher",
			"dc:contributor",
			"dc:date",
			// 付随された情報（文書には格納されない）
			"dc:type",
			"dc:format",
			"dc:identifier",
			"dc:source",
			"dc:language",
			"dc:relation",
			"dc:coverage",
			"dc:rights",
			// その他
			"dcq:created",
			"dcq:issued",
			"dcq:modified"
			};

                // insertFlag becomes true once the loop passes the requested name in the ordered
                // list. insertedFlag records whether a later sibling was found to insert before.
                bool insertFlag = false;
                bool insertedFlag = false;
                foreach (string infoElem in infoChildElements)
                {
                    if (insertFlag)
                    {
                        // Only names after the requested one are searched. The first of them that
                        // already exists under info becomes the insertion point.
                        XmlNode tempNode = infoNode.SelectSingleNode(infoElem, nsManager);
                        if (tempNode != null)
                        {
                            string nsURI = "";
                            if (name.IndexOf("dc:") == 0)
                            {
                                nsURI = XmlSchemas.dc;
                            }
                            else if (name.IndexOf("dcq:") == 0)
                            {
                                nsURI = XmlSchemas.dcq;
                            }
                            // CreateXmlNode has already appended the new node as the last child of
                            // info. The InsertBefore that follows moves it, since inserting a node
                            // that is already in the tree removes it from its old position.
                            // Example: for "dc:language", with dc:relation, dc:coverage and
                            // dc:rights absent but dcq:created present, the node lands just before
                            // dcq:created.
                            targetNode = CreateXmlNode(
                                sbtifXmlDocument, name, nsURI, infoNode);
                            targetNode.InnerText = value;
                            infoNode.InsertBefore(targetNode, tempNode);
                            insertedFlag = true;
                            break;
                        }
                    }
                    // This test comes after the insert check, so the requested name itself is
                    // never used as its own insertion point.
                    if (name == infoElem)
                    {
                        insertFlag = true;
                    }
                }

                // This path covers a listed name with no later sibling present. The node created
                // here stays where CreateXmlNode appended it, at the end of info.
                if (insertFlag && !insertedFlag)
                {
                    string nsURI = "";
                    if (name.IndexOf("dc:") == 0)
                    {
                        nsURI = XmlSchemas.dc;
                    }
                    else if (name.IndexOf("dcq:") == 0)
                    {
                        nsURI = XmlSchemas.dcq;
                    }
                    targetNode = CreateXmlNode(sbtifXmlDocument, name, nsURI, infoNode);
                    targetNode.InnerText = value;
                }
                // A name outside the list, such as "subtitle", which CreateChildOfInfoNode does
                // create, throws here when it is absent. If it is present, the overwrite path
                // above handles it first.
                if (insertFlag == false)
                {
                    throw new Exception("<" + name + ">は、使用出来ない要素名です");
                }
            }
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// info要素の子要素名を指定し、子要素のvalueを取得する
        /// </summary>
        /// <param name="name">要素名の指定</param>
        /// <exception>
        ///   変換処理が完了していない場合はSystem.Exception
        ///   指定されたinfo子要素が見つからなかった場合はSystem.Exception
        /// </exception>
        //---------------------------------------------------------------------
        public string GetInfo(string name)
        {
            // GetInfo uses the same lookup as SetInfo but never creates anything. An absent
            // element is reported as an exception rather than as an empty string.
            if (sbtifXmlDocument == null)
            {
                throw new Exception("変換処理が完了していません");
            }
            XmlNode infoNode = sbtifXmlDocument.SelectSingleNode("sbtif/info");
            if (infoNode == null)
            {
                throw new Exception("<info>要素が見つかりませんでした");
            }
            // The first match wins, and its InnerText is returned, so any child markup is
            // flattened to text.
            XmlNode targetNode = infoNode.SelectSingleNode(name, nsManager);

            if (targetNode != null)
            {//既に値が存在していた場合
                return targetNode.InnerText;
            }
            else
            {
                // An element that exists with empty text returns "" instead of reaching this
                // exception. Examples are dc:title when the core properties had no title, or
                // dc:format.
                throw new Exception("<" + name + ">要素が見つかりませんでした");
            }
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// XMLの要素ノードを作成する
        /// </summary>
        /// <param name="xmlDoc">XMLドキュメント。XMLの要素ノード、テキストノード、属性ノードなどを作成する</param>
        /// <param name="nodeName">作成する要素ノードの要素名</param>
        /// <param name="nsURI">作成する要素ノードに指定する名前空間のURI</param>
        /// <param name="parentNode">作成する要素ノードの親ノード</param>
        /// <returns>作成した要素ノード</returns>
        //---------------------------------------------------------------------
        private XmlNode CreateXmlNode(
            XmlDocument xmlDoc, string nodeName, string nsURI, XmlNode parentNode)
        {
            // This overload passes no attributes. It is the one used for info children, header,
            // body, tr and td.
            return CreateXmlNode(xmlDoc, nodeName, nsURI, parentNode, null);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// XMLの要素ノードを作成する
        /// </summary>
        /// <param name="xmlDoc">XMLドキュメント。XMLの要素ノード、テキストノード、属性ノードなどを作成する</param>
        /// <param name="nodeName">作成する要素ノードの要素名</param>
        /// <param name="nsURI">作成する要素ノードに指定する名前空間のURI</param>
        /// <param name="parentNode">作成する要素ノードの親ノード</param>
        /// <returns>作成した要素ノード</returns>
        //---------------------------------------------------------------------
        private XmlNode CreateXmlNode(
            XmlDocument xmlDoc, string nodeName, string nsURI, XmlNode parentNode, ArrayList attributeList)
        {
            // A non-empty nsURI makes a prefixed name such as "dc:title" a namespaced element. An
            // empty URI gives a plain element, as used for para, table and the sbtif root.
            XmlNode newNode = xmlDoc.CreateElement(nodeName, nsURI);
            // With a parent, the node is appended as its last child. The caller relies on this
            // order, for example SetInfo moves the node afterwards. Without a parent, CreateSBF
            // appends the root itself.
            if (parentNode != null)
            {
                parentNode.AppendChild(newNode);
            }
            if (attributeList != null)
            {
                foreach (MyXmlAttribute attribute in attributeList)
                {
                    // Attributes are created by name alone. For names such as "xmlns:dc", which
                    // CreateSBF passes, this produces namespace declarations on the sbtif root.
                    // Each value is set through the indexer after the attribute is appended.
                    newNode.Attributes.Append(xmlDoc.CreateAttribute(attribute.Name));
                    newNode.Attributes[attribute.Name].Value = attribute.Value;
                }
            }
            return newNode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// hyperlink要素から外部URIを取得する
        /// </summary>
        /// <param name="hyperlinkNode">hyperlink要素</param>
        /// <returns>外部URI</returns>
        //---------------------------------------------------------------------
        private string GetExternalUri(XmlNode hyperlinkNode)
        {
            string uri = "";
            // The relationship id is looked up by the attribute's qualified name "r:id", so it is
            // found only when the hyperlink uses that exact prefix. Anchor-only hyperlinks have no
            // r:id and yield "".
            XmlAttribute rIdAttr = hyperlinkNode.Attributes["r:id"];
            // Returns an empty string when the hyperlink has no r:id or no hyperlink relationship
            // has that id. Callers use the empty string to mean no a element.
            if (rIdAttr != null && mainDocumentPart.HyperlinkRelationships != null)
            {
                foreach (HyperlinkRelationship relationship in mainDocumentPart.HyperlinkRelationships)
                {
                    if (relationship.Id == rIdAttr.Value)
                    {
                        // OriginalString keeps the URI text as stored in the relationship, without
                        // the normalization that Uri.ToString may apply.
                        uri = relationship.Uri.OriginalString;
                        break;
                    }
                }
            }
            return uri;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// id属性から脚注テキストを取得する
        /// </summary>
        /// <param name="id">id属性</param>
        /// <returns>脚注テキスト</returns>
        //---------------------------------------------------------------------
        private string GetFootnoteText(string id)
        {
            // The footnotes part is reloaded and reparsed on every reference. Missing part or
            // missing id both give "", and the caller still emits an empty footnote element with
            // the next number.
            DocumentFormat.OpenXml.Packaging.FootnotesPart footnotesPart = this.mainDocumentPart.FootnotesPart;
            XmlDocument footnotesDocument = new XmlDocument();
            footnotesDocument.XmlResolver = null;
            if (footnotesPart == null)
            {
                return "";
            }
            footnotesDocument.Load(footnotesPart.GetStream());
            // The Word id is inserted directly into the XPath literal. It only selects the note
            // text; the caller numbers the note with its own counter.
            XmlNode footnoteNode = footnotesDocument.SelectSingleNode(
                string.Format("w:footnotes/w:footnote[@w:id='{0}']", id), nsManager);
            if (footnoteNode == null)
            {
                return "";
            }
            // The note's text is flattened with all runs joined. TrimStart drops the leading space
            // after the note mark, and the text is escaped, since the caller pastes it into markup.
            return System.Security.SecurityElement.Escape(footnoteNode.InnerText.TrimStart());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// id属性から文末脚注テキストを取得する
        /// </summary>
        /// <param name="id">id属性</param>
        /// <returns>文末脚注テキスト</returns>
        //---------------------------------------------------------------------
        private string GetEndnoteText(string id)
        {
            // This mirrors GetFootnoteText, reading the endnotes part, and returns "" for a
            // missing part or id.
            DocumentFormat.OpenXml.Packaging.EndnotesPart endnotesPart = this.mainDocumentPart.EndnotesPart;
            XmlDocument endnotesDocument = new XmlDocument();
            endnotesDocument.XmlResolver = null;
            if (endnotesPart == null)
            {
                return "";
            }
            endnotesDocument.Load(endnotesPart.GetStream());
            XmlNode endnoteNode = endnotesDocument.SelectSingleNode(
                string.Format("w:endnotes/w:endnote[@w:id='{0}']", id), nsManager);
            if (endnoteNode == null)
            {
                return "";
            }
            return System.Security.SecurityElement.Escape(endnoteNode.InnerText.TrimStart());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// styleId属性から対応するスタイル要素のノードを返す
        /// </summary>
        /// <param name="val">styleId属性</param>
        /// <returns>スタイル要素のXmlNode</returns>
        //---------------------------------------------------------------------
        private XmlNode GetStyleNode(string val)
        {
            // GetStyleNode is called per run and per paragraph that names a style, and it parses
            // the styles part each time. It returns null when the part is missing or no w:style
            // has that styleId.
            DocumentFormat.OpenXml.Packaging.StyleDefinitionsPart styleDefinitionsPart = this.mainDocumentPart.StyleDefinitionsPart;
            XmlDocument styleDefinitionsDocument = new XmlDocument();
            styleDefinitionsDocument.XmlResolver = null;
            if (styleDefinitionsPart == null)
            {
                return null;
            }
            styleDefinitionsDocument.Load(styleDefinitionsPart.GetStream());
            XmlNode styleNode = styleDefinitionsDocument.SelectSingleNode(
                string.Format("w:styles/w:style[@w:styleId='{0}']", val), nsManager);
            return styleNode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// スタイルを判定して見出しを抽出する
        /// </summary>
        /// <param name="node">スタイル要素のノード</param>
        /// <returns>見出しレベル</returns>
        //---------------------------------------------------------------------
        private string GetTypeOfStyle(XmlNode node)
        {
            string typeOfStyle = "";
            // The style's display name (w:name/@w:val) is tested, not its styleId. A style without
            // w:name gives "", which matches neither branch and returns "".
            string val = GetAttributeValue(node, "w:name", "w:val");
            // IndexOf("heading") == 0 is a case-sensitive prefix test, so "heading 1" matches and
            // "Heading 1" does not. The level comes from the style's outline level, not from the
            // digit in the name.
            if (val.IndexOf("heading") == 0)
            {
                XmlNode outlineLvlNode = node.SelectSingleNode("w:pPr/w:outlineLvl", nsManager);
                if (outlineLvlNode != null)
                {
                    XmlAttribute valAttribute = outlineLvlNode.Attributes["w:val"];
                    if (valAttribute != null)
                    {
                        string typeOfStyleLevel = valAttribute.Value;
                        // Outline levels 0 to 3 map to h1 to h4. Example: a "heading 2" style with
                        // outlineLvl w:val="1" gives "h2". Any other level, or a missing
                        // outlineLvl, leaves "".
                        if (typeOfStyleLevel == "0")
                        {
                            typeOfStyle = "h1";
                        }
                        else if (typeOfStyleLevel == "1")
                        {
                            typeOfStyle = "h2";
                        }
                        else if (typeOfStyleLevel == "2")
                        {
                            typeOfStyle = "h3";
                        }
                        else if (typeOfStyleLevel == "3")
                        {
                            typeOfStyle = "h4";
                        }
                        else
                        {
                            typeOfStyle = "";
                        }
                    }
                }
            }
            else if (val == "Title")
            {
                typeOfStyle = "title";
            }
            return typeOfStyle;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定されたパス上にある要素ノードのinnerXmlを取得する
        /// </summary>
        /// <param name="node">参照する親ノード</param>
        /// <param name="xpath">要素ノードへのパス</param>
        /// <returns>要素ノードのinnerXmlプロパティ</returns>
        //---------------------------------------------------------------------
        private string GetInnerXml(XmlNode node, string xpath)
        {
            string val = "";
            // This returns "" both when nothing matches and when the match is empty. CheckPNode
            // uses it on w:instrText, where either case means no TOC field.
            XmlNode childNode = node.SelectSingleNode(xpath, nsManager);
            if (childNode != null)
            {
                val = childNode.InnerXml;
            }
            return val;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定されたパス上にある属性ノードから値を取得する
        /// </summary>
        /// <param name="node">参照する親ノード</param>
        /// <param name="xpath">属性ノードを持つ子要素ノードへのパス</param>
        /// <param name="attribute">属性ノード名</param>
        /// <returns>属性ノードの値</returns>
        //---------------------------------------------------------------------
        private string GetAttributeValue(XmlNode node, string xpath, string attribute)
        {
            string val = "";
            // A missing element, a missing attribute and an empty attribute value all give "".
            // Callers throughout this class treat "" as absent.
            XmlNode childNode = node.SelectSingleNode(xpath, nsManager);
            if (childNode != null)
            {
                // The attribute is looked up by qualified name, such as "w:val". This works for
                // WordprocessingML parts that use the usual w prefix.
                XmlAttribute attr = childNode.Attributes[attribute];
                if (attr != null)
                {
                    val = attr.Value;
                }
            }
            return val;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ilvlノードから対応するlvlノードを取得する
        /// </summary>
        /// <param name="ilvlVal">ilvl属性値</param>
        /// <param name="numIdVal">numId属性値</param>
        /// <returns>lvl要素ノード</returns>
        //---------------------------------------------------------------------
        private XmlNode GetlvlNode(string ilvlVal, string numIdVal)
        {
            // GetlvlNode follows a two-step chain: w:num with the numId gives an abstractNumId,
            // and the w:abstractNum with that id gives the w:lvl for the ilvl.
            XmlNode lvlNode = null;
            DocumentFormat.OpenXml.Packaging.NumberingDefinitionsPart numberingDefinitionsPart = this.mainDocumentPart.NumberingDefinitionsPart;
            XmlDocument numberingDefinitionsDocument = new XmlDocument();
            numberingDefinitionsDocument.XmlResolver = null;
            if (numberingDefinitionsPart != null)
            {
                // Without a numbering part the document stays empty, so the query below returns
                // null and the method returns null without throwing.
                numberingDefinitionsDocument.Load(numberingDefinitionsPart.GetStream());
            }
            // Example: numIdVal "3" finds w:num w:numId="3". If its w:abstractNumId has w:val="1",
            // the lookup below searches w:abstractNum w:abstractNumId="1" for w:lvl w:ilvl equal
            // to ilvlVal.
            XmlNode numNode = numberingDefinitionsDocument.SelectSingleNode(
                string.Format("w:numbering/w:num[@w:numId='{0}']/w:abstractNumId", numIdVal), nsManager);
            if (numNode != null)
            {
                XmlAttribute valAttribute = numNode.Attributes["w:val"];
                if (valAttribute != null)
                {
                    lvlNode = numberingDefinitionsDocument.SelectSingleNode(
                        string.Format("w:numbering/w:abstractNum[@w:abstractNumId='{0}']/w:lvl[@w:ilvl='{1}']",
                            valAttribute.Value, ilvlVal), nsManager);
                }
            }
            return lvlNode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:numPr要素ノードからintro属性やstartnum属性の設定を取得する
        /// </summary>
        //---------------------------------------------------------------------
        private IntroAndStartnumSetting GetIntroAndStartnumSetting(XmlNode numPrNode)
        {
            IntroAndStartnumSetting setting = new IntroAndStartnumSetting();
            // A numPr without w:ilvl is treated as level 0, so a plain numbered paragraph resolves
            // to the first level of its list.
            string ilvlVal = GetAttributeValue(numPrNode, "w:ilvl", "w:val");
            if (ilvlVal == "")
            {
                ilvlVal = "0";
            }
            string numIdVal = GetAttributeValue(numPrNode, "w:numId", "w:val");
            // Without a numId the setting is returned as freshly constructed, with none of its
            // fields set here. The caller still copies its Intro into the paragraph attributes.
            if (numIdVal != "")
            {
                int ilvlValInt;
                // Non-numeric ilvl or numId makes the method return null, and GetIntroAndStartnum
                // then leaves the paragraph attributes unchanged.
                if (int.TryParse(ilvlVal, out ilvlValInt))
                {
                    setting.Ilvl = ilvlValInt;
                }
                else
                {
                    return null;
                }
                int numIdValInt;
                if (int.TryParse(numIdVal, out numIdValInt))
                {
                    setting.NumId = numIdValInt;
                }
                else
                {
                    return null;
                }
                // The lookup uses the string forms, so an ilvl defaulted to "0" above is searched
                // as w:ilvl="0".
                XmlNode lvlNode = GetlvlNode(ilvlVal, numIdVal);
                if (lvlNode != null)
                {
                    string numFmtVal = GetAttributeValue(lvlNode, "w:numFmt", "w:val");
                    // Bullet levels take their bullet glyph text as Intro and no start number.
                    // Every other format gets Intro "1" and the level's w:start value, which is ""
                    // when w:start is absent.
                    if (numFmtVal == "bullet")
                    {
                        string lvlTextVal = GetAttributeValue(lvlNode, "w:lvlText", "w:val");
                        setting.Intro = lvlTextVal;
                        setting.Startnum = "";
                    }
                    else
                    {
                        setting.Intro = "1";
                        setting.Startnum = GetAttributeValue(lvlNode, "w:start", "w:val");
                    }
                }
            }
            return setting;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ilvlノードから対応するリスト項目の情報を取得する
        /// </summary>
        /// <param name="node">ilvl属性ノードの親要素</param>
        /// <returns>li要素＋レベル(階層)</returns>
        //---------------------------------------------------------------------
        private string GetListItemInfo(XmlNode node)
        {
            string info = "";
            // Only levels 0, 1 and 2 map to li1, li2 and li3. A deeper level, or a missing ilvl,
            // returns "", and CheckPNode then leaves Li unset for that numPr.
            string val = GetAttributeValue(node, "w:ilvl", "w:val");
            if (val != "")
            {
                if (val == "0")
                {
                    info = "li1";
                }
                else if (val == "1")
                {
                    info = "li2";
                }
                else if (val == "2")
                {
                    info = "li3";
                }
            }
            return info;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 引数の属性を持っていたらemStartを返す
        /// </summary>
        /// <param name="rPrNode">w:rPr要素ノード</param>
        /// <param name="emElement">属性タイプ名</param>
        /// <param name="type">意味付け属性名</param>
        /// <param name="name">検索したい要素名</param>
        //---------------------------------------------------------------------
        private bool CheckInlineElement(XmlNode rPrNode, ref XmlElement emElement, XmlDocument newXmlDoc, string type, string name)
        {
            // This wraps one element name in a list so both overloads share the matching and
            // em-building logic below.
            ArrayList list = new ArrayList();
            list.Add(name);
            return CheckInlineElement(rPrNode, ref emElement, newXmlDoc, type, list);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 引数の属性を持っていたらemStartを返す
        /// </summary>
        /// <param name="rPrNode">w:rPr要素ノード</param>
        /// <param name="emElement">属性タイプ名</param>
        /// <param name="type">意味付け属性名</param>
        /// <param name="nameList">検索したい要素名</param>
        //---------------------------------------------------------------------
        private bool CheckInlineElement(XmlNode rPrNode, ref XmlElement emElement, XmlDocument newXmlDoc, string type, ArrayList nameList)
        {
            // Any one listed property that is on decides the match. Example for color: w:color,
            // w:highlight and w:shd are tried in order, and the first one present and not switched
            // off ends the loop.
            bool match = false;
            foreach (string name in nameList)
            {
                XmlNode node = rPrNode.SelectSingleNode(name, nsManager);
                if (node != null)
                {
                    XmlAttribute valAttr = node.Attributes["w:val"];
                    if (valAttr == null)
                    {
                        match = true;
                        break;
                    }
                    // A property with no w:val counts as on. "off" and "false" in any case, and
                    // "0", count as off. Any other value is on, so <w:b w:val="1"/> matches and
                    // <w:b w:val="0"/> does not.
                    if (valAttr.Value.ToLower() != "off" && valAttr.Value != "0" && valAttr.Value.ToLower() != "false")
                    {
                        match = true;
                        break;
                    }
                }
            }
            if (match)
            {
                XmlAttribute attr = newXmlDoc.CreateAttribute("type");
                attr.Value = type;
                // The first matching category creates the outer em. Later ones are nested under
                // the deepest last child, so a bold italic run becomes <em type="italic"><em
                // type="bold"/></em>. The run text is later placed in the innermost element.
                if (emElement == null)
                {
                    emElement = newXmlDoc.CreateElement("em");
                    emElement.Attributes.Append(attr);
                }
                else
                {
                    // When emElement is a blockquote, set by CreateInlineElement for quote styles,
                    // the first em lands directly inside it through the else branch below.
                    XmlElement childNode = newXmlDoc.CreateElement("em");
                    childNode.Attributes.Append(attr);
                    if (emElement.ChildNodes.Count > 0)
                    {
                        // The walk down LastChild finds the current innermost element, so every
                        // new category nests one level deeper and forms a single chain.
                        XmlNode deepestNode = emElement.LastChild;
                        while (deepestNode.ChildNodes.Count > 0)
                        {
                            deepestNode = deepestNode.LastChild;
                        }
                        deepestNode.AppendChild(childNode.Clone());
                    }
                    else
                    {
                        emElement.AppendChild(childNode.Clone());
                    }
                }
                return true;
            }
            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 実際の意味付けをする装飾要素の記述を行う
        /// </summary>
        /// <param name="rPrNode">w:rPr要素ノード</param>
        /// <param name="emElement">属性タイプ名</param>
        //---------------------------------------------------------------------
        private void CreateInlineElement(XmlNode rPrNode, ref XmlElement emElement, XmlDocument newXmlDoc)
        {
            // The two lists group several run properties into one em type each. Any of the
            // color-like properties gives type "color", and any property in otherList gives
            // "other".
            ArrayList colorList = new ArrayList();
            colorList.Add("w:color");
            colorList.Add("w:highlight");
            colorList.Add("w:shd");
            ArrayList otherList = new ArrayList();
            otherList.Add("w:bdr");
            otherList.Add("w:caps");
            otherList.Add("w:dstrike");
            otherList.Add("w:eastAsianLayout");
            otherList.Add("w:effect");
            otherList.Add("w:em");
            otherList.Add("w:emboss");
            otherList.Add("w:fitText");
            otherList.Add("w:imprint");
            otherList.Add("w:kern");
            otherList.Add("w:noProof");
            otherList.Add("w:outline");
            otherList.Add("w:position");
            otherList.Add("w:rtl");
            otherList.Add("w:shadow");
            otherList.Add("w:smallCaps");
            otherList.Add("w:snapToGrid");
            otherList.Add("w:spacing");
            otherList.Add("w:specVanish");
            otherList.Add("w:vanish");
            otherList.Add("w:vertAlign");
            otherList.Add("w:w");
            otherList.Add("w:webHidden");
            bool isItalic = false;
            bool isBold = false;
            bool isUnder = false;
            bool isColor = false;
            bool isFont = false;
            bool isStrike = false;
            bool isOther = false;
            // Properties from the run's character style are checked first. A category found there
            // is not checked again on the run itself, so one category never yields two em
            // elements.
            string val = GetAttributeValue(rPrNode, "w:rStyle", "w:val");
            if (val != "")
            {
                XmlNode styleNode = GetStyleNode(val);
                if (styleNode != null)
                {
                    XmlNode childRPrNode = styleNode.SelectSingleNode("w:rPr", nsManager);
                    if (childRPrNode != null)
                    {
                        string styleVal = GetAttributeValue(styleNode, "w:name", "w:val");
                        // These four style names, two of them in Japanese, mark quote text. The
                        // run's em chain is then rooted in a blockquote element instead of an em.
                        if (styleVal == "Quote" || styleVal == "Intense Quote" || styleVal == "引用文 (文字)" || styleVal == "引用文 2 (文字)")
                        {
                            emElement = newXmlDoc.CreateElement("blockquote");
                        }

                        // The check order fixes the nesting order from outer to inner: italic,
                        // bold, under, color, font, strike, other. Changing it changes the output
                        // markup and the sorted type lists compared by CheckSameInlineElement.
                        isItalic = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "italic", "w:i");
                        isBold = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "bold", "w:b");
                        isUnder = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "under", "w:u");
                        isColor = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "color", colorList);
                        isFont = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "font", "w:sz");
                        isStrike = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "strike", "w:strike");
                        isOther = CheckInlineElement(
                            childRPrNode, ref emElement, newXmlDoc, "other", otherList);
                    }
                }
            }
            // Direct run properties fill in the categories the style did not supply. Because the
            // guards only skip categories the style already matched, a direct w:val="0" cannot
            // cancel formatting that came from the style.
            if (isItalic == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "italic", "w:i");
            }
            if (isBold == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "bold", "w:b");
            }
            if (isUnder == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "under", "w:u");
            }
            if (isColor == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "color", colorList);
            }
            if (isFont == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "font", "w:sz");
            }
            if (isStrike == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "strike", "w:strike");
            }
            if (isOther == false)
            {
                CheckInlineElement(
                    rPrNode, ref emElement, newXmlDoc, "other", otherList);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 再帰的にXmlNodeを辿り、innterXmlをつなげていく
        /// </summary>
        /// <param name="rNode">w:r要素ノード</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        /// <param name="innerXml">出力されるXMLの文字列</param>
        //---------------------------------------------------------------------
        private void CreateInnerXmlForRun(XmlNode rNode, ref XmlDocument newXmlDoc, ref string innerXml)
        {
            // The run is rendered as its text, wrapped in the em chain built from its properties.
            // A run with no w:rPr is emitted as bare text.
            XmlElement emElement = null;
            XmlNode rPrNode = rNode.SelectSingleNode("w:rPr", nsManager);
            if (rPrNode != null)
            {
                CreateInlineElement(rPrNode, ref emElement, newXmlDoc);
            }
            // Only the first w:t of the run is used. Runs carrying only tabs, breaks, field codes
            // or drawings have no w:t and add nothing, even when formatting was found.
            XmlNode tNode = rNode.SelectSingleNode("w:t", nsManager);
            if (tNode != null)
            {
                if (emElement != null)
                {
                    // The text goes into the innermost element of the chain. Example: for italic
                    // plus bold with text "x", the result is <em type="italic"><em
                    // type="bold">x</em></em>.
                    if (emElement.ChildNodes.Count > 0)
                    {
                        XmlNode deepestNode = emElement.LastChild;
                        while (deepestNode.ChildNodes.Count > 0)
                        {
                            deepestNode = deepestNode.LastChild;
                        }
                        deepestNode.InnerXml = tNode.InnerXml;
                    }
                    else
                    {
                        emElement.InnerXml = tNode.InnerXml;
                    }

                    // The finished element is serialized and appended as a string, so innerXml is
                    // a markup fragment that a later InnerXml assignment parses back into nodes.
                    innerXml = innerXml + emElement.OuterXml;
                }
                else
                {
                    // InnerXml is used rather than InnerText, so characters such as & stay escaped
                    // as &amp; in the fragment and remain valid markup when it is reparsed.
                    innerXml = innerXml + tNode.InnerXml;
                }

            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:r要素ノードのリストからInnerXmlを作る
        /// </summary>
        /// <param name="rNodes">w:r要素ノードリスト</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        /// <returns></returns>
        //---------------------------------------------------------------------
        private string CreateInnerXmlForTable(XmlNodeList rNodes, XmlDocument newXmlDoc, ref ParaManage paraManage)
        {
            // The XmlNodeList is copied into an ArrayList because CreateInnerXml takes an
            // ArrayList, which CheckPNode also builds with synthetic marker elements mixed in.
            ArrayList childRNodes = new ArrayList();
            foreach (XmlNode node in rNodes)
            {
                childRNodes.Add(node);
            }
            ParaAttributes paraAttr = new ParaAttributes();
            // Mode 1 returns the fragment instead of adding para elements. A null body node is
            // acceptable here because mode 1 never reaches AddParaNode.
            return CreateInnerXml(1, childRNodes, newXmlDoc, null, ref paraManage, ref paraAttr);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:r要素ノードのリストからInnerXmlを作る
        /// </summary>
        /// <param name="mode">0:para要素 1:td要素</param>
        /// <param name="rNodes">w:r要素ノードリスト</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        /// <param name="newBodyNode">newXmlDocに作成したbody要素</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        /// <param name="paraAttr">段落要素noteに加える(intro属性等)を取り扱う構造体</param>
        /// <returns></returns>
        //---------------------------------------------------------------------
        private string CreateInnerXml(
            int mode,
            ArrayList rNodes,
            XmlDocument newXmlDoc,
            XmlNode newBodyNode,
            ref ParaManage paraManage,
            ref ParaAttributes paraAttr)
        {
            // The list may mix w:r runs, m:oMath nodes and synthetic hyperlinkStart/hyperlinkEnd
            // and blockquoteStart/blockquoteEnd markers. Each node type appends its own markup to
            // innerXml. The flags and uri track open a and blockquote tags so a horizontal rule
            // split can close and reopen them.
            string innerXml = "";
            bool isHyperlinkStart = false;
            string uri = "";
            bool isBlockquoteStart = false;
            foreach (XmlNode node in rNodes)
            {
                if (node.Name == "w:r")
                {
                    // BrInserted is carried in paraManage across calls. A page break is turned
                    // into a page element at the next run that is processed, in this list or in
                    // the next one. The number is consumed and the flag cleared, so each break
                    // yields exactly one page element.
                    if (paraManage.BrInserted)
                    {
                        innerXml = innerXml + "<page pagenum=\"" + paraManage.Pagenum.ToString() + "\" />";
                        paraManage.Pagenum++;
                        paraManage.BrInserted = false;
                    }
                    else
                    {
                        // The rendered page break is considered only when no pending explicit
                        // break was consumed on this run, so one run does not produce two page
                        // elements.
                        XmlNode lastRenderedPageBreakNode =
                            node.SelectSingleNode("w:lastRenderedPageBreak", nsManager);
                        if (lastRenderedPageBreakNode != null)
                        {
                            innerXml = innerXml + "<page pagenum=\"" + paraManage.Pagenum.ToString() + "\" />";
                            paraManage.Pagenum++;
                        }
                    }
                    // A run whose br has w:type="page" marks a pending page; a br with no type or
                    // another type is ignored.
                    string brVal = GetAttributeValue(node, "w:br","w:type");
                    if (brVal == "page")
                    {
                        paraManage.BrInserted = true;
                        // The rest of this run is skipped; the following runs and markers of the
                        // list are still emitted, after the page element.
                        continue;
                    }

                    // Language detection runs per run only until the first positive result.
                    // Because the flag is latched, later runs skip these checks entirely.
                    if (isJapaneseDocument == false)
                    {
                        string rPrLangVal = GetAttributeValue(node, "w:rPr/w:lang", "w:val");
                        if (rPrLangVal != "")
                        {
                            // Both the w:val and w:eastAsia language attributes are tested against
                            // the same two literal values. Any other language value leaves the
                            // flag as it was.
                            if (rPrLangVal == "1041" || rPrLangVal == "ja-JP")
                            {
                                isJapaneseDocument = true;
                            }
                        }
                        string rPrLangValEA = GetAttributeValue(node, "w:rPr/w:lang", "w:eastAsia");
                        if (rPrLangValEA != "")
                        {
                            if (rPrLangValEA == "1041" || rPrLangValEA == "ja-JP")
                            {
                                isJapaneseDocument = true;
                            }
                        }
                        string nodeInnerText = node.InnerText;
                        // The text's Shift_JIS byte count is compared with its character count.
                        // Example: "abc" encodes to 3 bytes for 3 characters, so no change. "日本"
                        // encodes to 4 bytes for 2 characters, so the document is marked Japanese.
                        // This needs the provider registered in the constructor.
                        Encoding enc = Encoding.GetEncoding("Shift_JIS");
                        int byteCount = enc.GetByteCount(nodeInnerText);
                        if (byteCount != nodeInnerText.Length)
                        {
                            isJapaneseDocument = true;
                        }
                    }
                    if (mode == 0)
                    {
                        // Only paragraph mode handles horizontal rules. In table cells a rule run
                        // gets no special treatment and simply goes through the normal run
                        // rendering below.
                        string hr = GetAttributeValue(node, "w:pict/v:rect", "o:hr");
                        if (hr == "t" || hr == "true")
                        {
                            //XmlDocument内に人口的にpara要素を作ってやる
                            if (innerXml != "")
                            {
                                if (isHyperlinkStart)
                                {
                                    innerXml += "</a>";
                                }
                                if (isBlockquoteStart)
                                {
                                    innerXml += "</blockquote>";
                                }
                                // The same paraAttr is passed for every para split from this list,
                                // so each piece gets the same type, intro and startnum attributes.
                                AddParaNode(newXmlDoc, newBodyNode, innerXml, paraManage.Id, ref paraAttr);
                                innerXml = "";
                                paraManage.Id++;
                            }
                            ArrayList paraAttrList = new ArrayList();
                            paraAttrList.Add(new MyXmlAttribute("id", paraManage.Id.ToString()));
                            paraAttrList.Add(new MyXmlAttribute("type", "hr"));
                            // The hr para is built directly with id and type "hr" and no content,
                            // bypassing AddParaNode and its attribute rules.
                            CreateXmlNode(newXmlDoc, "para", "", newBodyNode, paraAttrList);
                            paraManage.Id++;
                            // The tags closed before the split are reopened in the same nesting
                            // order, blockquote outside and a inside, so the remaining text stays
                            // wrapped. The stored uri is reused for the reopened link.
                            if (isBlockquoteStart)
                            {
                                innerXml += "<blockquote>";
                            }
                            if (isHyperlinkStart)
                            {
                                innerXml = innerXml + "<a href=\"" + uri + "\">";
                            }
                        }
                    }
                    // The note number comes from paraManage's running counter, not from the Word
                    // id, so numbering follows the order in which references are met across the
                    // whole body, including tables.
                    string idFootnote = GetAttributeValue(node, "w:footnoteReference", "w:id");
                    if (idFootnote != "")
                    {
                        innerXml +=
                            "<footnote notenum=\"" + paraManage.FootnoteNumber + "\">" +
                            GetFootnoteText(idFootnote) + "</footnote>";
                        paraManage.FootnoteNumber++;
                    }
                    string idAnnotation = GetAttributeValue(node, "w:endnoteReference", "w:id");
                    if (idAnnotation != "")
                    {
                        innerXml +=
                            "<annotation notenum=\"" + paraManage.AnnotationNumber + "\">" +
                            GetEndnoteText(idAnnotation) + "</annotation>";
                        paraManage.AnnotationNumber++;
                    }
                    // A ruby run renders its base runs with styling inside rb and its reading
                    // inside rt. The run's own text, if any, is not emitted separately in this
                    // branch.
                    XmlNode rubyNode = node.SelectSingleNode("w:ruby", nsManager);
                    if (rubyNode != null)
                    {
                        innerXml += "<ruby>";
                        XmlNode rubyBaseNode = rubyNode.SelectSingleNode("w:rubyBase", nsManager);
                        if (rubyBaseNode != null)
                        {
                            innerXml += "<rb>";
                            // The descendant search collects runs at any depth under rubyBase, so
                            // base runs inside nested wrappers are still rendered.
                            XmlNodeList rNodesInRubyBase = rubyBaseNode.SelectNodes(".//w:r", nsManager);
                            foreach (XmlNode rNodeInRubyBase in rNodesInRubyBase)
                            {
                                CreateInnerXmlForRun(rNodeInRubyBase, ref newXmlDoc, ref innerXml);
                            }
                            innerXml += "</rb>";
                        }
                        XmlNode rtNode = rubyNode.SelectSingleNode("w:rt", nsManager);
                        if (rtNode != null)
                        {
                            innerXml += "<rt>";
                            XmlNodeList rNodesInRt = rtNode.SelectNodes(".//w:r", nsManager);
                            foreach (XmlNode rNodeInRt in rNodesInRt)
                            {
                                // Reading text is taken from w:t alone, so styling inside the ruby
                                // reading is dropped. The base text keeps its styling through
                                // CreateInnerXmlForRun.
                                XmlNode tNodeInRt = rNodeInRt.SelectSingleNode("w:t", nsManager);
                                innerXml += tNodeInRt.InnerXml;
                            }
                            innerXml += "</rt>";
                        }
                        innerXml += "</ruby>";

                    }
                    else if (node.ParentNode.Name != "w:rt" && node.ParentNode.Name != "w:rubyBase")
                    {
                        // Runs whose parent is w:rt or w:rubyBase can reach this list through the
                        // descendant searches in CheckPNode. They are skipped here because the
                        // enclosing ruby run already emitted them, and emitting them again would
                        // duplicate the text.
                        CreateInnerXmlForRun(node, ref newXmlDoc, ref innerXml);
                    }

                }

                else if (node.Name == "hyperlinkStart")
                {
                    // The marker's InnerXml is the URI text as escaped by XmlDocument, so an &
                    // arrives already as &amp; inside the attribute.
                    innerXml = innerXml + "<a href=\"" + node.InnerXml + "\">";
                    // The uri is remembered so a horizontal rule inside the link can reopen the a
                    // tag with the same href.
                    isHyperlinkStart = true;
                    uri = node.InnerXml;
                }
                else if (node.Name == "hyperlinkEnd")
                {
                    // hyperlinkEnd is added by CheckPNode only when a start was added, so the a
                    // tags stay balanced within one list.
                    innerXml += "</a>";
                    isHyperlinkStart = false;
                }

                else if (node.Name == "blockquoteStart")
                {
                    innerXml += "<blockquote>";
                    isBlockquoteStart = true;
                }
                else if (node.Name == "blockquoteEnd")
                {
                    innerXml += "</blockquote>";
                    isBlockquoteStart = false;
                }
                else if (node.Name == "m:oMath")
                {
                    // A formula becomes an em of type math holding only the concatenated m:t text.
                    // Example: m:t nodes "x", "=" and "1" give <em type="math">x=1</em>, and the
                    // structure of fractions or scripts is lost.
                    XmlElement emElement = newXmlDoc.CreateElement("em");
                    XmlAttribute attr = newXmlDoc.CreateAttribute("type");
                    attr.Value = "math";
                    emElement.Attributes.Append(attr);
                    string mathText = "";
                    XmlNodeList mtNodes = node.SelectNodes(".//m:t", nsManager);
                    foreach (XmlNode mtNode in mtNodes)
                    {
                        mathText += mtNode.InnerXml;
                    }
                    emElement.InnerXml = mathText;
                    innerXml += emElement.OuterXml;
                }
            }
            // In paragraph mode the fragment is turned into a para here. An empty fragment, for
            // example a paragraph with no text, creates no para and consumes no id.
            if (mode == 0)
            {
                if (innerXml != "")
                {
                    AddParaNode(newXmlDoc, newBodyNode, innerXml, paraManage.Id, ref paraAttr);
                    paraManage.Id++;
                }
                // Mode 0 returns "" because its output already went into newBodyNode. Callers in
                // paragraph mode ignore the return value.
                return "";
            }
            return innerXml;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:numPr要素ノードから各属性を取得する
        /// </summary>
        /// <param name="numPrNode">w:numPr要素ノード</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        /// <param name="paraAttr">段落要素noteに加える(intro属性等)を取り扱う構造体</param>
        //---------------------------------------------------------------------
        private void GetIntroAndStartnum(XmlNode numPrNode, ref ParaManage paraManage, ref ParaAttributes paraAttr)
        {

            // A null setting means the numPr's ilvl or numId was not numeric, and the paragraph
            // attributes are left as they were.
            IntroAndStartnumSetting introAndStartnumSetting = GetIntroAndStartnumSetting(numPrNode);
            if (introAndStartnumSetting == null)
            {
                return;
            }
            // Intro is copied whenever a setting exists, but Startnum only on first sight below.
            // This is how a list keeps its intro on every item while carrying startnum only once.
            paraAttr.Intro = introAndStartnumSetting.Intro;
            bool isExistsNumId = false;//同じ度段落はintroとstartnumが不必要なので
            bool isExistsIlvl = false;//isExistsNumIdとisExistsIlvlで判定
            // The search checks whether this numId was seen before and, if so, whether this ilvl
            // is anywhere in IlvlList. IlvlList is one list shared by all numIds, not a per-list
            // record.
            for (int i = 0; i < paraManage.NumIdList.Count; i++)
            {
                if ((int)paraManage.NumIdList[i] == introAndStartnumSetting.NumId)
                {
                    isExistsNumId = true;
                    for (int j = 0; j < paraManage.IlvlList.Count; j++)
                    {
                        if ((int)paraManage.IlvlList[j] == introAndStartnumSetting.Ilvl)
                        {
                            isExistsIlvl = true;
                        }
                    }
                }
            }
            // Startnum is written when either the numId or the ilvl is new. Example: numId 3 ilvl
            // 0 first gives startnum, and the lists become [3] and [0]. A second numId 3 ilvl 0
            // gives none. Then numId 4 ilvl 0 is a new numId, so it gives startnum again.
            if (!isExistsNumId || !isExistsIlvl)
            {
                paraAttr.Startnum = introAndStartnumSetting.Startnum;
            }
            // Both lists only grow during one conversion, because paraManage lives for the whole
            // body walk in CreateChildOfBodyNode.
            if (!isExistsNumId)
            {
                paraManage.NumIdList.Add(introAndStartnumSetting.NumId);
            }
            if (!isExistsIlvl)
            {
                paraManage.IlvlList.Add(introAndStartnumSetting.Ilvl);
            }

        }

        //---------------------------------------------------------------------
        /// <summary>
        /// para配下の要素に共通したタイプを意味付けをする要素がある場合
        /// それだけを残して上位に配置する
        /// </summary>
        /// <param name="paraNode">para要素オブジェクト</param>
        /// <returns>para要素オブジェクトのInnerXmlをXMLの文字列にしたもの</returns>
        //---------------------------------------------------------------------
        private string CheckSameInlineElement(XmlDocument newXmlDoc, XmlNode paraNode)
        {
            // The method collapses styling that every child of the element shares. If each child
            // holds em markup and every top-level em chain carries the same sorted set of types,
            // each top-level em is replaced by its plain text. Otherwise the content is returned
            // unchanged.
            ArrayList emTypeList = new ArrayList();
            bool SameElementFlag = true;
            bool firstStepFlag = false;
            // Text nodes and non-em children without em descendants make emNodeList empty. That
            // stops the scan with the flag false, so a para that mixes plain and styled text keeps
            // all its em markup.
            foreach (XmlNode node in paraNode.ChildNodes)
            {
                XmlNodeList emNodes = node.SelectNodes(".//em");
                ArrayList emNodeList = new ArrayList();
                if (node.Name == "em")
                {
                    emNodeList.Add(node);
                }
                foreach (XmlNode emNode in emNodes)
                {
                    emNodeList.Add(emNode);
                }
                if (emNodeList.Count == 0)
                {
                    SameElementFlag = false;
                    break;
                }
                // The list holds the child itself, if it is an em, followed by its em descendants.
                // Nested ems are skipped, so each chain is compared once through its outermost em.
                for (int i = 0; i < emNodeList.Count; i++)
                {
                    XmlNode emNode = (XmlNode)emNodeList[i];
                    if (emNode.ParentNode != null)
                    {
                        if (emNode.ParentNode.Name == "em") { continue; }
                    }
                    // The first top-level em chain sets the reference type list. Every later chain
                    // is compared against it after sorting.
                    if (firstStepFlag == false)
                    {
                        if (emNode.Attributes["type"] != null)
                        {
                            emTypeList.Add(emNode.Attributes["type"].Value);
                            // The chain is walked down the LastChild path, which is the path
                            // CheckInlineElement builds. Example: <em type="italic"><em
                            // type="bold">x</em></em> yields ["italic", "bold"], sorted to
                            // ["bold", "italic"].
                            XmlNode deepestNode = emNode.LastChild;
                            if (deepestNode.Name == "em")
                            {
                                if (deepestNode.Attributes["type"] == null)
                                {
                                    continue;
                                }
                                emTypeList.Add(deepestNode.Attributes["type"].Value);
                            }
                            while (deepestNode.ChildNodes.Count > 0)
                            {
                                deepestNode = deepestNode.LastChild;
                                if (deepestNode.Name == "em" && deepestNode.Attributes["type"] != null)
                                {
                                    emTypeList.Add(deepestNode.Attributes["type"].Value);
                                }
                            }
                            // Sorting makes the comparison ignore nesting order, so
                            // bold-inside-italic and italic-inside-bold count as the same set.
                            emTypeList.Sort();
                            firstStepFlag = true;
                        }
                    }
                    else
                    {
                        ArrayList emTypeListTemp = new ArrayList();
                        if (emNode.Attributes["type"] != null)
                        {
                            emTypeListTemp.Add(emNode.Attributes["type"].Value);
                            XmlNode deepestNode = emNode.LastChild;
                            if (deepestNode.Name == "em")
                            {
                                if (deepestNode.Attributes["type"] == null)
                                {
                                    continue;
                                }
                                emTypeListTemp.Add(deepestNode.Attributes["type"].Value);
                            }
                            while (deepestNode.ChildNodes.Count > 0)
                            {
                                deepestNode = deepestNode.LastChild;
                                if (deepestNode.Name == "em" && deepestNode.Attributes["type"] != null)
                                {
                                    emTypeListTemp.Add(deepestNode.Attributes["type"].Value);
                                }
                            }
                            emTypeListTemp.Sort();
                            // A chain with a different number of types ends the em loop for this
                            // child with the flag false. The outer loop keeps scanning, but the
                            // flag is never set back to true.
                            if (emTypeList.Count != emTypeListTemp.Count)
                            {
                                SameElementFlag = false;
                                break;
                            }
                            // Types are compared position by position in sorted order. Example:
                            // ["bold"] against ["bold", "italic"] already failed on count, and
                            // ["bold"] against ["under"] fails here.
                            for (int m = 0; m < emTypeList.Count; m++)
                            {
                                if (emTypeList[m].ToString() != emTypeListTemp[m].ToString())
                                {
                                    SameElementFlag = false;
                                    break;
                                }
                            }
                        }

                    }

                }
            }
            // Example: <em type="bold">A</em><em type="bold">B</em> shares ["bold"], so both ems
            // are replaced and the result is the plain text "AB".
            if (SameElementFlag)
            {
                XmlNodeList emList = paraNode.SelectNodes(".//em");
                for (int i = 0; i < emList.Count; i++)
                {
                    if (emList[i].ParentNode != null)
                    {
                        if (emList[i].ParentNode.Name == "em") { continue; }
                    }
                    // A temporary Text element holds the em's InnerText, and its tags are stripped
                    // from the string below. The em's markup is therefore replaced by text only.
                    // Replacing through ParentNode also works for ems inside an a element.
                    XmlElement firstChild = newXmlDoc.CreateElement("Text");//元のXmlDocumentのノードを指し示してる参照が消える
                    firstChild.InnerText = emList[i].InnerText;
                    emList[i].ParentNode.ReplaceChild(firstChild, emList[i]);
                }
            }
            {
                // The content is returned as a string. Callers assign it back through InnerXml, so
                // the temporary Text tags must be removed here first.
                string innerXml = paraNode.InnerXml;
                innerXml = innerXml.Replace(@"<Text>", @"");
                innerXml = innerXml.Replace(@"</Text>", @"");
                return innerXml;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// para要素を作り属性のセットする
        /// </summary>
        /// <param name="newXmlDoc">作るXmlDocument</param>
        /// <param name="newBodyNode">newXmlDocのbody要素</param>
        /// <param name="innerXml">para要素に作るInnerXml</param>
        /// <param name="paraId">para要素に作るid属性</param>
        /// <param name="paraAttr"></param>
        //---------------------------------------------------------------------
        private void AddParaNode(XmlDocument newXmlDoc, XmlNode newBodyNode, string innerXml, int paraId, ref ParaAttributes paraAttr)
        {
            //XmlDocument内に新たにpara要素を作成する
            ArrayList paraAttrList = new ArrayList();
            // Every para gets an id. All other attributes depend on Type, which CreateParaNode
            // sets by precedence before the para is built.
            paraAttrList.Add(new MyXmlAttribute("id", paraId.ToString()));
            // intro and startnum are written only inside this branch. A numbered paragraph whose
            // Type came from something else still gets them, but a paragraph with no Type gets
            // neither even if Intro was set.
            if (paraAttr.Type != "")
            {
                paraAttrList.Add(new MyXmlAttribute("type", paraAttr.Type));
                if (paraAttr.Type == "index")
                {
                    paraAttrList.Add(new MyXmlAttribute("idref", paraAttr.Idref));
                }

                // Bullets have a glyph as intro and an empty startnum, so startnum is written only
                // for numbered formats that were seen first per GetIntroAndStartnum.
                if (paraAttr.Intro != "")
                {
                    paraAttrList.Add(new MyXmlAttribute("intro", paraAttr.Intro));
                    if (paraAttr.Startnum != "")
                    {
                        paraAttrList.Add(new MyXmlAttribute("startnum", paraAttr.Startnum));
                    }
                }
            }
            // The para is appended to the body before its content is parsed. If parsing the
            // fragment throws, the empty para remains, and the caller's per-element catch
            // continues with the next body child.
            XmlNode newParaNode = CreateXmlNode(newXmlDoc, "para", "", newBodyNode, paraAttrList);

            if (innerXml != "")
            {
                // The fragment is parsed once so CheckSameInlineElement can inspect real nodes,
                // then replaced by the method's string result.
                newParaNode.InnerXml = innerXml;
                //上位要素に共通するタイプを意味付けをする要素がある場合、上位に配置する
                newParaNode.InnerXml = CheckSameInlineElement(newXmlDoc, newParaNode);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:rPr要素ノードから各属性を取得する
        /// </summary>
        /// <param name="pPrNode">w:pPr要素ノード</param>
        /// <returns></returns>
        //---------------------------------------------------------------------
        private void GetInlineElementList(XmlNode pPrNode, ref ArrayList inlineElementList)
        {

            // The paragraph mark's run properties are read, first from its character style and
            // then directly. Categories are added to inlineElementList only when not already
            // present.
            XmlNode childNode = pPrNode.SelectSingleNode("w:rPr", nsManager);
            if (childNode == null)
            {
                return;
            }
            // The pipe-joined names form an XPath union, so one SelectNodes call tests every
            // "other" property at once. This list matches otherList in CreateInlineElement.
            string other = "w:bdr|w:caps|w:dstrike|w:eastAsianLayout|";
            other += "w:effect|w:em|w:emboss|w:fitText|w:imprint|";
            other += "w:kern|w:noProof|w:outline|w:position|w:rtl|";
            other += "w:shadow|w:smallCaps|w:snapToGrid|w:specVanish|";
            other += "w:vanish|w:vertAlign|w:w|w:webHidden";
            // The same style-first, then-direct order is used as in CreateInlineElement. Here only
            // presence is tested, with no check of w:val, so a property switched off with
            // w:val="0" still adds its category.
            string val = GetAttributeValue(childNode, "w:rStyle", "w:val");
            if (val != "")
            {
                XmlNode styleNode = GetStyleNode(val);
                if (styleNode != null)
                {
                    XmlNode childRPrNode = styleNode.SelectSingleNode("w:rPr", nsManager);
                    if (childRPrNode != null)
                    {
                        if (childRPrNode.SelectNodes("w:i", nsManager).Count > 0)
                        {
                            inlineElementList.Add("italic");
                        }
                        if (childRPrNode.SelectNodes("w:b", nsManager).Count > 0)
                        {
                            inlineElementList.Add("bold");
                        }
                        if (childRPrNode.SelectNodes("w:u", nsManager).Count > 0)
                        {
                            inlineElementList.Add("under");
                        }
                        if (childRPrNode.SelectNodes("w:color|w:highlight|w:shd", nsManager).Count > 0)
                        {
                            inlineElementList.Add("color");
                        }
                        if (childRPrNode.SelectNodes("w:sz", nsManager).Count > 0)
                        {
                            inlineElementList.Add("font");
                        }
                        if (childRPrNode.SelectNodes("w:strike", nsManager).Count > 0)
                        {
                            inlineElementList.Add("strike");
                        }
                        if (childRPrNode.SelectNodes(other, nsManager).Count > 0)
                        {
                            inlineElementList.Add("other");
                        }
                    }
                }
            }
            {
                // The Contains checks stop a category found through the style from being added a
                // second time. A caller-supplied list that already holds a category is not
                // extended with it.
                if (inlineElementList.Contains("italic") == false && childNode.SelectNodes("w:i", nsManager).Count > 0)
                {
                    inlineElementList.Add("italic");
                }
                if (inlineElementList.Contains("bold") == false && childNode.SelectNodes("w:b", nsManager).Count > 0)
                {
                    inlineElementList.Add("bold");
                }
                if (inlineElementList.Contains("under") == false && childNode.SelectNodes("w:u", nsManager).Count > 0)
                {
                    inlineElementList.Add("under");
                }
                if (inlineElementList.Contains("color") == false && childNode.SelectNodes("w:color|w:highlight|w:shd", nsManager).Count > 0)
                {
                    inlineElementList.Add("color");
                }
                if (inlineElementList.Contains("font") == false && childNode.SelectNodes("w:sz", nsManager).Count > 0)
                {
                    inlineElementList.Add("font");
                }
                if (inlineElementList.Contains("strike") == false && childNode.SelectNodes("w:strike", nsManager).Count > 0)
                {
                    inlineElementList.Add("strike");
                }
                if (inlineElementList.Contains("other") == false && childNode.SelectNodes(other, nsManager).Count > 0)
                {
                    inlineElementList.Add("other");
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// para要素のchildをチェックしてparaAttrを格納する
        /// w:rStyleには意味づけてあるものもあるので、inlineを装飾をチェックしてる
        /// </summary>
        /// <param name="pNode">w:p要素ノード</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        /// <param name="paraAttr">段落要素noteに加える(intro属性等)を取り扱う構造体</param>
        /// <param name="rNodeList">w:r要素ノードのリストを返す</param>
        //---------------------------------------------------------------------
        private void CheckPNode(XmlNode pNode, XmlDocument newXmlDoc, ref ParaManage paraManage, ref ParaAttributes paraAttr, ref ArrayList rNodeList)
        {
            // The paragraph's children are flattened into rNodeList in document order. paraAttr
            // collects style, list, alignment, quote and index information, and paraManage carries
            // TOC state and bookmarks across paragraphs.
            foreach (XmlNode childNode in pNode.ChildNodes)
            {
                if (childNode.Name == "w:fldSimple" || childNode.Name == "w:ins" || childNode.Name == "w:moveTo" || childNode.Name == "w:sdt" || childNode.Name == "w:smartTag")
                {
                    // Wrapper elements are flattened with a descendant search, so runs and
                    // formulas at any depth become part of this paragraph's list. Hyperlinks
                    // nested inside a wrapper get no hyperlinkStart marker.
                    XmlNodeList rNodesInChildNode = childNode.SelectNodes(".//w:r|.//m:oMath", nsManager);
                    foreach (XmlNode rNode in rNodesInChildNode)
                    {
                        if (rNode.Name == "w:r")
                        {
                            // For wrappers, TOC is looked for in the w:instrText of the run being
                            // added.
                            string innerXmlOfInstrText = GetInnerXml(rNode, "w:instrText");
                            if (innerXmlOfInstrText.Trim().IndexOf("TOC") == 0)
                            {
                                paraManage.TableOfContents = true;
                            }
                        }
                        rNodeList.Add(rNode);
                    }
                    continue;
                }

                if (childNode.Name == "w:r")
                {

                    // A field instruction that starts with "TOC" turns on TableOfContents. The
                    // state lives in paraManage, so it lasts across the following paragraphs until
                    // a run with w:fldChar of type "end" clears it.
                    string innerXmlOfInstrText = GetInnerXml(childNode, "w:instrText");
                    if (innerXmlOfInstrText.Trim().IndexOf("TOC") == 0)
                    {
                        paraManage.TableOfContents = true;
                    }
                    // Inside a TOC, any field end clears the state, including the end of a nested
                    // field within the TOC.
                    if (paraManage.TableOfContents)
                    {
                        string valOfChar = GetAttributeValue(childNode, "w:fldChar", "w:fldCharType");
                        if (valOfChar == "end")
                        {
                            paraManage.TableOfContents = false;
                        }
                    }
                    // A run is added even when it holds only field codes; CreateInnerXmlForRun
                    // then emits nothing for it, since it has no w:t.
                    rNodeList.Add(childNode);
                }


                else if (childNode.Name == "w:pPr")
                {
                    // Values from the paragraph style come first. A direct w:numPr processed below
                    // overrides Lilvl.
                    string pStyleVal = GetAttributeValue(childNode, "w:pStyle", "w:val");
                    if (pStyleVal != "")
                    {
                        //属性にpStyleがあるとき
                        XmlNode styleNode = GetStyleNode(pStyleVal);
                        if (styleNode != null)
                        {
                            // The heading or title result is stored on the flags read by
                            // CreateParaNode. Title and headings are kept apart because they get
                            // different type values.
                            paraAttr.Hlvl = GetTypeOfStyle(styleNode);
                            if (paraAttr.Hlvl != "")
                            {
                                if (paraAttr.Hlvl == "title")
                                {
                                    paraAttr.Title = true;
                                }
                                else
                                {
                                    paraAttr.H = true;
                                }
                            }
                            // Numbering inherited from the paragraph style is treated like direct
                            // numbering, and it goes through the same first-seen startnum
                            // bookkeeping.
                            XmlNode childpPrNode = styleNode.SelectSingleNode("w:pPr/w:numPr", nsManager);
                            if (childpPrNode != null)
                            {
                                paraAttr.Lilvl = GetListItemInfo(childpPrNode);
                                if (paraAttr.Lilvl != "")
                                {
                                    paraAttr.Li = true;
                                }
                                GetIntroAndStartnum(childpPrNode, ref paraManage, ref paraAttr);
                            }
                            // These are the same four quote style names tested for character
                            // styles in CreateInlineElement.
                            string val = GetAttributeValue(styleNode, "w:name", "w:val");
                            if (val == "Quote" || val == "Intense Quote" || val == "引用文 (文字)" || val == "引用文 2 (文字)")
                            {
                                paraAttr.Blockquote = true;
                            }

                        }
                    }
                    // A direct numPr overwrites Lilvl from the style. When its ilvl is missing,
                    // GetListItemInfo returns "" and Lilvl becomes "", while Li may still be true
                    // from the style.
                    XmlNode bodyNumPr = childNode.SelectSingleNode("w:numPr", nsManager);
                    if (bodyNumPr != null)
                    {
                        paraAttr.Lilvl = GetListItemInfo(bodyNumPr);
                        if (paraAttr.Lilvl != "")
                        {
                            paraAttr.Li = true;
                        }
                        GetIntroAndStartnum(bodyNumPr, ref paraManage, ref paraAttr);
                    }
                    // Alignment comes from direct paragraph properties only. Values other than
                    // center and right, such as both, leave both flags unset.
                    string jc = GetAttributeValue(childNode, "w:jc", "w:val");
                    // ※center/left/rightの属性チェックはrStyleと関係なし
                    if (jc == "center")
                    {
                        paraAttr.Center = true;
                    }
                    else if (jc == "right")
                    {
                        paraAttr.Right = true;
                    }
                }
                else if (childNode.Name == "w:hyperlink")
                {
                    // A hyperlink with an internal anchor inside an active TOC marks the whole
                    // paragraph as an index entry, and its anchor is kept as the bookmark name to
                    // resolve later.
                    if (paraManage.TableOfContents && childNode.Attributes["w:anchor"] != null && childNode.Attributes["w:anchor"].Value != null)
                    {
                        paraAttr.Index = true;
                        paraAttr.Idref = childNode.Attributes["w:anchor"].Value;
                    }

                    // The counter finds the first node, before which the start marker goes, and
                    // the last node, after which the end marker goes. Example: a hyperlink with
                    // two runs gives hyperlinkStart, run, run, hyperlinkEnd.
                    int hyperlinkRNodeCount = 0;
                    bool isInserted = false;
                    XmlNodeList rNodesInChildNode = childNode.SelectNodes(".//w:r|.//m:oMath", nsManager);
                    foreach (XmlNode rNode in rNodesInChildNode)
                    {
                        if (paraAttr.Index == false)
                        {
                            if (hyperlinkRNodeCount == 0)
                            {
                                // Index paragraphs get no a markup. Once Index is set, later
                                // hyperlinks in the same paragraph also skip their markers.
                                string uri = GetExternalUri(childNode);
                                if (uri != "")
                                {
                                    XmlElement hsElement = newXmlDoc.CreateElement("hyperlinkStart");
                                    hsElement.InnerText = uri;
                                    rNodeList.Add(hsElement);
                                    isInserted = true;
                                }
                            }
                        }
                        if (rNode.Name == "w:r")
                        {
                            string innerXmlOfInstrText = GetInnerXml(rNode, "w:instrText");
                            if (innerXmlOfInstrText.Trim().IndexOf("TOC") == 0)
                            {
                                paraManage.TableOfContents = true;
                            }
                        }
                        rNodeList.Add(rNode);
                        hyperlinkRNodeCount++;
                        if (paraAttr.Index == false)
                        {
                            // The end marker depends on isInserted, so it is written only when a
                            // start marker went in, which keeps the a tags paired.
                            if (rNodesInChildNode.Count == hyperlinkRNodeCount)
                            {
                                if (isInserted)
                                {
                                    XmlElement heElement = newXmlDoc.CreateElement("hyperlinkEnd");
                                    rNodeList.Add(heElement);
                                }
                            }
                        }
                    }
                }
                else if (childNode.Name == "w:bookmarkStart")
                {
                    // The bookmark is mapped to paraManage.Id, the id the next created para or
                    // table will take. The first occurrence of a name wins.
                    XmlAttribute paraName = childNode.Attributes["w:name"];
                    if (paraName != null)
                    {
                        if (paraManage.BookmarkHt.ContainsKey(paraName.Value) == false)
                        {
                            paraManage.BookmarkHt.Add(paraName.Value, paraManage.Id);
                        }
                    }
                }
                else if (childNode.Name == "m:oMathPara")
                {
                    // This collects every formula under this oMathPara node.
                    XmlNodeList oMathNodes = childNode.SelectNodes(".//m:oMath", nsManager);
                    // Each formula in the math paragraph is added separately. A hyperlink that is
                    // a direct child of the formula wraps just that formula in markers.
                    foreach (XmlNode oMathNode in oMathNodes)
                    {
                        bool isInserted = false;
                        XmlNode hyperlinkNode = oMathNode.SelectSingleNode("w:hyperlink", nsManager);
                        if (hyperlinkNode != null)
                        {
                            string uri = GetExternalUri(hyperlinkNode);
                            if (uri != "")
                            {
                                XmlElement hsElement = newXmlDoc.CreateElement("hyperlinkStart");
                                hsElement.InnerText = uri;
                                rNodeList.Add(hsElement);
                                isInserted = true;
                            }
                        }
                        rNodeList.Add(oMathNode);
                        if (isInserted)
                        {
                            XmlElement heElement = newXmlDoc.CreateElement("hyperlinkEnd");
                            rNodeList.Add(heElement);
                        }
                    }
                }
                else if (childNode.Name == "m:oMath")
                {
                    // A formula inline in the paragraph gets the same treatment as one inside
                    // m:oMathPara.
                    bool isInserted = false;
                    XmlNode hyperlinkNode = childNode.SelectSingleNode("w:hyperlink", nsManager);
                    if (hyperlinkNode != null)
                    {
                        string uri = GetExternalUri(hyperlinkNode);
                        if (uri != "")
                        {
                            XmlElement hsElement = newXmlDoc.CreateElement("hyperlinkStart");
                            hsElement.InnerText = uri;
                            rNodeList.Add(hsElement);
                            isInserted = true;
                        }
                    }
                    rNodeList.Add(childNode);
                    if (isInserted)
                    {
                        XmlElement heElement = newXmlDoc.CreateElement("hyperlinkEnd");
                        rNodeList.Add(heElement);
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// w:tbl要素ノードから、table要素等XmlNodeを作成する
        /// </summary>
        /// <param name="tblNode">w:tbl要素ノード</param>
        /// <param name="newBodyNode">作成したSBTifXMLのbody要素ノード</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        //---------------------------------------------------------------------
        private void CreateTable(XmlNode tblNode, XmlNode newBodyNode, XmlDocument newXmlDoc, ref ParaManage paraManage)
        {
            // Header cells depend on a table-level flag and a row-level flag. Without a tblLook
            // w:val, every cell becomes td.
            bool isUseFirstRow = false;
            string val = GetAttributeValue(tblNode, "w:tblPr/w:tblLook", "w:val");
            if (val != "")
            {//if firstRow="true"
                try
                {
                    // w:val is parsed as hexadecimal. Example: "04A0" is 0x04A0, and 0x04A0 &
                    // 0x0020 equals 0x0020, so header rows are enabled. A value that is not hex
                    // throws, and the exception is ignored.
                    int number = System.Convert.ToInt32(val, 16);
                    if ((number & 0x0020) == 0x0020)
                    {
                        isUseFirstRow = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            // ------------------------------------
            // table要素ノードの作成
            // ------------------------------------
            ArrayList paraAttrList = new ArrayList();
            // The table consumes one para id, so the ids of para and table elements form one
            // sequence in body order.
            paraAttrList.Add(new MyXmlAttribute("id", paraManage.Id.ToString()));
            XmlNode newTableNode = CreateXmlNode(newXmlDoc, "table", "", newBodyNode, paraAttrList);
            paraManage.Id++;
            XmlNodeList trNodes = tblNode.SelectNodes("w:tr", nsManager);
            foreach (XmlNode trNode in trNodes)
            {
                bool isTH = false;
                XmlNode newTrNode = CreateXmlNode(newXmlDoc, "tr", "", newTableNode);
                // A row counts as a header row when its cnfStyle w:val begins with the character
                // '1'. That row produces th cells only when the table flag above is also set.
                string cnfStyleVal = GetAttributeValue(trNode, "w:trPr/w:cnfStyle", "w:val");
                if (cnfStyleVal != "" && cnfStyleVal[0] == '1')
                {
                    isTH = true;
                }
                XmlNodeList tcNodes = trNode.SelectNodes("w:tc", nsManager);
                foreach (XmlNode tcNode in tcNodes)
                {
                    string tagName = "";
                    if (isUseFirstRow && isTH == true)
                    {
                        tagName = "th";
                    }
                    else
                    {
                        tagName = "td";
                    }
                    XmlNode newTdNode = CreateXmlNode(newXmlDoc, tagName, "", newTrNode);
                    string innerXml = "";
                    // Only direct w:p children of each cell are read. All of them are concatenated
                    // into one cell fragment, so paragraph boundaries and paragraph types inside a
                    // cell are not kept.
                    XmlNodeList pNodes = tcNode.SelectNodes("w:p", nsManager);
                    foreach (XmlNode pNode in pNodes)
                    {
                        ParaAttributes paraAttr = new ParaAttributes();
                        ArrayList childRNodes = new ArrayList();
                        CheckPNode(pNode, newXmlDoc, ref paraManage, ref paraAttr, ref childRNodes);
                        // Quote paragraphs in a cell are wrapped in block markers, the same as
                        // body paragraphs. Empty paragraphs are not wrapped, so no empty
                        // blockquote is produced.
                        if (paraAttr.Blockquote && childRNodes.Count > 0)
                        {
                            XmlElement blockquoteStartElement = newXmlDoc.CreateElement("blockquoteStart");
                            childRNodes.Insert(0, blockquoteStartElement);
                            XmlElement blockquoteEndElement = newXmlDoc.CreateElement("blockquoteEnd");
                            childRNodes.Add(blockquoteEndElement);
                        }
                        // Mode 1 returns markup instead of creating para elements. Page breaks,
                        // notes and ruby in cells still use and advance the shared paraManage
                        // counters.
                        innerXml += CreateInnerXml(
                            1, childRNodes, newXmlDoc, null, ref paraManage, ref paraAttr);
                    }
                    // Empty cells keep an empty th or td element. Filled cells go through the same
                    // shared-style collapse as paragraphs.
                    if (innerXml != "")
                    {
                        newTdNode.InnerXml = innerXml;
                        newTdNode.InnerXml = CheckSameInlineElement(newXmlDoc, newTdNode);
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// body要素の子para要素、table要素ノードを作成する
        /// </summary>
        /// <param name="newBodyNode">作成したSBTifXMLのbody要素ノード</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        /// <param name="childNode">w:body要素の子要素ノード</param>
        /// <param name="paraManage">XmlDocumentの段落要素ノード作成時に使用する情報を含むクラス</param>
        //---------------------------------------------------------------------
        private void CreateParaNode(XmlNode newBodyNode, XmlDocument newXmlDoc, XmlNode childNode, ref ParaManage paraManage)
        {
            // Each top-level table or paragraph is handled by its own path. Both paths share
            // paraManage, so ids, note numbers, page numbers and list state run on across the
            // whole body.
            if (childNode.Name == "w:tbl")
            {
                CreateTable(childNode, newBodyNode, newXmlDoc, ref paraManage);
            }
            else
            {
                ParaAttributes paraAttr = new ParaAttributes();
                ArrayList innerRNodeList = new ArrayList();
                CheckPNode(childNode, newXmlDoc, ref paraManage, ref paraAttr, ref innerRNodeList);
                // ------------------------------------
                // paraAttrのPara属性チェック部
                // ------------------------------------
                if (paraAttr.Index)
                {
                    // When several flags are set, the earlier branch wins: index, then title, then
                    // heading, then list item, then center, then right. Example: a centered
                    // heading gets its h level, not "center".
                    paraAttr.Type = "index";
                }
                else if (paraAttr.Title)
                {
                    paraAttr.Type = "title";
                }
                else if (paraAttr.H)
                {
                    paraAttr.Type = paraAttr.Hlvl;
                }
                else if (paraAttr.Li)
                {
                    paraAttr.Type = paraAttr.Lilvl;
                }
                else if (paraAttr.Center)
                {
                    paraAttr.Type = "center";
                }
                else if (paraAttr.Right)
                {
                    paraAttr.Type = "right";
                }
                // The block markers surround the whole run list, so CreateInnerXml opens one
                // blockquote at the start of the para and closes it at the end.
                if (paraAttr.Blockquote && innerRNodeList.Count > 0)
                {
                    XmlElement blockquoteStartElement = newXmlDoc.CreateElement("blockquoteStart");
                    innerRNodeList.Insert(0, blockquoteStartElement);
                    XmlElement blockquoteEndElement = newXmlDoc.CreateElement("blockquoteEnd");
                    innerRNodeList.Add(blockquoteEndElement);
                }
                // Paragraph mode creates zero or more para elements under the body itself,
                // depending on text and horizontal rules.
                CreateInnerXml(0, innerRNodeList, newXmlDoc, newBodyNode, ref paraManage, ref paraAttr);
            }
            // ------------------------------------
            // 索引を作成するためにブックマークのテーブル索引
            // の後処理
            // ------------------------------------

            XmlNodeList indexNodes = newXmlDoc.SelectNodes("//para[@type='index']");
            // The whole output is rescanned after each body child, so an index entry whose
            // bookmark appears in a later paragraph is resolved when that later paragraph has been
            // processed. Example: anchor "_Toc1" mapped to id 12 turns idref="_Toc1" into
            // idref="12".
            foreach (XmlNode indexNode in indexNodes)
            {
                XmlAttribute idrefAttribute = indexNode.Attributes["idref"];
                if (idrefAttribute != null)
                {
                    string indexNodeIdref = idrefAttribute.Value;
                    if (paraManage.BookmarkHt.ContainsKey(indexNodeIdref))
                    {
                        idrefAttribute.Value = paraManage.BookmarkHt[indexNodeIdref].ToString();
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// info要素ノードの子要素を作成する
        /// </summary>
        /// <param name="infoNode">作成したSBTifXMLのinfo要素ノード</param>
        //---------------------------------------------------------------------
        private void CreateChildOfInfoNode(XmlNode infoNode, XmlDocument xmlDoc)
        {

            //---------------------------------------------------------------------
            // Word文書からのメタ情報Part取得
            //---------------------------------------------------------------------
            // CoreFilePropertiesPart格納用のXMLドキュメント
            CoreFilePropertiesPart coreFilePropertiesPart = documentPackage.CoreFilePropertiesPart;
            // A missing property part leaves an empty document, and every lookup against it
            // returns null, so the matching info children are skipped rather than failing.
            XmlDocument coreFilePropertiesDocument = new XmlDocument();
            coreFilePropertiesDocument.XmlResolver = null;
            if (coreFilePropertiesPart != null)
            {
                coreFilePropertiesDocument.Load(coreFilePropertiesPart.GetStream());
            }

            // ExtendedFilePropertiesPart格納用のXMLドキュメント
            ExtendedFilePropertiesPart extendedFilePropertiesPart =
                    documentPackage.ExtendedFilePropertiesPart;
            XmlDocument extendedFilePropertiesDocument = new XmlDocument();
            extendedFilePropertiesDocument.XmlResolver = null;
            if (extendedFilePropertiesPart != null)
            {
                extendedFilePropertiesDocument.Load(extendedFilePropertiesPart.GetStream());
            }


            // CustomFilePropertiesPart格納用のXMLドキュメント
            CustomFilePropertiesPart customFilePropertiesPart =
                documentPackage.CustomFilePropertiesPart;
            XmlDocument customFilePropertiesDocument = new XmlDocument();
            customFilePropertiesDocument.XmlResolver = null;
            if (customFilePropertiesPart != null)
            {
                customFilePropertiesDocument.Load(customFilePropertiesPart.GetStream());
            }

            // ------------------------------------
            // 元のファイル名を記述する
            // ------------------------------------
            XmlNode origFileNameNode = CreateXmlNode(xmlDoc, "orig_file_name", "", infoNode);
            // The stored name is the path exactly as passed to ConvertToSBF, not just the file
            // name.
            origFileNameNode.InnerText = myFileName;
            // ExtendedFilePropertiesPartが無くても必ずある情報(？)
            XmlNode filterNode = CreateXmlNode(xmlDoc, "filter", "", infoNode);
            filterNode.InnerText = "OpenXML-SBF Conversion Library Ver.1.0.0";

            // ------------------------------------
            // dc要素の基本情報（文書に格納されるが公開しない）
            // ------------------------------------

            // タイトル                 cp:coreProperties/dc:title
            XmlNode dcTitleNode = CreateXmlNode(xmlDoc, "dc:title", XmlSchemas.dc, infoNode);
            // dc:title is created unconditionally, above, and stays empty when the core title is
            // missing or blank. That is why GetInfo finds it even then.
            XmlNode corePropsTitle = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/dc:title", nsManager);
            if (corePropsTitle != null && corePropsTitle.InnerText.Trim() != "")
            {
                dcTitleNode.InnerText = corePropsTitle.InnerText;
            }
            // タイトルが無くても副題が存在していれば作成する
            XmlNode corePropsSubject = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/dc:subject", nsManager);
            if (corePropsSubject != null && corePropsSubject.InnerText.Trim() != "")
            {
                // The subject goes into a subtitle element, while dc:subject below is filled from
                // cp:category. subtitle is not in SetInfo's ordered list.
                XmlNode subtitleNode = CreateXmlNode(xmlDoc, "subtitle", "", infoNode);
                subtitleNode.InnerText = corePropsSubject.InnerText;
            }

            // 作者                     cp:coreProperties/dc:creator
            XmlNode corePropsCreator = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/dc:creator", nsManager);
            if (corePropsCreator != null && corePropsCreator.InnerText.Trim() != "")
            {
                XmlNode dcCreatorNode = CreateXmlNode(xmlDoc, "dc:creator", XmlSchemas.dc, infoNode);
                dcCreatorNode.InnerText = corePropsCreator.InnerText;
            }

            // 題目                     cp:coreProperties/cp:category
            XmlNode corePropsCategory = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/cp:category", nsManager);
            // Each optional element is written only when its source text is not blank after
            // trimming, but the untrimmed text is what gets stored.
            if (corePropsCategory != null && corePropsCategory.InnerText.Trim() != "")
            {
                XmlNode dcSubjectNode = CreateXmlNode(xmlDoc, "dc:subject", XmlSchemas.dc, infoNode);
                dcSubjectNode.InnerText = corePropsCategory.InnerText;
            }

            // コメント                 cp:coreProperties/dc:description
            XmlNode corePropsDescription = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/dc:description", nsManager);
            if (corePropsDescription != null && corePropsDescription.InnerText.Trim() != "")
            {
                XmlNode dcDescriptionNode = CreateXmlNode(xmlDoc, "dc:description", XmlSchemas.dc, infoNode);
                dcDescriptionNode.InnerText = corePropsDescription.InnerText;
            }

            // ------------------------------------
            // dc要素の付随された情報（文書には格納されない）
            // ------------------------------------

            // 責任者                   ep:Properties/ep:Manager
            XmlNode extendedPropsManager = extendedFilePropertiesDocument.SelectSingleNode(
                "ep:Properties/ep:Manager", nsManager);
            if (extendedPropsManager != null && extendedPropsManager.InnerText.Trim() != "")
            {
                XmlNode dcPublisherNode = CreateXmlNode(xmlDoc, "dc:publisher", XmlSchemas.dc, infoNode);
                dcPublisherNode.InnerText = extendedPropsManager.InnerText;
            }

            // 変更日                   ファイルの更新日
            try
            {
                // Dates come from the file system timestamps of the source file, not from the
                // document's own properties. The "z" specifier writes the offset as hours without
                // minutes, for example "+9".
                DateTime lastModifyDt = System.IO.File.GetLastWriteTime(myFileName);
                XmlNode dcDateNode = CreateXmlNode(xmlDoc, "dc:date", XmlSchemas.dc, infoNode);
                dcDateNode.InnerText = lastModifyDt.ToString("yyyy-MM-ddTHH:mm:ssz");
            }
            catch (Exception)
            {
                // ファイルの更新日取得に失敗した場合、何もしない (ファイルの更新日を無視)
            }
            // 形式                     固定
            XmlNode dcFormatNode = CreateXmlNode(xmlDoc, "dc:format", XmlSchemas.dc, infoNode);
            // Open sets only the four listed types, so in practice the default branch is not
            // reached after a successful Open.
            switch (myFileType)
            {
                case DocFileTypes.Docx:
                    dcFormatNode.InnerText = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;

                case DocFileTypes.Docm:
                    dcFormatNode.InnerText = "application/vnd.ms-word.document.macroEnabled.12";
                    break;

                case DocFileTypes.Dotx:
                    dcFormatNode.InnerText = "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
                    break;

                case DocFileTypes.Dotm:
                    dcFormatNode.InnerText = "application/vnd.ms-word.template.macroEnabled.12";
                    break;

                default:
                    dcFormatNode.InnerText = "";
                    break;
            }

            // 識別子                   cp:coreProperties/dc:identifier
            XmlNode corePropsIdentifier = coreFilePropertiesDocument.SelectSingleNode(
                "cp:coreProperties/dc:identifier", nsManager);
            if (corePropsIdentifier != null && corePropsIdentifier.InnerText.Trim() != "")
            {
                XmlNode dcIdentifierNode = CreateXmlNode(xmlDoc, "dc:identifier", XmlSchemas.dc, infoNode);
                dcIdentifierNode.InnerText = corePropsIdentifier.InnerText;
            }

            // 関連ドキュメント         custom:Properties/custom:property[@name='リファレンス']
            XmlNode customPropsReference = customFilePropertiesDocument.SelectSingleNode(
                "custom:Properties/custom:property[@name='リファレンス']", nsManager);
            // The custom property is matched by a literal name attribute. Its InnerText includes
            // the text of its typed value child, and it is written even when blank.
            if (customPropsReference != null)
            {
                XmlNode dcRelationNode = CreateXmlNode(xmlDoc, "dc:relation", XmlSchemas.dc, infoNode);
                dcRelationNode.InnerText = customPropsReference.InnerText;
            }

            // 作成日                   ファイルの作成日
            try
            {
                // Creation and modification times are read in separate try blocks, so a failure on
                // one leaves the other element in place.
                DateTime createDt = System.IO.File.GetCreationTime(myFileName);
                XmlNode dcqCreatedNode = CreateXmlNode(xmlDoc, "dcq:created", XmlSchemas.dcq, infoNode);
                dcqCreatedNode.InnerText = createDt.ToString("yyyy-MM-ddTHH:mm:ssz");
            }
            catch (Exception)
            {
                // ファイルの作成日取得に失敗した場合、何もしない (ファイルの作成日を無視)
            }

            // 完了日                   custom:Properties/custom:property[@name='完了日']
            XmlNode customPropsFinish = customFilePropertiesDocument.SelectSingleNode(
                "custom:Properties/custom:property[@name='完了日']", nsManager);
            if (customPropsFinish != null)
            {
                XmlNode dcqIssuedNode = CreateXmlNode(xmlDoc, "dcq:issued", XmlSchemas.dcq, infoNode);
                dcqIssuedNode.InnerText = customPropsFinish.InnerText;
            }

            // 修正日                   ファイルの更新日
            try
            {
                DateTime lastModifyDt = System.IO.File.GetLastWriteTime(myFileName);
                XmlNode dcqModifiedNode = CreateXmlNode(xmlDoc, "dcq:modified", XmlSchemas.dcq, infoNode);
                dcqModifiedNode.InnerText = lastModifyDt.ToString("yyyy-MM-ddTHH:mm:ssz");
            }
            catch (Exception)
            {
                // ファイルの更新日取得に失敗した場合、何もしない (ファイルの更新日を無視)
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// body要素ノードの子para要素、table要素ノードを作成する
        /// </summary>
        /// <param name="newBodyNode">作成したSBTifXMLのbody要素ノード</param>
        /// <param name="newXmlDoc">新しいXMLドキュメント</param>
        //---------------------------------------------------------------------
        private void CreateChildOfBodyNode(XmlNode newBodyNode, XmlDocument newXmlDoc)
        {
            // The body is walked child by child. All paragraphs and tables share one ParaManage
            // created just below, which carries ids, counters, bookmarks and list state from start
            // to end.
            XmlNode wXmlBodyNode = documentXml.SelectSingleNode("w:document/w:body", nsManager);
            if (wXmlBodyNode == null)
            {
                return;
            }
            // ------------------------------------
            // paraを作るのに必要な情報のインスタンス作成
            // ------------------------------------
            ParaManage paraManage = new ParaManage();
            // Each body child is converted inside its own try, so a failure skips the rest of that
            // child only. Output already appended for it stays in the body.
            foreach (XmlNode childNode in wXmlBodyNode.ChildNodes)
            {
                try
                {
                    // Paragraphs and tables directly in the body are converted as they are. Other
                    // children, such as content controls, are searched for nested paragraphs and
                    // tables instead.
                    if (childNode.Name == "w:p" || childNode.Name == "w:tbl")
                    {
                        CreateParaNode(newBodyNode, newXmlDoc, childNode, ref paraManage);
                    }
                    else
                    {
                        // The descendant search returns both a table and the paragraphs inside
                        // that table when both are nested in the same wrapper, and each match is
                        // converted in document order.
                        XmlNodeList pInContentOrTableNodes = childNode.SelectNodes(".//w:p|.//w:tbl", nsManager);
                        foreach (XmlNode pInContentOrTableNode in pInContentOrTableNodes)
                        {
                            CreateParaNode(
                                newBodyNode, newXmlDoc, pInContentOrTableNode, ref paraManage);
                        }
                    }
                }
                catch (Exception)
                {// 変換エラーの場合は、その要素を無視して処理を続ける
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// header要素の子要素を作成する
        /// </summary>
        /// <param name="newHeaderNode">作成したSBTifXMLのheader要素ノード</param>
        //---------------------------------------------------------------------
        private void CreateChildOfHeaderNode(XmlNode newHeaderNode, XmlDocument newXmlDoc)
        {
            // Only the first header part the package enumerates is used. Its paragraphs' runs are
            // concatenated into one styled fragment with no paragraph separation.
            if (mainDocumentPart.HeaderParts == null)
            {
                return;
            }
            IEnumerable<HeaderPart> headerParts = mainDocumentPart.HeaderParts;
            HeaderPart headerPart = null;
            foreach (HeaderPart tempHeaderPart in headerParts)
            {
                headerPart = tempHeaderPart;
                break;
            }
            if (headerPart == null)
            {
                return;
            }
            XmlDocument headerDocument = new XmlDocument();
            headerDocument.XmlResolver = null;
            headerDocument.Load(headerPart.GetStream());
            XmlNode hdrNode = headerDocument.SelectSingleNode("w:hdr", nsManager);
            if (hdrNode == null)
            {
                return;
            }
            string innerXml = "";
            // Runs are taken from top-level header paragraphs at any depth. Notes, ruby and page
            // handling from CreateInnerXml do not apply here.
            foreach (XmlNode childNode in hdrNode.ChildNodes)
            {
                if (childNode.Name == "w:p")
                {
                    XmlNodeList childRNodes = childNode.SelectNodes(".//w:r", nsManager);
                    foreach (XmlNode childRNode in childRNodes)
                    {
                        CreateInnerXmlForRun(childRNode, ref newXmlDoc, ref innerXml);
                    }
                }
            }
            // The fragment is parsed into the header element. With no runs carrying text, the
            // header stays empty.
            newHeaderNode.InnerXml = innerXml;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// まとめて必要なSBT文書の作成を行う
        /// </summary>
        //---------------------------------------------------------------------
        public XmlDocument CreateSBF()
        {
            // 既にファイルをオープンしていなければ例外
            if ((documentPackage == null) || (documentXml == null))
            {
                throw new Exception("文書ファイルが開かれていません");
            }

            // The output order is XML declaration, DOCTYPE, then an sbtif root with the children
            // info, header and body. Info is built first, so SetInfo can later find sbtif/info.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            xmlDoc.XmlResolver = null;

            // The DOCTYPE only names the system id. With the resolver set to null, that DTD is not
            // fetched when the document is later saved or queried.
            xmlDoc.AppendChild(
                xmlDoc.CreateDocumentType("sbtif", null, "sbtif-1.0.dtd", null));
            ArrayList attrList = new ArrayList();
            // The dc and dcq namespace declarations on the root let info children created with
            // those URIs serialize with their usual prefixes.
            attrList.Add(new MyXmlAttribute("xmlns:dc", XmlSchemas.dc));
            attrList.Add(new MyXmlAttribute("xmlns:dcq", XmlSchemas.dcq));
            XmlNode newSbtifNode = CreateXmlNode(xmlDoc, "sbtif", "", null, attrList);
            xmlDoc.AppendChild(newSbtifNode);

            XmlNode newInfoNode = CreateXmlNode(xmlDoc, "info", "", newSbtifNode);
            CreateChildOfInfoNode(newInfoNode, xmlDoc);
            XmlNode newHeaderNode = CreateXmlNode(xmlDoc, "header", "", newSbtifNode);
            CreateChildOfHeaderNode(newHeaderNode, xmlDoc);
            XmlNode newBodyNode = CreateXmlNode(xmlDoc, "body", "", newSbtifNode);
            // The body is built last. This matters because CreateInnerXml updates
            // isJapaneseDocument here, and ConvertToSBF reads that flag after CreateSBF returns.
            CreateChildOfBodyNode(newBodyNode, xmlDoc);

            return xmlDoc;
        }
    }
}

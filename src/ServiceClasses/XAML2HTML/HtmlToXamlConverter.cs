/*
 * Turns loosely written HTML into flow-document XAML in two passes. Parse scans the string once
 * and builds an HtmlNode tree: a current pointer marks the open element, ReadStartTag attaches new
 * nodes and moves down into them, and CloseElement and CloseImplied move back up for written end
 * tags and for end tags HTML lets authors leave out. ConvertHtmlToXaml then writes the tree
 * through an XmlWriter. WriteBlocks gathers runs of inline nodes into Paragraphs and passes each
 * block node to WriteBlock, which writes a Paragraph, List or Table or flattens the node into its
 * children. WriteInlines maps the remaining nodes to Run, Bold, Italic, Underline, LineBreak and
 * Span.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml;

namespace Player.ServiceClasses.XAML2HTML
{
    /// <summary>
    /// Преобразует HTML (в том числе неаккуратный) в XAML для RichTextBox
    /// </summary>
    public static class HtmlToXamlConverter
    {
        /// <summary>
        /// Every element written is placed in this namespace, the presentation namespace of WPF.
        /// </summary>
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// These elements are attached to the tree, but current never moves into them, so later
        /// content goes to their parent.
        /// </summary>
        private static readonly string[] voidElements = { "br", "img", "hr", "meta", "link", "input", "col", "area", "base", "param", "wbr" };
        private static readonly string[] rawTextElements = { "script", "style", "title" };
        private static readonly string[] headingElements = { "h1", "h2", "h3", "h4", "h5", "h6" };
        /// <summary>
        /// Nodes that WriteBlocks treats as blocks, and that WriteInlines flattens to their content
        /// when they turn up inside inline content.
        /// </summary>
        private static readonly string[] blockElements = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "li", "table", "thead", "tbody", "tfoot", "tr", "td", "th", "html", "body", "head", "blockquote", "center", "pre", "form", "dl", "dt", "dd", "hr", "colgroup" };
        /// <summary>
        /// A start tag of any of these closes an open p, as HTML allows the p end tag to be left
        /// out.
        /// </summary>
        private static readonly string[] paragraphClosers = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "table", "blockquote", "center", "pre", "form", "dl", "hr" };

        /// <summary>
        /// Узел разобранного HTML: элемент или текст (name == null)
        /// </summary>
        private class HtmlNode
        {
            /// <summary>
            /// Lower-case tag name, "#root" for the tree root, or null for a text node.
            /// </summary>
            public string name;
            public string text;
            /// <summary>
            /// CloseOpen walks up through parent; the root has none, which ends the walk.
            /// </summary>
            public HtmlNode parent;
            public Dictionary<string, string> attributes = new Dictionary<string, string>();
            public List<HtmlNode> children = new List<HtmlNode>();
        }

        /// <summary>
        /// Возвращает XAML: FlowDocument (или Section), внутри которого одна Section с блоками
        /// </summary>
        /// <param name="htmlString">HTML-текст</param>
        /// <param name="asFlowDocument">true - корень FlowDocument, false - Section</param>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            HtmlNode root = Parse(htmlString);

            StringBuilder xaml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(xaml, settings))
            {
                // Both the outer element and the inner Section are written in the namespace, so
                // the XmlWriter declares it as the default xmlns on the outer one.
                writer.WriteStartElement(asFlowDocument ? "FlowDocument" : "Section", XamlNamespace);
                // Keeps the single spaces that AddText leaves at the edges of text, such as the
                // one after "Which " in the tests, when the XAML is loaded.
                writer.WriteAttributeString("xml", "space", null, "preserve");
                writer.WriteStartElement("Section", XamlNamespace);
                WriteBlocks(writer, root.children);
                // The end tag is written out even for an empty Section, as callers search for it.
                writer.WriteFullEndElement();
                writer.WriteEndElement();
            }
            return xaml.ToString();
        }

        #region Parsing

        /// <summary>
        /// Each pass copies the text before the next '&lt;' and then handles the construct that
        /// starts there, moving pos past it; malformed markup falls back to literal text or is
        /// skipped.
        /// </summary>
        private static HtmlNode Parse(string html)
        {
            HtmlNode root = new HtmlNode { name = "#root" };
            HtmlNode current = root;
            int pos = 0;
            while (pos < html.Length)
            {
                int tagStart = html.IndexOf('<', pos);
                // With no '<' left, the remaining input is all text.
                if (tagStart < 0) tagStart = html.Length;
                if (tagStart > pos) AddText(current, html.Substring(pos, tagStart - pos));
                // A '<' that is the last character cannot start a tag: for "a <" this adds the
                // text "a " and then a literal "<".
                if (tagStart + 1 >= html.Length)
                {
                    if (tagStart < html.Length) AddText(current, "<");
                    break;
                }

                char next = html[tagStart + 1];
                // Comments are checked before the general '!' branch because they end at "-->",
                // not at the first '>', so "<!-- a > b -->" is skipped whole.
                if (string.CompareOrdinal(html, tagStart, "<!--", 0, 4) == 0)
                {
                    int commentEnd = html.IndexOf("-->", tagStart + 4, StringComparison.Ordinal);
                    pos = commentEnd < 0 ? html.Length : commentEnd + 3;
                }
                else if (next == '!' || next == '?')
                {
                    // Doctype declarations and processing instructions are skipped up to the next
                    // '>'.
                    pos = SkipPast(html, tagStart, ">");
                }
                else if (next == '/' && tagStart + 2 < html.Length && char.IsLetter(html[tagStart + 2]))
                {
                    // End tags need a letter after "</"; anything else, such as "</ ", falls to
                    // the literal-text branch.
                    string name = ReadName(html, tagStart + 2);
                    CloseElement(ref current, name);
                    // Anything after the name inside the end tag is ignored up to its '>'.
                    pos = SkipPast(html, tagStart, ">");
                }
                else if (char.IsLetter(next))
                {
                    pos = ReadStartTag(html, tagStart + 1, ref current);
                }
                else
                {
                    // A '<' that starts no tag, as in "a < b", is kept as text and the scan goes
                    // on from the next character.
                    AddText(current, "<");
                    pos = tagStart + 1;
                }
            }
            return root;
        }

        /// <summary>
        /// Returns the position just past the marker, or the end of the input when it is missing,
        /// so an unterminated construct uses up the rest of the string; the ordinal
        /// case-insensitive search lets "&lt;/SCRIPT" match "&lt;/script".
        /// </summary>
        private static int SkipPast(string html, int from, string marker)
        {
            int found = html.IndexOf(marker, from, StringComparison.OrdinalIgnoreCase);
            return found < 0 ? html.Length : found + marker.Length;
        }

        /// <summary>
        /// Names are lower-cased, so "&lt;/H2&gt;" closes "&lt;h2&gt;" and attribute lookups such
        /// as "width" match "WIDTH".
        /// </summary>
        private static string ReadName(string html, int pos)
        {
            int end = pos;
            while (end < html.Length && (char.IsLetterOrDigit(html[end]) || html[end] == '-' || html[end] == ':')) end++;
            return html.Substring(pos, end - pos).ToLowerInvariant();
        }

        /// <summary>
        /// Читает открывающий тег с атрибутами (в кавычках или без) и возвращает позицию за ним
        /// </summary>
        private static int ReadStartTag(string html, int pos, ref HtmlNode current)
        {
            HtmlNode node = new HtmlNode { name = ReadName(html, pos) };
            pos += node.name.Length;
            bool selfClosing = false;
            while (pos < html.Length)
            {
                char c = html[pos];
                if (char.IsWhiteSpace(c)) { pos++; continue; }
                if (c == '>') { pos++; break; }
                if (c == '/')
                {
                    // A slash marks the tag as self-closing only when '>' follows at once; other
                    // slashes are stepped over.
                    selfClosing = pos + 1 < html.Length && html[pos + 1] == '>';
                    pos++;
                    continue;
                }

                int nameStart = pos;
                while (pos < html.Length && !char.IsWhiteSpace(html[pos]) && html[pos] != '=' && html[pos] != '>' && html[pos] != '/') pos++;
                // Whitespace, '>' and '/' are dealt with above, so this catches a stray '=' with
                // no name; stepping past it keeps the loop moving.
                if (pos == nameStart)
                {
                    pos++;
                    continue;
                }
                string attributeName = html.Substring(nameStart, pos - nameStart).ToLowerInvariant();
                // An attribute with no '=', such as "checked", gets an empty value.
                string value = "";
                while (pos < html.Length && char.IsWhiteSpace(html[pos])) pos++;
                if (pos < html.Length && html[pos] == '=')
                {
                    pos++;
                    while (pos < html.Length && char.IsWhiteSpace(html[pos])) pos++;
                    if (pos < html.Length && (html[pos] == '"' || html[pos] == '\''))
                    {
                        // A quoted value runs to the next matching quote; an unclosed quote takes
                        // the rest of the input.
                        int valueEnd = html.IndexOf(html[pos], pos + 1);
                        if (valueEnd < 0) valueEnd = html.Length;
                        value = html.Substring(pos + 1, valueEnd - pos - 1);
                        // Math.Min keeps pos within range when the quote was unclosed and valueEnd
                        // is the input length.
                        pos = Math.Min(html.Length, valueEnd + 1);
                    }
                    else
                    {
                        // An unquoted value ends at whitespace or '>', as with border=1 or
                        // width=120 in the tests.
                        int valueStart = pos;
                        while (pos < html.Length && !char.IsWhiteSpace(html[pos]) && html[pos] != '>') pos++;
                        value = html.Substring(valueStart, pos - valueStart);
                    }
                }
                // Entities in values are decoded; a repeated attribute name keeps the last value.
                node.attributes[attributeName] = WebUtility.HtmlDecode(value);
            }

            // Script, style and title text is dropped together with the element.
            if (Array.IndexOf(rawTextElements, node.name) >= 0)
                return selfClosing ? pos : SkipPast(html, SkipPast(html, pos, "</" + node.name), ">");

            // Omitted end tags are closed first, so the new node is attached to the element that
            // really stays open.
            CloseImplied(ref current, node.name);
            node.parent = current;
            current.children.Add(node);
            // Only elements that can hold content become current; for "<br/>" or "<img>" the scan
            // stays in the parent.
            if (!selfClosing && Array.IndexOf(voidElements, node.name) < 0) current = node;
            return pos;
        }

        /// <summary>
        /// Закрывает элементы, конечный тег которых в HTML можно опустить
        /// </summary>
        private static void CloseImplied(ref HtmlNode current, string name)
        {
            // For "<p>First<p>Second" the second p closes the first. The walk stops at a div, li,
            // cell, table or blockquote, so a block inside one of them does not close a p opened
            // outside it.
            if (Array.IndexOf(paragraphClosers, name) >= 0)
                CloseOpen(ref current, new[] { "p" }, new[] { "div", "li", "td", "th", "table", "blockquote" });
            // An li closes the previous li, but not one that belongs to an outer list around a
            // nested ul or ol.
            if (name == "li")
                CloseOpen(ref current, new[] { "li" }, new[] { "ul", "ol", "table" });
            if (name == "td" || name == "th")
                CloseOpen(ref current, new[] { "td", "th" }, new[] { "tr", "table" });
            if (name == "tr")
                CloseOpen(ref current, new[] { "tr" }, new[] { "table" });
            if (name == "thead" || name == "tbody" || name == "tfoot")
                CloseOpen(ref current, new[] { "thead", "tbody", "tfoot" }, new[] { "table" });
            // A body start tag closes a head left open.
            if (name == "body")
                CloseOpen(ref current, new[] { "head" }, new string[0]);
        }

        /// <summary>
        /// Walks up from current to the child of the root. At the first node named in targets,
        /// current becomes that node's parent, which closes it and everything opened inside it.
        /// Meeting a stop first, or running out of ancestors, leaves current unchanged, so an end
        /// tag with no matching open element is ignored.
        /// </summary>
        private static void CloseOpen(ref HtmlNode current, string[] targets, string[] stops)
        {
            for (HtmlNode node = current; node.parent != null; node = node.parent)
            {
                if (Array.IndexOf(targets, node.name) >= 0)
                {
                    current = node.parent;
                    return;
                }
                if (Array.IndexOf(stops, node.name) >= 0) return;
            }
        }

        private static void CloseElement(ref HtmlNode current, string name)
        {
            // With no stops, an end tag can close across any elements: "</ol>" also closes an li
            // left open inside the ol.
            CloseOpen(ref current, new[] { name }, new string[0]);
        }

        /// <summary>
        /// Сжимает пробельные символы, как браузер, и раскрывает сущности HTML
        /// </summary>
        private static void AddText(HtmlNode current, string rawText)
        {
            // Each run of spaces, tabs, line breaks and form feeds becomes one space, as in "a
            // \r\n  b" becoming "a b"; spaces at the edges are kept as single spaces.
            StringBuilder collapsed = new StringBuilder();
            foreach (char c in rawText)
            {
                bool isSpace = c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f';
                if (!isSpace) collapsed.Append(c);
                else if (collapsed.Length == 0 || collapsed[collapsed.Length - 1] != ' ') collapsed.Append(' ');
            }

            StringBuilder text = new StringBuilder();
            foreach (char c in WebUtility.HtmlDecode(collapsed.ToString()))
            {
                // Control characters cannot stand in XML.
                if (c >= ' ') text.Append(c);
            }
            // Every stretch of text becomes its own node, even when it is empty or a single space;
            // the writers filter these.
            current.children.Add(new HtmlNode { text = text.ToString(), parent = current });
        }

        #endregion

        #region Writing

        private static bool IsBlock(HtmlNode node)
        {
            return null != node.name && Array.IndexOf(blockElements, node.name) >= 0;
        }

        /// <summary>
        /// Пишет блоки; подряд идущие строчные узлы собираются в один Paragraph
        /// </summary>
        /// <returns>число записанных блоков</returns>
        private static int WriteBlocks(XmlWriter writer, List<HtmlNode> nodes)
        {
            // Inline nodes are buffered until a block node or the end of the list arrives, and
            // each buffer is written as one Paragraph. The returned count lets callers tell when
            // nothing at all was written.
            int written = 0;
            List<HtmlNode> inlines = new List<HtmlNode>();
            foreach (HtmlNode node in nodes)
            {
                if (!IsBlock(node))
                {
                    inlines.Add(node);
                    continue;
                }
                written += WriteImpliedParagraph(writer, inlines);
                inlines.Clear();
                written += WriteBlock(writer, node);
            }
            return written + WriteImpliedParagraph(writer, inlines);
        }

        /// <summary>
        /// A Paragraph is written only if some node is an element or has text other than spaces, so
        /// the whitespace between "&lt;/p&gt;" and "&lt;ul&gt;" produces nothing. Any element
        /// counts, even one with no content.
        /// </summary>
        private static int WriteImpliedParagraph(XmlWriter writer, List<HtmlNode> inlines)
        {
            foreach (HtmlNode node in inlines)
            {
                if (null != node.name || "" != node.text.Trim(' '))
                {
                    writer.WriteStartElement("Paragraph", XamlNamespace);
                    WriteInlines(writer, inlines);
                    writer.WriteEndElement();
                    return 1;
                }
            }
            return 0;
        }

        private static int WriteBlock(XmlWriter writer, HtmlNode node)
        {
            switch (node.name)
            {
                // These blocks are dropped together with their content.
                case "head":
                case "hr":
                case "colgroup":
                    return 0;
                case "p":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    writer.WriteStartElement("Paragraph", XamlNamespace);
                    // Headings become bold Paragraphs; their level is not kept.
                    if (Array.IndexOf(headingElements, node.name) >= 0) writer.WriteAttributeString("FontWeight", "Bold");
                    WriteInlines(writer, node.children);
                    writer.WriteEndElement();
                    return 1;
                case "ul":
                case "ol":
                    WriteList(writer, node);
                    return 1;
                case "table":
                    WriteTable(writer, node);
                    return 1;
                default:
                    // Other blocks, such as div, body, html or an li outside a list, give only
                    // their content, which keeps the XAML to one Section with no nested Sections.
                    return WriteBlocks(writer, node.children);
            }
        }

        private static void WriteList(XmlWriter writer, HtmlNode list)
        {
            writer.WriteStartElement("List", XamlNamespace);
            // Only "ol" gives numbered markers; every "ul" gets discs.
            writer.WriteAttributeString("MarkerStyle", "ol" == list.name ? "Decimal" : "Disc");
            foreach (HtmlNode item in list.children)
            {
                // Whitespace-only text between items produces no empty ListItem.
                if (null == item.name && "" == item.text.Trim(' ')) continue;
                writer.WriteStartElement("ListItem", XamlNamespace);
                // A child that is not an li, such as text before the first li, gets a ListItem of
                // its own.
                WriteBlocksOrEmptyParagraph(writer, "li" == item.name ? item.children : new List<HtmlNode> { item });
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteTable(XmlWriter writer, HtmlNode table)
        {
            // Rows and col elements are taken from the table itself and from one level of thead,
            // tbody, tfoot or colgroup.
            List<HtmlNode> rows = new List<HtmlNode>();
            List<HtmlNode> columns = new List<HtmlNode>();
            foreach (HtmlNode child in table.children)
            {
                if ("tr" == child.name) rows.Add(child);
                if ("col" == child.name) columns.Add(child);
                if ("thead" == child.name || "tbody" == child.name || "tfoot" == child.name || "colgroup" == child.name)
                {
                    foreach (HtmlNode grandChild in child.children)
                    {
                        if ("tr" == grandChild.name) rows.Add(grandChild);
                        if ("col" == grandChild.name) columns.Add(grandChild);
                    }
                }
            }

            writer.WriteStartElement("Table", XamlNamespace);
            // Column widths come from col elements, else from the cells of the first row.
            if (0 == columns.Count && 0 < rows.Count) columns = rows[0].children;
            List<TableColumnInfo> widths = new List<TableColumnInfo>();
            foreach (HtmlNode column in columns)
            {
                string width;
                double pixels;
                // Attribute names are lower-case, so WIDTH is found; "px" is removed and the
                // number parsed with the invariant culture, so "80px" gives 80. A value that does
                // not parse, such as "50%", adds no column.
                if (null != column.name && column.attributes.TryGetValue("width", out width)
                    && double.TryParse(width.Trim().Replace("px", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out pixels))
                    widths.Add(new TableColumnInfo(pixels));
            }
            // Table.Columns is written only when at least one width was read.
            if (0 < widths.Count)
            {
                writer.WriteStartElement("Table.Columns", XamlNamespace);
                foreach (TableColumnInfo column in widths)
                {
                    writer.WriteStartElement("TableColumn", XamlNamespace);
                    // The invariant culture keeps '.' as the decimal separator whatever the
                    // machine's locale.
                    writer.WriteAttributeString("Width", column.Width.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // All rows go into a single TableRowGroup, so the head, body and foot groups of the
            // HTML are merged.
            writer.WriteStartElement("TableRowGroup", XamlNamespace);
            foreach (HtmlNode row in rows)
            {
                writer.WriteStartElement("TableRow", XamlNamespace);
                foreach (HtmlNode cell in row.children)
                {
                    // Children that are not cells, such as whitespace text between them, are
                    // skipped.
                    if ("td" != cell.name && "th" != cell.name) continue;
                    writer.WriteStartElement("TableCell", XamlNamespace);
                    if ("th" == cell.name) writer.WriteAttributeString("FontWeight", "Bold");
                    // An empty "<TD>" still gets a single empty Paragraph, as the table test
                    // checks.
                    WriteBlocksOrEmptyParagraph(writer, cell.children);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static void WriteBlocksOrEmptyParagraph(XmlWriter writer, List<HtmlNode> nodes)
        {
            // A list item or cell whose content gave no block gets an empty Paragraph, so it still
            // holds one block.
            if (0 == WriteBlocks(writer, nodes))
            {
                writer.WriteStartElement("Paragraph", XamlNamespace);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Пишет строчные элементы; блочные внутри строки отдают только своё содержимое
        /// </summary>
        private static void WriteInlines(XmlWriter writer, List<HtmlNode> nodes)
        {
            foreach (HtmlNode node in nodes)
            {
                if (null == node.name)
                {
                    // Empty text nodes are skipped, but a text node that is a single space is
                    // written as a Run.
                    if ("" == node.text) continue;
                    writer.WriteStartElement("Run", XamlNamespace);
                    writer.WriteString(node.text);
                    writer.WriteEndElement();
                    continue;
                }

                string element;
                switch (node.name)
                {
                    case "br":
                        writer.WriteStartElement("LineBreak", XamlNamespace);
                        writer.WriteEndElement();
                        continue;
                    case "b":
                    case "strong":
                        element = "Bold";
                        break;
                    case "i":
                    case "em":
                        element = "Italic";
                        break;
                    case "u":
                        element = "Underline";
                        break;
                    // A head found in inline content is dropped with its content.
                    case "head":
                        continue;
                    default:
                        // Blocks and void elements inside inline content give only their children;
                        // a void element has none, so "<img>" writes nothing.
                        if (IsBlock(node) || Array.IndexOf(voidElements, node.name) >= 0)
                        {
                            WriteInlines(writer, node.children);
                            continue;
                        }
                        // Any other element, such as font or a, becomes a Span; its attributes,
                        // such as a color, are not carried over.
                        element = "Span";
                        break;
                }
                writer.WriteStartElement(element, XamlNamespace);
                WriteInlines(writer, node.children);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Player.ServiceClasses.XAML2HTML
{
    /// <summary>
    /// Преобразует XAML документа (как его сохраняет TextRange) в HTML
    /// </summary>
    public static class HtmlFromXamlConverter
    {
        /// <summary>
        /// Elements whose HTML counterpart is a plain tag without attributes; the lookup runs
        /// before the switch in WriteChildren, so these names never reach it.
        /// </summary>
        private static readonly Dictionary<string, string> htmlTags = new Dictionary<string, string>
        {
            { "Paragraph", "P" }, { "Bold", "B" }, { "Italic", "I" }, { "Underline", "U" }, { "Span", "SPAN" },
            { "ListItem", "LI" }, { "Table", "TABLE" }, { "TableRow", "TR" }, { "TableCell", "TD" }
        };

        /// <summary>
        /// Возвращает документ &lt;HTML&gt;&lt;BODY&gt;...&lt;/BODY&gt;&lt;/HTML&gt;
        /// </summary>
        /// <param name="xamlString">XAML: Section внутри внешнего элемента</param>
        public static string ConvertXamlToHtml(string xamlString)
        {
            XmlDocument xaml = new XmlDocument();
            // Keeps whitespace-only text nodes, such as a space standing alone between two Runs,
            // which would otherwise be dropped and join the neighbouring words.
            xaml.PreserveWhitespace = true;
            xaml.LoadXml(xamlString);

            StringBuilder html = new StringBuilder("<HTML><BODY>");
            WriteChildren(html, xaml.DocumentElement);
            html.Append("</BODY></HTML>");
            return html.ToString();
        }

        private static void WriteChildren(StringBuilder html, XmlNode parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Text, CDATA and whitespace nodes all derive from XmlCharacterData; comments do
                // too, so they are excluded here and dropped by the element check below.
                if (node is XmlCharacterData && !(node is XmlComment))
                {
                    html.Append(Escape(node.Value));
                    continue;
                }

                XmlElement element = node as XmlElement;
                if (null == element) continue;

                string tag;
                if (htmlTags.TryGetValue(element.LocalName, out tag))
                {
                    WriteElement(html, tag, "", element);
                    continue;
                }

                switch (element.LocalName)
                {
                    case "Run":
                        WriteElement(html, null, "", element);
                        break;
                    case "LineBreak":
                        html.Append("<BR>");
                        break;
                    case "List":
                        string markerStyle = element.GetAttribute("MarkerStyle");
                        // GetAttribute returns an empty string when the attribute is absent, so a
                        // List without MarkerStyle becomes UL; styles such as LowerLatin or
                        // UpperRoman end in Latin or Roman and become OL.
                        bool isNumbered = "Decimal" == markerStyle || markerStyle.EndsWith("Latin") || markerStyle.EndsWith("Roman");
                        WriteElement(html, isNumbered ? "OL" : "UL", "", element);
                        break;
                    case "Hyperlink":
                        // The URI is escaped because GetAttribute returns it decoded: "&amp;" in
                        // the XAML is read as "&" and written back as "&amp;", and a quote cannot
                        // end the attribute early.
                        WriteElement(html, "A", " HREF=\"" + Escape(element.GetAttribute("NavigateUri")) + "\"", element);
                        break;
                    default:
                        // Property elements such as Table.Columns hold no text; Section, the outer
                        // element and the rest give only their content.
                        if (!element.LocalName.Contains(".")) WriteChildren(html, element);
                        break;
                }
            }
        }

        /// <summary>
        /// Пишет тег (если он есть) и содержимое; жирный, курсив и подчёркивание, заданные
        /// атрибутами, становятся B, I и U
        /// </summary>
        private static void WriteElement(StringBuilder html, string tag, string attributes, XmlElement element)
        {
            if (null != tag) html.Append("<" + tag + attributes + ">");

            string closing = "";
            if ("Bold" == element.GetAttribute("FontWeight"))
            {
                html.Append("<B>");
                // Closing tags are prepended so they close in reverse order: Bold plus Italic
                // gives "<B><I>text</I></B>".
                closing = "</B>" + closing;
            }
            if ("Italic" == element.GetAttribute("FontStyle"))
            {
                html.Append("<I>");
                closing = "</I>" + closing;
            }
            // TextDecorations can hold several values, so a contains check is used rather than
            // equality.
            if (element.GetAttribute("TextDecorations").Contains("Underline"))
            {
                html.Append("<U>");
                closing = "</U>" + closing;
            }

            // A Run can carry its text in a Text attribute as well as in its content; the
            // attribute text is written first.
            if (element.HasAttribute("Text")) html.Append(Escape(element.GetAttribute("Text")));
            WriteChildren(html, element);

            html.Append(closing);
            if (null != tag) html.Append("</" + tag + ">");
        }

        private static string Escape(string text)
        {
            // The ampersand is replaced first; otherwise the "&" of each "&lt;" added here would
            // be escaped again into "&amp;lt;".
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}

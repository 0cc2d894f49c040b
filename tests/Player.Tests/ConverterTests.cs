/*
 * Checks both converters with xUnit facts on small documents. The Section helper converts HTML as
 * a FlowDocument, asserts that the result has the shape ConvertHtmlToXaml builds, a FlowDocument
 * holding exactly one Section with no Section inside it, and returns that Section so that the HTML
 * facts can inspect its blocks. The XAML-to-HTML fact compares the entire output string.
 */
using System.Linq;
using System.Xml.Linq;
using Player.ServiceClasses.XAML2HTML;
using Xunit;

namespace Player.Tests
{
    /// <summary>
    /// The converters through which questions, answers and case studies are shown.
    /// </summary>
    public class ConverterTests
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static XElement Section(string html)
        {
            XElement document = XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(html, true));

            Assert.Equal(Presentation + "FlowDocument", document.Name);
            XElement section = Assert.Single(document.Elements());
            Assert.Equal(Presentation + "Section", section.Name);
            // Checks that wrappers such as html, body and div are flattened rather than turned
            // into nested Sections.
            Assert.Empty(section.Descendants(Presentation + "Section"));
            return section;
        }

        [Fact]
        public void HtmlQuestionBecomesOneSectionOfBlocks()
        {
            XElement section = Section(
                "<HTML><BODY><P>Which <B>two</B> of <I>these</I> &amp; <U>those</U>?</P>" +
                "<DIV>[@_img_0_@]<BR>a &lt; b</DIV><UL><LI>one</LI><LI>two</LI></UL></BODY></HTML>");

            XElement[] blocks = section.Elements().ToArray();
            Assert.Equal(new[] { "Paragraph", "Paragraph", "List" }, blocks.Select(b => b.Name.LocalName));
            // Value joins the text of all descendants, so the Bold, Italic and Underline elements
            // must not break the sentence or lose the spaces beside them.
            Assert.Equal("Which two of these & those?", blocks[0].Value);
            Assert.Equal("two", blocks[0].Element(Presentation + "Bold").Value);
            Assert.Equal("these", blocks[0].Element(Presentation + "Italic").Value);
            Assert.Equal("those", blocks[0].Element(Presentation + "Underline").Value);
            // The DIV becomes one Paragraph holding a Run, a LineBreak and a second Run, in that
            // order.
            Assert.Equal("[@_img_0_@]", blocks[1].Elements(Presentation + "Run").First().Value);
            Assert.Single(blocks[1].Elements(Presentation + "LineBreak"));
            Assert.Equal("a < b", blocks[1].Elements(Presentation + "Run").Last().Value);
            Assert.Equal(new[] { "one", "two" }, blocks[2].Elements(Presentation + "ListItem").Select(i => i.Value));
        }

        [Fact]
        public void CaseStudyXamlBecomesHtmlDocument()
        {
            // The outer Document and Section give only their content, and Table.Columns is dropped
            // because it holds no text, so the column width does not appear in the HTML.
            string xaml = "<Document><Section xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xml:space=\"preserve\">" +
                "<Paragraph><Run FontWeight=\"Bold\">Case</Run><Run> a &lt; b &amp; c</Run><LineBreak /><Run>[@_img_0_@]</Run></Paragraph>" +
                "<List MarkerStyle=\"Decimal\"><ListItem><Paragraph><Italic>first</Italic></Paragraph></ListItem></List>" +
                "<Table><Table.Columns><TableColumn Width=\"100\" /></Table.Columns><TableRowGroup><TableRow><TableCell><Paragraph><Underline>cell</Underline></Paragraph></TableCell></TableRow></TableRowGroup></Table>" +
                "<Paragraph><Hyperlink NavigateUri=\"http://localhost/?a=1&amp;b=2\"><Span>link</Span></Hyperlink></Paragraph>" +
                "</Section></Document>";

            // The bold Run becomes B with no Run tag of its own, "&lt;" and "&amp;" are escaped
            // again after parsing, and the hyperlink's "&amp;" survives in HREF.
            Assert.Equal(
                "<HTML><BODY><P><B>Case</B> a &lt; b &amp; c<BR>[@_img_0_@]</P>" +
                "<OL><LI><P><I>first</I></P></LI></OL>" +
                "<TABLE><TR><TD><P><U>cell</U></P></TD></TR></TABLE>" +
                "<P><A HREF=\"http://localhost/?a=1&amp;b=2\"><SPAN>link</SPAN></A></P>" +
                "</BODY></HTML>",
                HtmlFromXamlConverter.ConvertXamlToHtml(xaml));
        }

        [Fact]
        public void EverydayHtmlIsReadLeniently()
        {
            // Covers dropped head, title, style and script text, an unquoted attribute, unclosed p
            // and li, named and numeric entities, a no-break space, a comment and an end tag in a
            // different case.
            XElement section = Section(
                "<html><head><title>Exam</title><style>p { color: red }</style></head>" +
                "<body><script>alert('x')</script><p class=intro>First<P>Second &eacute;t&#233; &nbsp;<font color=red>red</font>" +
                "<ol><li>one<li>two</ol><!-- note --><h2>Title</H2></body></html>");

            XElement[] blocks = section.Elements().ToArray();
            Assert.Equal(new[] { "Paragraph", "Paragraph", "List", "Paragraph" }, blocks.Select(b => b.Name.LocalName));
            Assert.Equal("First", blocks[0].Value);
            // "&eacute;t&#233;" decodes to "été"; the ordinary space before the no-break space
            // comes from collapsing " &nbsp;" and is kept because decoding happens after
            // collapsing.
            Assert.Equal("Second été \u00A0red", blocks[1].Value);
            Assert.Equal("red", blocks[1].Element(Presentation + "Span").Value);
            Assert.Equal("Decimal", (string)blocks[2].Attribute("MarkerStyle"));
            Assert.Equal(new[] { "one", "two" }, blocks[2].Elements(Presentation + "ListItem").Select(i => i.Value));
            // The h2 is closed by "</H2>" because names are lower-cased, and it is written as a
            // bold Paragraph.
            Assert.Equal("Bold", (string)blocks[3].Attribute("FontWeight"));
            Assert.Equal("Title", blocks[3].Value);
        }

        [Fact]
        public void TableRowsAndCellsCloseThemselvesAndKeepColumnWidths()
        {
            // Cells and rows have no end tags; widths come unquoted and as a quoted "80px", and
            // the first row's cells supply them.
            XElement section = Section(
                "<TABLE border=1><TR><TD width=120>a<TD WIDTH=\"80px\">b<TR><TH>c<TD></TABLE>");

            XElement table = Assert.Single(section.Elements());
            Assert.Equal(new[] { "120", "80" },
                table.Element(Presentation + "Table.Columns").Elements(Presentation + "TableColumn").Select(c => (string)c.Attribute("Width")));
            XElement[] rows = table.Element(Presentation + "TableRowGroup").Elements(Presentation + "TableRow").ToArray();
            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "a", "b" }, rows[0].Elements(Presentation + "TableCell").Select(c => c.Value));
            // The second row's empty TD still yields a cell, which the next line checks holds
            // exactly one Paragraph.
            Assert.Equal(new[] { "c", "" }, rows[1].Elements(Presentation + "TableCell").Select(c => c.Value));
            Assert.All(rows[1].Elements(Presentation + "TableCell"), c => Assert.Single(c.Elements(Presentation + "Paragraph")));
        }
    }
}

/*
 * Writes an FGui strings XML document to an Excel file in a fresh temp directory, then reads it
 * back into a new document. A document with a declaration, a comment and an extra attribute comes
 * back identical. Text and CDATA placed directly under the root are dropped on the way back.
 */
using System.IO;
using System.Xml;
using Utility.GameSystem.LocalizationSystem;
using Xunit;

namespace GameSystem.Tests
{
    // Shares the static pools with the other tests.
    [Collection("Global")]
    public class FGuiXmlAndExcelTests
    {
        [Fact]
        public void FGuiXml_GoesToExcelAndBackUnchanged()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><resources><!--menu--><string name=\"a\">Start</string>" +
                "<string name=\"b\" mz=\"1\">Quit</string></resources>");
            var dir = Directory.CreateTempSubdirectory().FullName;
            xml.FGuiXml2Excel(Path.Combine(dir, "lang.xlsx"));

            var back = new XmlDocument();
            back.Excel2FGuiXml(Path.Combine(dir, "lang.xlsx"), Path.Combine(dir, "lang.xml"));
            // The declaration, the comment and the mz attribute all survive the trip through
            // Excel.
            Assert.Equal(xml.OuterXml, back.OuterXml);
        }

        [Fact]
        public void FGuiXml_TextUnderTheRootGoesToExcelAsASkippedRow()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<resources>note<![CDATA[x]]><string name=\"a\">Start</string></resources>");
            var dir = Directory.CreateTempSubdirectory().FullName;
            xml.FGuiXml2Excel(Path.Combine(dir, "lang.xlsx"));

            var back = new XmlDocument();
            back.Excel2FGuiXml(Path.Combine(dir, "lang.xlsx"), Path.Combine(dir, "lang.xml"));
            // The output has no declaration, like the input it came from, and only the string
            // element is left.
            Assert.Equal("<resources><string name=\"a\">Start</string></resources>", back.OuterXml);
        }
    }
}

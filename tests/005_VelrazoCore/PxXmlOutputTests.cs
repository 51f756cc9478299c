/*
 * Checks PxXmlOutput, a fluent writer in which Node adds a sibling at the current level, Within
 * steps into the last node added and EndWithin steps back out. The built document is saved and
 * reloaded so the test checks what was actually written.
 */
using System.IO;
using System.Xml;
using Velrazo.Core.Xml;
using Xunit;

namespace VTB2.Tests.VelrazoCore
{
    public class PxXmlOutputTests
    {
        [Fact]
        public void WritesNestedNodesSavesAndReadsBack()
        {
            PxXmlOutput output = new PxXmlOutput();
            // Root ends up with three children, A, B and D: after EndWithin closes B's level, D is
            // added next to B.
            output.XmlDeclaration().Node("Root").Within()
                .Node("A").Attribute("x", "1").Attribute("empty", null).InnerText("text")
                .Node("B").Within().Node("C").InnerText("<data>", true).EndWithin()
                .Node("D")
                .EndWithin();

            string file = Path.GetTempFileName();
            output.GetXmlDocument().Save(file);
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);

            XmlNode root = doc.DocumentElement;
            Assert.Equal("Root", root.Name);
            Assert.Equal(3, root.ChildNodes.Count);
            Assert.Equal("1", root["A"].Attributes["x"].Value);
            // A null attribute value is written as an empty attribute, not left out.
            Assert.Equal("", root["A"].Attributes["empty"].Value);
            Assert.Equal("text", root["A"].InnerText);
            // InnerText with true writes the text as a CDATA section, so <data> is kept as plain
            // text.
            Assert.IsType<XmlCDataSection>(root["B"]["C"].FirstChild);
            Assert.Equal("<data>", root["B"]["C"].InnerText);
            Assert.Equal("D", root.LastChild.Name);
        }
    }
}

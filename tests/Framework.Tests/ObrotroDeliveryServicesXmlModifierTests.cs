using System;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.Xml.Modifier;
using Xunit;

namespace Framework.Tests.XmlConfigModifier
{
    public class XmlModifierFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "xmlmodifier-" + Guid.NewGuid().ToString("N"));

        public XmlModifierFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ProcessAppliesEachInstructionInOrderAndSavesTheSource()
        {
            var source = Write("web.config",
                "<configuration><appSettings><add key=\"a\" value=\"1\" /><add key=\"old\" value=\"x\" /></appSettings>" +
                "<system.web debug=\"true\"><compilation /></system.web></configuration>");
            var instructions = Write("merge.xml",
                "<modifications>" +
                "<!-- comments are skipped -->" +
                "<addElement xpath=\"/configuration/appSettings\" key=\"key\" collision=\"overwrite\"><add key=\"a\" value=\"2\" /></addElement>" +
                "<addElement xpath=\"/configuration/appSettings\" key=\"key\" after=\"add[@key='a']\"><add key=\"b\" value=\"3\" /></addElement>" +
                "<removeElement xpath=\"/configuration/appSettings/add[@key='old']\" />" +
                "<setAttribute xpath=\"/configuration/runtime/gc\" ensurexpath=\"true\" name=\"enabled\" value=\"false\" />" +
                "<removeAttribute xpath=\"/configuration/system.web\" name=\"debug\" />" +
                "<setDeclaration encoding=\"utf-8\" />" +
                "</modifications>");

            XmlModifier.Process(source, instructions);

            var saved = new XmlDocument();
            saved.Load(source);
            Assert.IsType<XmlDeclaration>(saved.FirstChild);
            Assert.Equal(new[] { "a=2", "b=3" },
                saved.SelectNodes("/configuration/appSettings/add").Cast<XmlElement>().Select(e => e.GetAttribute("key") + "=" + e.GetAttribute("value")));
            Assert.Equal("false", saved.SelectSingleNode("/configuration/runtime/gc/@enabled").Value);
            Assert.Null(saved.SelectSingleNode("/configuration/system.web/@debug"));
        }

        [Fact]
        public void FailingInstructionLeavesTheSourceUntouchedAndReportsItsLine()
        {
            const string original = "<configuration><appSettings /></configuration>";
            var source = Write("web.config", original);
            var instructions = Write("merge.xml",
                "<modifications>\n  <setAttribute xpath=\"/configuration/appSettings\" name=\"x\" value=\"1\" />\n  <removeElement xpath=\"/configuration\" extra=\"1\" />\n</modifications>");

            var ex = Assert.Throws<XmlModifierException>(() => XmlModifier.Process(source, instructions));

            Assert.Equal(original, File.ReadAllText(source));
            Assert.Equal("removeElement", ex.ElementName);
            Assert.Equal(3, ex.NodeLocation.Line);
            Assert.Equal("Instruction 'removeElement' (line 3, position 4) has an unexpected attribute extra='1'.", ex.Message);
        }

        [Fact]
        public void UnreadableFileIsReportedAsALoadFailure()
        {
            var source = Write("web.config", "<configuration>");
            var ex = Assert.Throws<XmlModifierException>(() => XmlModifier.Process(source, Write("merge.xml", "<m />")));
            Assert.Equal(source, ex.FileName);
            Assert.Equal("Unable to load the XML file '" + source + "'.", ex.Message);
        }
    }

    public class XmlModifierInstructionTests
    {
        private static XmlDocument Run(string source, string instructions)
        {
            var sourceDoc = new XmlDocument();
            sourceDoc.LoadXml(source);
            var instructionDoc = new XmlDocument();
            instructionDoc.LoadXml("<modifications>" + instructions + "</modifications>");
            XmlModifier.Process(sourceDoc, instructionDoc);
            return sourceDoc;
        }

        private static string Fails(string source, string instructions)
        {
            return Assert.Throws<XmlModifierException>(() => Run(source, instructions)).Message;
        }

        private const string Settings = "<c><s><add key=\"a\" v=\"1\" /></s></c>";

        [Theory]
        [InlineData("ignore", "a:1")]
        [InlineData("overwrite", "a:2")]
        [InlineData("append", "a:1 a:2")]
        public void AddElementCollisionDecidesWhatHappensToAnExistingElement(string collision, string expected)
        {
            var doc = Run(Settings, "<addElement xpath=\"/c/s\" collision=\"" + collision + "\"><add key=\"a\" v=\"2\" /></addElement>");
            Assert.Equal(expected, string.Join(" ", doc.SelectNodes("/c/s/add").Cast<XmlElement>().Select(e => e.GetAttribute("key") + ":" + e.GetAttribute("v"))));
        }

        [Fact]
        public void AddElementRejectsCollisionsAndBadCollisionSettings()
        {
            Assert.Equal("Instruction 'addElement': the element to add at xpath='/c/s' already exists.",
                Fails(Settings, "<addElement xpath=\"/c/s\"><add key=\"b\" /></addElement>"));
            Assert.Equal("The attribute 'collision' of instruction 'addElement' has an invalid value 'Overwrite'.",
                Fails(Settings, "<addElement xpath=\"/c/s\" collision=\"Overwrite\"><add key=\"b\" /></addElement>"));
            Assert.Equal("The attribute 'collision' of instruction 'addElement' has an invalid value 'append'.",
                Fails(Settings, "<addElement xpath=\"/c/s\" key=\"key\" collision=\"append\"><add key=\"b\" /></addElement>"));
            Assert.Equal("The content element has no attribute 'id' that 'key' of instruction 'addElement' names.",
                Fails(Settings, "<addElement xpath=\"/c/s\" key=\"id\"><add key=\"b\" /></addElement>"));
            Assert.Equal("Instruction 'addElement' (xpath='/c/s') must hold only one child element.",
                Fails(Settings, "<addElement xpath=\"/c/s\" key=\"key\"><add key=\"b\" /><add key=\"c\" /></addElement>"));
        }

        [Fact]
        public void AddElementKeyMatchesOnlyTheSameKeyValueEvenWithAnApostrophe()
        {
            var doc = Run(Settings, "<addElement xpath=\"/c/s\" key=\"key\"><add key=\"o'b\" v=\"2\" /></addElement>" +
                                    "<addElement xpath=\"/c/s\" key=\"key\" collision=\"ignore\"><add key=\"o'b\" v=\"3\" /></addElement>");
            Assert.Equal("2", doc.SelectSingleNode("/c/s/add[@key=\"o'b\"]/@v").Value);
            Assert.Equal(2, doc.SelectNodes("/c/s/add").Count);
        }

        [Fact]
        public void AddElementPlacesTheElementBeforeOrAfterItsSibling()
        {
            var doc = Run("<c><s><x /><y /></s></c>",
                "<addElement xpath=\"/c/s\" before=\"x\"><first /></addElement><addElement xpath=\"/c/s\" after=\"x\"><middle /></addElement>");
            Assert.Equal("first x middle y", string.Join(" ", doc.SelectNodes("/c/s/*").Cast<XmlNode>().Select(n => n.Name)));

            Assert.Equal("Instruction 'addElement' may not have both 'before' and 'after'.",
                Fails("<c><s><x /></s></c>", "<addElement xpath=\"/c/s\" before=\"x\" after=\"x\"><n /></addElement>"));
            Assert.Equal("Unable to add the element of instruction 'addElement' (xpath='/c/s').",
                Fails("<c><s><x /></s></c>", "<addElement xpath=\"/c/s\" before=\"z\"><n /></addElement>"));
        }

        [Fact]
        public void InstructionAttributesAreCheckedBeforeAnythingChanges()
        {
            Assert.Equal("Instruction 'setAttribute' lacks the required attribute 'name'.",
                Fails(Settings, "<setAttribute xpath=\"/c/s\" value=\"1\" />"));
            Assert.Equal("The attribute 'xpath' of instruction 'removeElement' has an invalid value '/c/['.",
                Fails(Settings, "<removeElement xpath=\"/c/[\" />"));
            Assert.Equal("The attribute 'key' of instruction 'addElement' has an invalid value ''.",
                Fails(Settings, "<addElement xpath=\"/c/s\" key=\"\"><add /></addElement>"));
            Assert.Equal("Unrecognised instruction element 'rename'.", Fails(Settings, "<rename />"));
            Assert.Equal("Instruction 'removeElement' must not hold child nodes.",
                Fails(Settings, "<removeElement xpath=\"/c/s\"><x /></removeElement>"));

            // A required attribute may be empty.
            Assert.Equal("", Run(Settings, "<setAttribute xpath=\"/c/s/add\" name=\"v\" value=\"\" />").SelectSingleNode("/c/s/add/@v").Value);
        }

        [Fact]
        public void SetAttributeChangesTheFirstMatchUnlessProcessAll()
        {
            const string two = "<c><e /><e /></c>";
            Assert.Equal("1,", string.Join(",", Run(two, "<setAttribute xpath=\"/c/e\" name=\"n\" value=\"1\" />")
                .SelectNodes("/c/e").Cast<XmlElement>().Select(e => e.GetAttribute("n"))));
            Assert.Equal("1,1", string.Join(",", Run(two, "<setAttribute xpath=\"/c/e\" name=\"n\" value=\"1\" processall=\"true\" />")
                .SelectNodes("/c/e").Cast<XmlElement>().Select(e => e.GetAttribute("n"))));

            Run(two, "<setAttribute xpath=\"/c/none\" name=\"n\" value=\"1\" processall=\"true\" />");
            Assert.Equal("Instruction 'setAttribute': no element identified by '/c/none'.",
                Fails(two, "<setAttribute xpath=\"/c/none\" name=\"n\" value=\"1\" />"));
            Assert.Equal("Instruction 'setAttribute': no element identified by '/c/e/@n'.",
                Fails("<c><e n=\"0\" /></c>", "<setAttribute xpath=\"/c/e/@n\" name=\"n\" value=\"1\" />"));
            Assert.Equal("The attribute 'processall' of instruction 'setAttribute' has an invalid value 'yes'.",
                Fails(two, "<setAttribute xpath=\"/c/e\" name=\"n\" value=\"1\" processall=\"yes\" />"));
            Assert.Equal("The attribute 'name' of instruction 'setAttribute' has an invalid value '1n'.",
                Fails(two, "<setAttribute xpath=\"/c/e\" name=\"1n\" value=\"1\" />"));
        }

        [Fact]
        public void EnsureXpathCreatesOnlyPlainPaths()
        {
            // After the root element is removed, ensurexpath builds the path again from the document.
            var doc = Run("<c />", "<removeElement xpath=\"/c\" /><setAttribute xpath=\"/c/d\" ensurexpath=\"true\" name=\"n\" value=\"1\" />");
            Assert.Equal("1", doc.SelectSingleNode("/c/d/@n").Value);

            Assert.Equal("The attribute 'xpath' of instruction 'addElement' has an invalid value '/c/d[1]'.",
                Fails("<c />", "<addElement xpath=\"/c/d[1]\" ensurexpath=\"true\"><e /></addElement>"));
            Assert.Equal("The attribute 'ensurexpath' of instruction 'setAttribute' has an invalid value 'maybe'.",
                Fails("<c />", "<setAttribute xpath=\"/c\" ensurexpath=\"maybe\" name=\"n\" value=\"1\" />"));
        }

        [Fact]
        public void RemoveInstructionsTreatMissingTargetsByTheirOwnRules()
        {
            // removeElement ignores a missing element; removeAttribute needs missing="ignore".
            Run(Settings, "<removeElement xpath=\"/c/none\" /><removeAttribute xpath=\"/c/none\" name=\"v\" missing=\"ignore\" />");
            Assert.Equal("Instruction 'removeAttribute': no element identified by '/c/none'.",
                Fails(Settings, "<removeAttribute xpath=\"/c/none\" name=\"v\" />"));
            Assert.Equal("Instruction 'removeElement': no element identified by '/c/s/add/@v'.",
                Fails(Settings, "<removeElement xpath=\"/c/s/add/@v\" />"));
        }

        [Fact]
        public void SetDeclarationSetsOrClearsTheEncoding()
        {
            var doc = Run("<?xml version=\"1.0\" encoding=\"utf-16\"?><c />", "<setDeclaration encoding=\"\" />");
            Assert.Equal("", ((XmlDeclaration)doc.FirstChild).Encoding);
            Assert.Null(Run("<c />", "<setDeclaration encoding=\"\" />").FirstChild as XmlDeclaration);
        }
    }
}

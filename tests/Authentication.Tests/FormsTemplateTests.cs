using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.AuthenticateResponse;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Xunit;

namespace Authentication.Tests.FormsTemplate
{
    /// <summary>
    /// The forms template engine of part 159: .tfrm Razor templates in a folder, compiled at load
    /// and rendered to forms protocol XML.
    /// </summary>
    public class FormsTemplateEngineTests : IDisposable
    {
        private const string Header = "<AuthenticateResponse>\n@ControlHeaders(StatusSuccess, ResultMoreInfo, \"ctx\")\n<Requirements>\n";
        private const string Footer = "</Requirements>\n</AuthenticateResponse>";
        private static readonly CultureInfo[] French = { new CultureInfo("fr-FR") };
        private readonly string dir = Path.Combine(Path.GetTempPath(), "forms-template-" + Guid.NewGuid().ToString("N"));
        private readonly List<FormsTemplateEngine> engines = new List<FormsTemplateEngine>();

        public FormsTemplateEngineTests()
        {
            Directory.CreateDirectory(this.dir);
        }

        public void Dispose()
        {
            this.engines.ForEach(e => e.Dispose());
            Directory.Delete(this.dir, true);
        }

        private void WriteTemplate(string name, string body)
        {
            File.WriteAllText(Path.Combine(this.dir, name + ".tfrm"), Header + body + "\n" + Footer);
        }

        private FormsTemplateEngine Load(ILocaliserFactory factory = null)
        {
            var engine = FormsTemplateEngine.CreateTemplateEngine(factory, this.dir);
            this.engines.Add(engine);
            return engine;
        }

        [Fact]
        public void LoadedTemplateRendersLocalisedRequirementsImagesAndMessages()
        {
            File.WriteAllBytes(Path.Combine(this.dir, "logo.png"), new byte[] { 1, 2, 3 });
            this.WriteTemplate("Logon",
                "@Heading(\"Title\")\n@UsernameTextBox(\"username\", labelKey: \"UserName\", initialValueName: \"User\")\n" +
                "@PasswordTextBox(\"password\")\n@Image(\"logo.png\")\n@ErrorMessages()\n@WarningMessages()\n@Button(\"ok\", \"Ok\")");
            var factory = new PrefixLocaliserFactory();
            var engine = this.Load(factory);

            var message = new FormsMessage { LocalisationKey = "BadPassword", MessageType = Label.LabelType.error, FieldIds = new[] { "password" } };
            var doc = engine.RenderTemplate("Logon", French, new Dictionary<string, object> { { "user", "a<b" } }, new[] { message });

            Assert.Same(French, factory.Cultures);
            Assert.Equal("success", doc.SelectSingleNode("/AuthenticateResponse/Status").InnerText);
            Assert.Equal("ctx", doc.SelectSingleNode("/AuthenticateResponse/StateContext").InnerText);
            var requirements = doc.SelectNodes("//Requirement").Cast<XmlNode>().ToList();
            Assert.Equal(6, requirements.Count);
            Assert.Equal("[fr-FR]Title", requirements[0].SelectSingleNode("Label[Type='heading']/Text").InnerText);
            Assert.Equal("a<b", requirements[1].SelectSingleNode("Input/Text/InitialValue").InnerText);
            Assert.Equal("[fr-FR]UserName", requirements[1].SelectSingleNode("Label/Text").InnerText);
            Assert.Equal("password", requirements[2].SelectSingleNode("Credential/Type").InnerText);
            Assert.Equal("true", requirements[2].SelectSingleNode("Input/Text/Secret").InnerText);
            Assert.Equal("data:image/png;base64,AQID", requirements[3].SelectSingleNode("Label[Type='image']/Binary").InnerText);
            Assert.Equal("[fr-FR]BadPassword", requirements[4].SelectSingleNode("Label[Type='error']/Text").InnerText);
            Assert.Equal("password", requirements[4].SelectSingleNode("Label/HighlightFields/CredentialID").InnerText);
            Assert.Equal("ok", requirements[5].SelectSingleNode("Credential[Type='none']/ID").InnerText);
            Assert.Equal("[fr-FR]Ok", requirements[5].SelectSingleNode("Input/Button").InnerText);
        }

        [Fact]
        public void TemplatesThatFailToCompileAreLeftOutAndTheRestLoad()
        {
            this.WriteTemplate("Good", "@Text(\"Hello\")");
            this.WriteTemplate("BadRazor", "@{ var open = 1;");
            this.WriteTemplate("BadCSharp", "@NoSuchHelper()");
            var engine = this.Load();

            Assert.True(engine.TemplateExists("Good"));
            Assert.False(engine.TemplateExists("BadRazor"));
            Assert.False(engine.TemplateExists("BadCSharp"));
            Assert.Throws<ArgumentOutOfRangeException>(() => engine.RenderTemplate("BadCSharp", French, (object)null));
            Assert.Equal("Hello", engine.RenderTemplate("Good", French, (object)null).SelectSingleNode("//Label/Text").InnerText);
        }

        [Fact]
        public void AddTemplateRejectsEmptyContentAndSecondTemplateOfTheSameName()
        {
            var engine = FormsTemplateEngine.CreateTemplateEngine();
            engine.AddTemplate("One", Header + Footer, null);

            Assert.Throws<ArgumentNullException>(() => engine.AddTemplate("Two", "", null));
            Assert.Throws<ArgumentOutOfRangeException>(() => engine.AddTemplate("One", Header + "@Text(\"x\")" + Footer, null));
            Assert.Empty(engine.RenderTemplate("One", French, (object)null).SelectNodes("//Requirement"));
        }

        [Fact]
        public void TemplateProducingInvalidXmlThrowsTemplateExceptionWithTheGeneratedText()
        {
            var engine = FormsTemplateEngine.CreateTemplateEngine();
            engine.AddTemplate("Broken", "<a><b></a>", null);

            var ex = Assert.Throws<TemplateException>(() => engine.RenderTemplate("Broken", French, (object)null));
            Assert.IsAssignableFrom<XmlException>(ex.InnerException);
            Assert.Contains("<a><b></a>", ex.Message);
        }

        [Fact]
        public void AnonymousModelSuppliesValuesAndAttributesFollowRazorRules()
        {
            var engine = FormsTemplateEngine.CreateTemplateEngine();
            engine.AddTemplate("Values", "<r on='@ControlValue(\"Flag\")' off='@null' name='@GetTextValue(\"User\")'>@GetTextValue(\"User\")</r>", null);

            var root = engine.RenderTemplate("Values", French, new { User = "bob", Flag = true }).DocumentElement;
            Assert.Equal("bob", root.InnerText);
            Assert.Equal("on", root.GetAttribute("on"));
            Assert.False(root.HasAttribute("off"));
            Assert.Equal("bob", root.GetAttribute("name"));

            // A model that is no anonymous object is dropped, so the template sees no values.
            Assert.Equal("", engine.RenderTemplate("Values", French, new Uri("http://localhost/")).DocumentElement.InnerText);
        }

        [Fact]
        public void ChangedTemplateFileReloadsTheDirectory()
        {
            this.WriteTemplate("First", "@Text(\"One\")");
            var engine = this.Load();
            Assert.False(engine.TemplateExists("Second"));

            this.WriteTemplate("Second", "@Text(\"Two\")");
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!engine.TemplateExists("Second") && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }

            Assert.True(engine.TemplateExists("Second"));
        }

        [Fact]
        public void CompilationErrorMessageListsErrorsWithTheirLinesButNoWarnings()
        {
            var errors = new CompilerErrorCollection
            {
                new CompilerError("t", 7, 1, "CS0103", "The name 'x' does not exist") ,
                new CompilerError("t", 3, 1, "CS0168", "unused variable") { IsWarning = true },
            };

            var message = new CSharpCompilationException("Logon", "@x", "class Logon {}", errors).Message;

            Assert.Contains("Logon", message);
            Assert.Contains("class Logon {}", message);
            Assert.Contains("The name 'x' does not exist Line 7", message);
            Assert.DoesNotContain("unused variable", message);
        }

        private sealed class PrefixLocaliserFactory : ILocaliserFactory, ILocaliser
        {
            public IEnumerable<CultureInfo> Cultures { get; private set; }

            public IEnumerable<CultureInfo> AvailableLocales => new CultureInfo[0];

            public ILocaliser Create(IEnumerable<CultureInfo> cultures)
            {
                this.Cultures = cultures;
                return this;
            }

            public string GetString(string key, params object[] parameters)
            {
                return "[" + this.Cultures.First().Name + "]" + key;
            }
        }
    }

    /// <summary>
    /// The requirement blocks that templates and form code write.
    /// </summary>
    public class FormsRequirementTests
    {
        [Fact]
        public void SelectOneFallsBackToTheFirstValueWhenTheInitialSelectionIsUnknown()
        {
            var values = new Dictionary<string, string> { { "Domain A", "a" }, { "Domain B", "b" } };

            var xml = Parse(DomainComboBoxRequirement.Render("domain", values, "zz", "saved", "Domain", Label.LabelType.plain, null));

            Assert.Equal("a", xml.SelectSingleNode("//ComboBox/InitialSelection").InnerText);
            Assert.Equal("saved", xml.SelectSingleNode("//Credential/SaveID").InnerText);
            Assert.Equal(new[] { "Domain A", "Domain B" }, xml.SelectNodes("//Display").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("b", Parse(RadioButton.Render(values, "b", null)).SelectSingleNode("//InitialSelection").InnerText);
            Assert.Throws<ArgumentNullException>(() => ComboBox.Render(new Dictionary<string, string>(), null, null));
        }

        [Fact]
        public void LabelWritesHighlightsOnlyForMessageTypesAndKeepsTheTypeOfAnEmptyNoneLabel()
        {
            var error = Parse(Label.Render("Bad", Label.LabelType.error, new string[0]));
            var plain = Parse(Label.Render("Hi", Label.LabelType.plain, new[] { "user" }));
            var none = Parse(Label.Render(null, Label.LabelType.none, null));

            Assert.NotNull(error.SelectSingleNode("/Label/HighlightFields"));
            Assert.Null(plain.SelectSingleNode("/Label/HighlightFields"));
            Assert.Null(none.SelectSingleNode("/Label/Text"));
            Assert.Equal("none", none.SelectSingleNode("/Label/Type").InnerText);
        }

        [Fact]
        public void ControlHeaderRequiresStatusAndResultAndWritesAnEmptyStateContext()
        {
            var xml = Parse("<r>" + ControlHeader.Render("success", "fail", null, "why") + "</r>");

            Assert.Equal("", xml.SelectSingleNode("/r/StateContext").InnerText);
            Assert.Equal("why", xml.SelectSingleNode("/r/LogMessage").InnerText);
            Assert.Throws<ArgumentNullException>(() => ControlHeader.Render("success", ""));
        }

        [Fact]
        public void MessageWithoutTextRendersNothing()
        {
            var sb = new System.Text.StringBuilder();
            new FormsMessage { LocalisationKey = "Key" }.RenderMessageToBuffer(sb);

            Assert.Equal(0, sb.Length);
            Assert.Null(LabelRequirement.Render("", Label.LabelType.plain));
        }

        private static XmlDocument Parse(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }
    }
}

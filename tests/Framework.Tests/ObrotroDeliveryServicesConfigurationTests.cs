namespace Framework.Tests.DeliveryServicesConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Configuration.Interfaces;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    public class PortElement : DictionaryConfigurationElement
    {
        [ConfigurationProperty("port", DefaultValue = "80")]
        public string Port { get { return (string)this["port"]; } set { this["port"] = value; } }
    }

    public class ServerElement : DictionaryConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        [PathNameProperty]
        public string Name { get { return (string)this["name"]; } set { this["name"] = value; } }

        [ConfigurationProperty("address", DefaultValue = "")]
        [DictionaryAttribute("Address")]
        [UriValidator("https", AllowMissing = true)]
        public string Address { get { return (string)this["address"]; } set { this["address"] = value; } }

        [ConfigurationProperty("secret", DefaultValue = "")]
        [DictionaryIgnoreProperty]
        public string Secret { get { return (string)this["secret"]; } set { this["secret"] = value; } }

        [ConfigurationProperty("endpoint")]
        public PortElement Endpoint { get { return (PortElement)this["endpoint"]; } }

        [ConfigurationProperty("aliases")]
        [DictionaryAttribute("Aliases")]
        public AliasCollection Aliases { get { return (AliasCollection)this["aliases"]; } }

        [ConfigurationProperty("groups")]
        [DictionaryAttribute("Groups", IncludeIfEmpty = true)]
        public AliasCollection Groups { get { return (AliasCollection)this["groups"]; } }
    }

    public class AliasElement : ConfigurationElement
    {
        [ConfigurationProperty("value", IsKey = true)]
        public string Value { get { return (string)this["value"]; } set { this["value"] = value; } }
    }

    public class AliasCollection : ConfigurationElementCollection<string, AliasElement>, IDictionaryArrayProvider
    {
        public string[] ToArray()
        {
            return Entries().Select(alias => alias.Value).ToArray();
        }
    }

    public class UnkeyedElement : ConfigurationElement
    {
        [ConfigurationProperty("value")]
        public string Value { get { return (string)this["value"]; } set { this["value"] = value; } }
    }

    public class UnkeyedCollection : ConfigurationElementCollection<string, UnkeyedElement>
    {
    }

    [ConfigurationCollection(typeof(ServerElement))]
    public class ServerCollection : ConfigurationElementCollection<string, ServerElement>
    {
        public new ServerElement this[string name] { get { return (ServerElement)BaseGet(name); } }
    }

    public class ServersSection : ConfigurationSection
    {
        [ConfigurationProperty("servers")]
        public ServerCollection Servers { get { return (ServerCollection)this["servers"]; } }

        [ConfigurationProperty("primary")]
        public ServerElement Primary { get { return (ServerElement)this["primary"]; } }
    }

    /// <summary>
    /// A configured factory as a section names it: it builds a description of the element it is given.
    /// </summary>
    public class ServerDescriptionFactory : IConfiguredObjectFactory
    {
        public object CreateObject(ConfigurationElement element)
        {
            var server = element as ServerElement;
            return server == null ? "none" : server.Name + "@" + server.Address;
        }
    }

    public interface IGreeting
    {
    }

    public class Greeting : IGreeting
    {
    }

    public class NamedGreeting : IGreeting
    {
    }

    [Collection("DeliveryServicesConfiguration")]
    public class ObrotroDeliveryServicesConfigurationTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-configuration-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        private ServersSection ReadServers(string body)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<section name=\"servers\" type=\"" + typeof(ServersSection).FullName + ", " + typeof(ServersSection).Assembly.GetName().Name + "\" />" +
                "</configSections><servers>" + body + "</servers></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);
            return ConfigurationUtil.GetSectionOrFail<ServersSection>("servers");
        }

        [Fact]
        public void SectionFromFileIsReadThroughOverrideWhateverThePrefix()
        {
            var section = ReadServers("<servers><add name=\"one\" address=\"https://one.example/\" /></servers>");

            Assert.Same(section, ConfigurationUtil.GetSection("app:servers"));
            Assert.Equal("https://one.example/", section.Servers["one"].Address);
            Assert.Null(ConfigurationUtil.GetSectionOrDefault<ServersSection>("missing"));
            Assert.Null(ConfigurationUtil.GetSection(""));
            Assert.Throws<ConfigurationErrorsException>(() => ConfigurationUtil.GetSectionOrFail<ServersSection>("missing"));
            Assert.Throws<ConfigurationErrorsException>(() => ConfigurationUtil.GetSectionOrDefault<AppSettingsSection>("servers"));
        }

        [Fact]
        public void ValidatorsRefuseBadValuesInTheFile()
        {
            Assert.Throws<ConfigurationErrorsException>(() => ReadServers("<servers><add name=\"one\" address=\"http://one.example/\" /></servers>"));
            Assert.Throws<ConfigurationErrorsException>(() => ReadServers("<servers><add name=\"a/b\" /></servers>"));
        }

        [Fact]
        public void UriValidatorChecksSchemeQueryFragmentAndMissing()
        {
            var strict = new UriValidator("https") { AllowQuery = false, AllowFragment = false };
            strict.Validate("https://host.example/path");
            strict.Validate(new Uri("https://host.example/"));
            Assert.Throws<ConfigurationErrorsException>(() => strict.Validate("http://host.example/"));
            Assert.Throws<ConfigurationErrorsException>(() => strict.Validate("https://host.example/?a=1"));
            Assert.Throws<ConfigurationErrorsException>(() => strict.Validate("https://host.example/#top"));
            Assert.Throws<ConfigurationErrorsException>(() => strict.Validate("not a uri"));
            Assert.Throws<ArgumentNullException>(() => strict.Validate(""));

            new UriValidator("https") { AllowMissing = true }.Validate(null);
            new UriValidator("https").Validate("https://host.example/?a=1#top");
        }

        [Fact]
        public void CollectionIsKeyedByItsIsKeyProperty()
        {
            var servers = new ServerCollection();
            servers.Add(new ServerElement { Name = "one" });
            servers.Add(new ServerElement { Name = "two" });
            var snapshot = servers.Entries();

            servers.Remove("one");

            Assert.Equal("two", servers[0].Name);
            Assert.Equal("two", servers["two"].Name);
            Assert.Equal(new[] { "one", "two" }, snapshot.Select(server => server.Name));
            servers.Clear();
            Assert.Empty(servers);

            var ex = Assert.Throws<Exception>(() => new UnkeyedCollection().Add(new UnkeyedElement { Value = "x" }));
            Assert.Contains(typeof(UnkeyedElement).FullName, ex.Message);
        }

        [Fact]
        public void ToDictionaryNamesMergesJoinsAndSkips()
        {
            var section = ReadServers(
                "<primary name=\"main\" address=\"https://main.example/\" secret=\"s\">" +
                "<endpoint port=\"443\" /><aliases><add value=\"a\" /><add value=\"b\" /></aliases></primary>");

            var dictionary = section.Primary.ToDictionary();

            Assert.Equal("main", dictionary["name"]);
            Assert.Equal("https://main.example/", dictionary["Address"]);
            Assert.Equal("443", dictionary["port"]);
            Assert.Equal("a,b", dictionary["Aliases"]);
            Assert.Equal("", dictionary["Groups"]);
            Assert.False(dictionary.ContainsKey("secret"));
            Assert.Equal(5, dictionary.Count);

            var bare = new ServerElement { Name = "bare" }.ToDictionary();
            Assert.False(bare.ContainsKey("Address"));
            Assert.False(bare.ContainsKey("Aliases"));
        }

        [Fact]
        public void FactoryNamedByTypeBuildsFromTheElement()
        {
            var factoryType = typeof(ServerDescriptionFactory).AssemblyQualifiedName;
            var section = ReadServers(
                "<servers><add name=\"one\" address=\"https://one.example/\" /></servers>" +
                "<primary name=\"main\" address=\"https://main.example/\" />");

            Assert.Equal("none", ObjectFactory.CreateObjectFromFactory(factoryType));
            Assert.Equal("main@https://main.example/", ObjectFactory.CreateObjectFromFactory(factoryType, section, "primary"));
            Assert.Equal("none", ObjectFactory.CreateObjectFromFactory(factoryType, section, "nothing"));
            Assert.Equal("one@https://one.example/", ObjectFactory.CreateObjectFromFactory(factoryType, section, "servers", "one"));
        }

        [Fact]
        public void FactoryFailuresAreConfigurationErrors()
        {
            var factoryType = typeof(ServerDescriptionFactory).AssemblyQualifiedName;
            var section = ReadServers("<servers><add name=\"one\" /></servers>");

            Assert.Throws<ArgumentOutOfRangeException>(() => ObjectFactory.CreateObjectFromFactory(""));
            Assert.Throws<ConfigurationErrorsException>(() => ObjectFactory.CreateObjectFromFactory("No.Such.Factory, NoSuchAssembly"));
            Assert.Throws<ConfigurationErrorsException>(() => ObjectFactory.CreateObjectFromFactory(typeof(Greeting).AssemblyQualifiedName));
            Assert.Throws<ConfigurationErrorsException>(() => ObjectFactory.CreateObjectFromFactory(factoryType, section, "nothing", "one"));
            Assert.Throws<ConfigurationErrorsException>(() => ObjectFactory.CreateObjectFromFactory(factoryType, section, "primary", "one"));
            Assert.Throws<ConfigurationErrorsException>(() => ObjectFactory.CreateObjectFromFactory(factoryType, section, "servers", "two"));
        }

        [Fact]
        public void ServiceObjectComesFromTheServiceLocator()
        {
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<IGreeting>().ImplementedBy<Greeting>(),
                Component.For<IGreeting>().ImplementedBy<NamedGreeting>().Named("configured-greeting"));

            var serviceType = typeof(IGreeting).AssemblyQualifiedName;
            Assert.IsType<Greeting>(ObjectFactory.CreateServiceObject(serviceType, ""));
            Assert.IsType<NamedGreeting>(ObjectFactory.CreateServiceObject(serviceType, "configured-greeting"));
        }
    }
}

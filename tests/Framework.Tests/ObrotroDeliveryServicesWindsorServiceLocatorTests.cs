namespace Framework.Tests.WindsorServiceLocator
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Web;

    using Castle.MicroKernel;
    using Castle.MicroKernel.Lifestyle;
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles;

    using Xunit;

    // One class, so the tests that touch the static lifestyle switch and HttpContext.Current run in turn.
    public class ObrotroDeliveryServicesWindsorServiceLocatorTests
    {
        public interface IGreeter
        {
        }

        public class FirstGreeter : IGreeter
        {
        }

        public class SecondGreeter : IGreeter
        {
        }

        public class Unregistered
        {
        }

        public class LocatedService
        {
        }

        private static readonly string GreeterConfiguration = string.Format(
            "<container><components>" +
            "<component id=\"first\" service=\"{0}\" type=\"{1}\" />" +
            "<component id=\"second\" service=\"{0}\" type=\"{2}\" />" +
            "</components></container>",
            typeof(IGreeter).AssemblyQualifiedName,
            typeof(FirstGreeter).AssemblyQualifiedName,
            typeof(SecondGreeter).AssemblyQualifiedName);

        [Fact]
        public void ConfiguredComponentsResolveByTypeKeyAndAll()
        {
            var locator = new WindsorServiceLocator(GreeterConfiguration);

            Assert.IsType<FirstGreeter>(locator.GetInstance(typeof(IGreeter)));
            Assert.IsType<FirstGreeter>(locator.GetService(typeof(IGreeter)));
            Assert.IsType<SecondGreeter>(locator.GetInstance(typeof(IGreeter), "second"));
            Assert.IsType<SecondGreeter>(locator.GetInstance<IGreeter>("second"));
            Assert.Equal(
                new[] { typeof(FirstGreeter), typeof(SecondGreeter) },
                locator.GetAllInstances(typeof(IGreeter)).Select(g => g.GetType()));
            Assert.Equal(2, locator.GetAllInstances<IGreeter>().Count());
        }

        [Fact]
        public void MissingComponentsFailOrGiveEmptySequences()
        {
            var locator = new WindsorServiceLocator(GreeterConfiguration);

            Assert.Throws<ComponentNotFoundException>(() => locator.GetInstance(typeof(Unregistered)));
            Assert.Throws<ComponentNotFoundException>(() => locator.GetInstance<IGreeter>("third"));
            Assert.Empty(locator.GetAllInstances(typeof(Unregistered)));
        }

        [Fact]
        public void InitializeServesTheContainerThroughServiceLocation()
        {
            // The test host's configuration has no "container" section: the locator starts empty.
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<LocatedService>());

            Assert.Same(WindsorServiceLocatorInitializer.Locator, CommonServiceLocator.ServiceLocator.Current);
            Assert.NotNull(ServiceLocation.GetInstanceOrDefault<LocatedService>());
        }

        [Fact]
        public void PerWebRequestOrOverrideKeepsOneInstancePerRequestOrOneForAll()
        {
            try
            {
                WindsorLifestyleExtensions.UsePerWebRequestLifestyle = false;
                var singletons = new WindsorContainer().Register(
                    Component.For<IGreeter>().ImplementedBy<FirstGreeter>().LifeStyle.PerWebRequestOrOverride());
                Assert.Same(singletons.Resolve<IGreeter>(), singletons.Resolve<IGreeter>());

                WindsorLifestyleExtensions.Reset();
                var perRequest = new WindsorContainer().Register(
                    Component.For<IGreeter>().ImplementedBy<FirstGreeter>().LifeStyle.PerWebRequestOrOverride());
                Assert.Throws<InvalidOperationException>(() => perRequest.Resolve<IGreeter>());

                InitializeWebRequestModule();
                var first = InRequest(() => Tuple.Create(perRequest.Resolve<IGreeter>(), perRequest.Resolve<IGreeter>()));
                var second = InRequest(() => perRequest.Resolve<IGreeter>());
                Assert.Same(first.Item1, first.Item2);
                Assert.NotSame(first.Item1, second);
            }
            finally
            {
                WindsorLifestyleExtensions.Reset();
            }
        }

        [Fact]
        public void HybridLifestyleIsPerRequestInsideARequestAndTransientOutside()
        {
            var container = new WindsorContainer().Register(
                Component.For<IGreeter>().ImplementedBy<FirstGreeter>()
                    .LifestyleScoped<HybridPerWebRequestTransientScopeAccessor>());

            Assert.NotSame(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());

            InitializeWebRequestModule();
            Assert.True(PerWebRequestLifestyleModuleUtils.IsInitialized);
            var first = InRequest(() => Tuple.Create(container.Resolve<IGreeter>(), container.Resolve<IGreeter>()));
            var second = InRequest(() => container.Resolve<IGreeter>());
            Assert.Same(first.Item1, first.Item2);
            Assert.NotSame(first.Item1, second);
        }

        private static void InitializeWebRequestModule()
        {
            new PerWebRequestLifestyleModule().Init(new HttpApplication());
        }

        private static T InRequest<T>(Func<T> action)
        {
            HttpContext.Current = new HttpContext(
                new HttpRequest(string.Empty, "http://localhost/", string.Empty), new HttpResponse(TextWriter.Null));
            try
            {
                return action();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}

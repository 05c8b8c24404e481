using System.Collections;
using System.Collections.Generic;
using System.Web;
using Castle.MicroKernel.Registration;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using FarmSetsContext = Obrotro.DeliveryServices.ResourcesCommon.Models.FarmSetsContext;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Xunit;
using EquivalentFarmSet = Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.EquivalentFarmSet;

namespace Web.Tests
{
    public class ObrotroDeliveryServicesResourcesCustomizationTests
    {
        private const string Ns = "http://obrotro.example/delivery-services/1-0/sessionstate";

        private class SessionModifier : ISessionListModifier
        {
            public string Result;
            public bool RunExtendedValidation => true;
            public bool ReturnOriginalValueOnFailure => false;
            public string Modify(string valueToModify, CustomizationContextData context) => Result;
        }

        private class RequestContext : HttpContextBase
        {
            private readonly IDictionary items = new Dictionary<object, object>();
            public override IDictionary Items => items;
        }

        [Fact]
        public void StartupModuleRegistersManagerAsIcaRoutingCustomizer()
        {
            FreshWindsorLocator.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<FarmSetsContext>()
                .Named(ResourceCustomizationStartupModule.FullFarmSetsContext)
                .Instance(new FarmSetsContext(null, new ISource[0], null)));

            new ResourceCustomizationStartupModule().RegisterComponents();

            // No add-in assemblies are deployed: the manager is there but disabled, and no HDX routing customizer is offered.
            Assert.False(ServiceLocation.GetInstance<CustomizationsManager>(ResourceCustomizationStartupModule.CustomizationsManager).Enabled);
            Assert.IsType<NullICARoutingCustomizer>(ServiceLocation.GetInstanceOrDefault<IICARoutingCustomizer>());
        }

        [Fact]
        public void SessionListIsCheckedAgainstTheSessionStateSchema()
        {
            var modifier = new SessionModifier();
            var manager = new CustomizationsManager(new FarmSetsContext(null, new ISource[0], null), sessionListModifier: modifier);
            HttpContextBaseUtilities.CachedContext = new RequestContext();
            try
            {
                new CustomizationContextData().SetAsCurrentContext();

                modifier.Result = $"<sessionstate xmlns='{Ns}' enumeration='full'><session id='s1' serverType='xenapp'><initialApp>Notepad</initialApp></session></sessionstate>";
                Assert.Equal(modifier.Result, manager.ModifySessionEnumerationResult("<original/>"));

                // serverType is required by the schema alone; the code's own checks don't look at it.
                modifier.Result = $"<sessionstate xmlns='{Ns}' enumeration='full'><session id='s1'><initialApp>Notepad</initialApp></session></sessionstate>";
                Assert.Throws<ValidationException>(() => manager.ModifySessionEnumerationResult("<original/>"));
            }
            finally
            {
                HttpContextBaseUtilities.CachedContext = null;
            }
        }

        [Fact]
        public void FarmSetLoadBalancingSurvivesTheContractRoundTrip()
        {
            foreach (bool loadBalance in new[] { true, false })
            {
                var configured = new EquivalentFarmSet(new[] { "farm1" }, new[] { "farm2" }, loadBalance).ConvertFromContract();
                Assert.Equal(loadBalance ? LoadBalanceMode.LoadBalanced : LoadBalanceMode.Failover, configured.LoadBalanceMode);
                Assert.Equal(loadBalance, configured.ConvertToContract().LoadBalance);
            }
        }
    }
}

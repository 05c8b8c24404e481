using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using Xunit;

namespace Resources.Tests.StoreCustomization
{
    public class StoreCustomizationTests
    {
        private static CustomizationContextData Context()
        {
            return new CustomizationContextData
            {
                FarmSetsContext = new FarmSetsContext { Farms = new List<Farm> { new Farm("farm1", new List<string> { "s1", "s2" }) } },
                DeviceInfo = new DeviceInfo(),
                AccessConditions = new AccessConditions(new List<string> { "c1" }, "farm1"),
                HdxLaunchFarmName = "farm1",
            };
        }

        [Fact]
        public void SampleModifiersHandTheirInputBackUnchanged()
        {
            var context = Context();
            const string xml = "<resources><resource id='a'/></resources>";

            IEnumerationResultModifier enumeration = new StoreCustomization_Enumeration.EnumerationResultModifier();
            Assert.Equal(xml, enumeration.Modify(xml, context));
            Assert.Equal(xml, enumeration.ModifySingleApp(xml, context));
            ILaunchResultModifier launch = new StoreCustomization_Launch.LaunchResultModifier();
            Assert.Equal(xml, launch.Modify(xml, context));
            ISessionListModifier sessions = new StoreCustomization_SessionEnumeration.SessionListModifier();
            Assert.Equal(xml, sessions.Modify(xml, context));

            IInputModifier input = new StoreCustomization_Input.InputModifier();
            input.Modify(out var farms, out var device, out var conditions, context);
            Assert.Same(context.FarmSetsContext, farms);
            Assert.Same(context.DeviceInfo, device);
            Assert.Same(context.AccessConditions, conditions);
            Assert.False(input.ReturnOriginalValueOnFailure);
        }

        [Fact]
        public void ContextDumpListsFarmsAndLaunchFieldsAndMarksWhatIsMissing()
        {
            var dump = Context().ToString();

            Assert.Contains("User: null", dump);
            Assert.Contains("1  Farm:'farm1' s1,s2", dump);
            Assert.Contains("RequestGateway: None", dump);
            Assert.Contains("Configured gateways: None", dump);
            Assert.Contains("HdxLaunchFarmName: farm1", dump);
            Assert.DoesNotContain("HdxLaunchResourceId", dump);
        }
    }
}

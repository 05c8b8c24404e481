using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Xunit;

namespace AdminConsole.Tests.AdminWingCommon
{
    public class ConfigureXmlServiceFarmViewModelTests
    {
        private static FarmViewModel Farm(XmlServiceTransport transport, string port, string sslRelayPort, params string[] servers)
        {
            var farm = new FarmViewModel(new FarmSettings { TransportType = transport, Port = port, SSLRelayPort = sslRelayPort });
            farm.Servers.AddRange(servers);
            return farm;
        }

        [Fact]
        public void Validation_RejectsDuplicatesBadPortsAndServersUsedOnTheSamePortElsewhere()
        {
            var relayFarm = Farm(XmlServiceTransport.SslRelay, "80", "443", "hostB");
            var vm = new ConfigureXmlServiceFarmViewModel(Farm(XmlServiceTransport.Http, "80", "443", "hostA"), new List<FarmViewModel> { relayFarm });
            Assert.True(vm.IsValid, vm.InvalidReason);

            vm.Servers.Add("HOSTA");
            Assert.False(vm.IsValid);
            Assert.Equal(Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_not_have_one_server_in_the_server_list_more_than_once, vm.InvalidReason);
            vm.Servers.RemoveAt(1);

            vm.XmlServicePort = "65536";
            Assert.Equal(Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_XML_Service_Port, vm.InvalidReason);
            vm.XmlServicePort = "80";

            // hostB sits in a relay farm whose relay port 443 is this group's port once it turns to Https.
            vm.Servers.Add("HOSTB");
            Assert.True(vm.IsValid, vm.InvalidReason);
            vm.SetTransportType(XmlServiceTransport.Https);
            Assert.Equal("443", vm.XmlServicePort);
            Assert.False(vm.IsValid);
            Assert.Equal(string.Format(Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_Server_already_used_Format, "hostB"), vm.InvalidReason);

            vm.XmlServicePort = "8443";
            Assert.True(vm.IsValid);
            Assert.Null(vm.InvalidReason);
        }

        [Fact]
        public void ServerListCommands_RemoveAndMoveTheSelectedServer()
        {
            var vm = new ConfigureXmlServiceFarmViewModel(Farm(XmlServiceTransport.Http, "80", "443", "a", "b", "c"), new List<FarmViewModel>());

            vm.SelectedServer = "b";
            vm.RemoveServer.Execute(null);
            Assert.Equal(new[] { "a", "c" }, vm.Servers);
            Assert.Equal("c", vm.SelectedServer);
            Assert.False(vm.MoveDown.CanExecute(null));

            // Groups are load balanced by default, and their order is then not for change.
            vm.SelectedServer = "a";
            Assert.False(vm.MoveDown.CanExecute(null));
            vm.IsLoadBalanced = false;
            Assert.True(vm.MoveDown.CanExecute(null));
            vm.MoveDown.Execute(null);
            Assert.Equal(new[] { "c", "a" }, vm.Servers);
            Assert.Equal("a", vm.SelectedServer);

            vm.RemoveServer.Execute(null);
            vm.RemoveServer.Execute(null);
            Assert.Empty(vm.Servers);
            Assert.Null(vm.SelectedServer);
            Assert.False(vm.RemoveServer.CanExecute(null));
            Assert.Equal(Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_at_least_one_server, vm.InvalidReason);
        }
    }

    public class DeliveryControllersViewModelTests
    {
        private static string Suggest(DeliveryControllersViewModel vm)
        {
            // Internal; its only caller, AddDeliveryControllerCommand, opens a WPF dialog first.
            return (string)typeof(DeliveryControllersViewModel)
                .GetMethod("SuggestDeliveryControllerName", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(vm, null);
        }

        [Fact]
        public void SuggestDeliveryControllerName_SkipsNamesAlreadyTaken()
        {
            var vm = new DeliveryControllersViewModel();
            Assert.Equal("Controller", Suggest(vm));

            vm.DeliveryControllers.Add(new FarmViewModel(new FarmSettings { FarmName = "Controller" }));
            vm.DeliveryControllers.Add(new FarmViewModel(new FarmSettings { FarmName = "Controller 3" }));
            Assert.Equal("Controller 4", Suggest(vm));
        }
    }
}

using System;
using System.Collections.Generic;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.SubscriptionsStore;
using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;
using Xunit;

namespace Framework.Tests.StoreFrontSubscriptionsStore
{
    /// <summary>The subscriptions store cmdlets' library (091): store lookup, upgrade ids, pull permissions.</summary>
    [Collection("DeliveryServicesFramework")]
    public class StoreFrontSubscriptionsStoreTests
    {
        // A framework holding a store's web application (/Citrix/Store, "Store") with its resources feature.
        private sealed class StoreFramework : FrameworkControllerBase
        {
            public StoreFramework()
            {
                var web = new WebApplicationInstance(Guid.NewGuid(), WebApplicationConstants.WebApplicationClassID, Guid.Empty,
                    new InstanceProperties(new Dictionary<string, string> { { "SiteID", "1" }, { "VirtualPath", "/Citrix/Store" }, { "Friendly Name", "Store" } }), true, null);
                var resources = new RecordingInstance(Guid.NewGuid(), new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff"), web.Id, new InstanceProperties(), true, null);
                featureInstances[web.Id] = web;
                featureInstances[resources.Id] = resources;
            }

            public override void Load() { }
            public override void Save() { }
            protected override void CreateInStorage(FeatureClass featureClass) { }
            protected override void DeleteFromStorage(FeatureClass featureClass) { }
            protected override void CreateInStorage(IFeatureInstance instance) { }
            protected override void DeleteFromStorage(IFeatureInstance instance) { }
        }

        // The local group as Windows keeps it: computer accounts end in "$".
        private sealed class Group : ISecurityGroupManagement
        {
            public readonly List<string> Members = new List<string>();
            public bool AddMemberToGroup(string account, string groupName, bool ignoreAlreadyPresent) { Members.Add(groupName + "/" + account); return true; }
            public void RemoveMemberFromGroup(string account, string groupName, bool ignoreNotPresent = true) => Members.Remove(groupName + "/" + account);
            public List<string> GetMembersOfGroup(string groupName) => Members.ConvertAll(m => m.Substring(groupName.Length + 1));
        }

        // A store is found by its web application's friendly name before the service is called; the
        // management service's named pipe needs Windows (Mono's transport resets the connection).
        [Fact]
        public void AnUnknownStoreFailsBeforeTheServiceIsCalled()
        {
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = new StoreFramework() });
            var e = Assert.Throws<StoreNotFoundException>(() => new SubscriptionsController().ExportSubscriptions("Other", s => { }, null, 100));
            Assert.Contains("Other", e.Message);
        }

        // Upgrade keeps what follows the farm name of an old "Obrotro.MPS.<farm>." id and drops the rest.
        [Fact]
        public void UpgradeKeepsTheResourceNameAfterTheOldFarmPrefix()
        {
            Assert.Equal("Notepad.App", SubscriptionsController.UpgradeResourceId("obrotro.mps.Farm1.Notepad.App"));
            Assert.Null(SubscriptionsController.UpgradeResourceId("Obrotro.MPS.Farm1"));
            Assert.Null(SubscriptionsController.UpgradeResourceId("Other.Farm1.App"));
            Assert.Null(SubscriptionsController.UpgradeResourceId(null));
        }

        // Servers are granted and revoked as computer accounts ("SF01$") in the sync group, and listed
        // by server name; each change then restarts the store service, absent here.
        [Fact]
        public void PullPermissionsUseTheServersComputerAccounts()
        {
            var group = new Group();
            var management = new SubscriptionStoreManagement(null);

            Assert.ThrowsAny<Exception>(() => management.AuthorizeRemoteSubscriptionSynchronisationPull(new List<string> { "SF01", "SF02" }, group));
            Assert.Equal(new[] { "ObrotroSubscriptionsSyncUsers/SF01$", "ObrotroSubscriptionsSyncUsers/SF02$" }, group.Members);
            Assert.Equal(new[] { "SF01", "SF02" }, management.GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts(group));

            Assert.ThrowsAny<Exception>(() => management.RevokeRemoteSubscriptionSynchronisationPull(group));
            Assert.Empty(group.Members);
        }
    }
}

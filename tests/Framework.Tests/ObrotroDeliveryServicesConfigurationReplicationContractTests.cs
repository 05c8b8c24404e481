using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Tenant;
using Xunit;

namespace Framework.Tests.ConfigurationReplicationContract
{
    public class ConfigurationReplicationContractTests
    {
        [Fact]
        public void ContractDescribesEveryOperationAndPairsTheAsyncUpdate()
        {
            var contract = ContractDescription.GetContract(typeof(IConfigurationReplication));

            Assert.Equal("http://localhost/Obrotro/DeliveryServices/ConfigurationReplication/", contract.Namespace);
            Assert.Equal(16, contract.Operations.Count);
            var update = contract.Operations.Find("UpdateConfiguration");
            Assert.Equal("BeginUpdateConfiguration", update.BeginMethod.Name);
            Assert.Equal("EndUpdateConfiguration", update.EndMethod.Name);
        }

        [Fact]
        public void ServiceStateCrossesTheWireWithEachArgumentInItsPlace()
        {
            var start = new DateTime(2020, 1, 2, 3, 4, 5);
            var level = Guid.NewGuid();
            var member = new ServerSynchronisationState("member", 40, UpdateStatus.Errored, "source", start, start.AddMinutes(1), "boom", start.AddMinutes(2));
            var state = new SynchronisationState("primary", UpdateStatus.UpdatingCluster, 50, UpdateStatus.Complete, "origin",
                start, start.AddHours(1), null, level, new List<ServerSynchronisationState> { member }, 75, start.AddHours(2));

            var serializer = new DataContractSerializer(typeof(SynchronisationState));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, state);
            stream.Position = 0;
            var copy = (SynchronisationState)serializer.ReadObject(stream);

            Assert.Equal(UpdateStatus.UpdatingCluster, copy.CurrentUpdateStatus);
            Assert.Equal(UpdateStatus.Complete, copy.LastUpdateStatus);
            Assert.Equal(50, copy.CurrentUpdateProgress);
            Assert.Equal(75, copy.ClusterUpdateProgress);
            Assert.Equal(level, copy.ServerSynchronisationLevel);
            Assert.Equal("origin", copy.LastSourceServerName);
            Assert.Equal(start.AddHours(2), copy.LastNotifyTime);
            var copiedMember = Assert.Single(copy.ServerStates);
            Assert.Equal(UpdateStatus.Errored, copiedMember.LastUpdateStatus);
            Assert.Equal(40, copiedMember.CurrentUpdateProgress);
            Assert.Equal("boom", copiedMember.LastError);
        }

        [Theory]
        [InlineData("TRUE", true)]
        [InlineData("false", false)]
        public void FeatureInstanceInfoCopiesTheInstanceAndReadsItsServiceFlag(string isService, bool expected)
        {
            var readOnly = new Dictionary<string, string> { { "IsService", isService }, { "WindowsServiceName", "ObrotroReplication" } };
            var dependencies = new List<FeatureDependency>();
            var instance = new FeatureInstanceBase(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty,
                new InstanceProperties(new Dictionary<string, string> { { "key", "value" } }, new ReadOnlyDictionary<string, string>(readOnly)),
                true, dependencies);

            var info = new FeatureInstanceInfo(instance);

            Assert.Equal(instance.Id, info.Id);
            Assert.Equal(instance.ClassType, info.ClassType);
            Assert.True(info.IsDeployed);
            Assert.Same(instance.Data, info.Data);
            Assert.Equal("value", info.Data["key"]);
            Assert.Equal(isService, info.ReadOnlyData["IsService"]);
            Assert.Same(dependencies, info.AdditionalInstanceDependencies);
            Assert.Equal(expected, info.IsService);
            Assert.Equal(expected ? "ObrotroReplication" : null, info.ServiceName);
        }

        [Fact]
        public void FeatureClassInfoCarriesInstallDetailsAndGroupsWithEmptyMembers()
        {
            var featureClass = new FeatureClass
            {
                Name = "Store",
                Type = Guid.NewGuid(),
                PowerShellAddCmdlet = "Add-STFStore",
                PowerShellSnapin = "Obrotro.Store",
            };
            featureClass.ActiveDirectoryGroups.Add(new GroupDTO { Name = "StoreUsers", Description = "users" });

            var info = new FeatureClassInfo(featureClass);

            Assert.Equal(featureClass.Type, info.Type);
            Assert.Equal("Add-STFStore", info.InstallCmdlet);
            Assert.Equal("Obrotro.Store", info.Snapin);
            var group = Assert.Single(info.DirectoryGroups);
            Assert.Equal("StoreUsers", group.Name);
            Assert.Equal("users", group.Description);
            Assert.Empty(group.AppPools);
            Assert.Empty(group.UserAccounts);
        }

        [Fact]
        public void TenantInfoKeepsOnlyCertificateThumbprints()
        {
            var tenant = new FrameworkTenant { Id = Guid.NewGuid(), Name = "tenant" };
            tenant.Certificates.Add(new FrameworkTenantCertificate { Thumbprint = "AB12" });

            var info = new FrameworkTenantInfo(new ReadonlyFrameworkTenant(tenant));

            Assert.Equal(tenant.Id, info.Id);
            Assert.Equal("tenant", info.Name);
            Assert.Equal(new[] { "AB12" }, info.Certificates.Select(c => c.Thumbprint));
        }

        private class DerivedAccount : AccountInfo
        {
        }

        [Fact]
        public void AccountsMatchFieldByFieldIncludingMissingFieldsButNotAcrossTypes()
        {
            var accounts = new HashSet<AccountInfo> { new AccountInfo { Name = "svc", Domain = "CORP", Sid = "S-1" } };

            Assert.Contains(new AccountInfo { Name = "svc", Domain = "CORP", Sid = "S-1" }, accounts);
            Assert.DoesNotContain(new AccountInfo { Name = "svc", Domain = "CORP", Sid = "S-2" }, accounts);
            Assert.False(accounts.First().Equals((object)new DerivedAccount { Name = "svc", Domain = "CORP", Sid = "S-1" }));
        }

        [Fact]
        public void ReplicatedFoldersAreFoundIgnoringCase()
        {
            var folders = new ReplicatedFolders { new ReplicatedFolder { Name = "Receiver Clients" }, new ReplicatedFolder { Name = "Other" } };

            Assert.Same(folders[0], folders.GetFolder("receiver CLIENTS"));
            Assert.True(folders.ContainsFolder("OTHER"));
            Assert.Null(folders.GetFolder("missing"));
            Assert.False(folders.ContainsFolder("missing"));
        }

        [Fact]
        public void UpdateResultIsSignalledBeforeItsCallbackAndFailsWithAnException()
        {
            bool? completedInCallback = null;
            var result = new GetUpdateConfigurationAsyncResult(r => completedInCallback = r.IsCompleted, "state");
            Assert.False(result.IsCompleted);
            Assert.True(result.Success);

            result.UpdateException = new InvalidOperationException("failed");
            result.OnCompleted();

            Assert.True(completedInCallback);
            Assert.True(result.AsyncWaitHandle.WaitOne(0));
            Assert.False(result.Success);
            Assert.Equal("state", result.AsyncState);
            result.Dispose();
            Assert.Null(result.AsyncState);
        }
    }
}

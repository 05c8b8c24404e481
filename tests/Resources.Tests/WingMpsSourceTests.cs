using System;
using System.Threading.Tasks;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using Xunit;

namespace Resources.Tests.WingMpsSource
{
    /// <summary>
    /// Part 270 (com.obrotro.wing.core.mpssource): the behaviours and attributes a farm source attaches to its resources.
    /// </summary>
    public class WingMpsSourceTests
    {
        private sealed class DesktopControl : MPSDesktopControl
        {
            public void powerOff(Context env) { }
            public Task powerOffAsync(Context env) { return Task.FromResult(0); }
            public string assign(Context env) { return null; }
        }

        [Fact]
        public void BehaviourIsAttachedUnderItsNameAndNullDetachesIt()
        {
            var resource = new ResourceImpl();
            var control = new DesktopControl();

            resource.SetDesktopControl(control);
            Assert.Same(control, resource.GetDesktopControl());
            Assert.True(resource.hasBehavior(MPSBehaviorName.DESKTOP_CONTROL));
            Assert.Null(resource.GetLaunch());

            resource.SetDesktopControl(null);
            Assert.False(resource.hasBehavior(MPSBehaviorName.DESKTOP_CONTROL));
        }

        [Fact]
        public void AccessClientTypesAreAppendedToTheStoredList()
        {
            var resource = new ResourceImpl();

            resource.AppendAccessClientType(ClientType.ICA_30);
            resource.AppendAccessClientType(ClientType.RADE);

            Assert.Equal(new[] { ClientType.ICA_30, ClientType.RADE }, resource.GetAccessClientTypes());
        }
    }
}

/*
 * Typed get and set access to the four behaviors a Resource can carry under the MPSBehaviorName
 * keys: launch, session control, desktop control and workflow. Each getter reads the behavior by
 * its name and casts it to the matching interface. Each setter goes through SetBehavior, so
 * assigning null detaches the behavior instead of storing null.
 */
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using System.Diagnostics.CodeAnalysis;

namespace  InternalAPI.MPSSourceApi
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public static class MPSBehaviourExtensions
    {
        public static MPSLaunch GetLaunch(this Resource resource)
        {
            // The explicit cast lets a null result through as null. It throws InvalidCastException
            // if the behavior stored under this name does not implement MPSLaunch; the other three
            // getters follow the same pattern.
            return (MPSLaunch)resource.getBehavior(MPSBehaviorName.LAUNCH);
        }

        public static void SetLaunch(this Resource resource, MPSLaunch value)
        {
            SetBehavior(resource, MPSBehaviorName.LAUNCH, value);
        }

        public static MPSSessionControl GetSessionControl(this Resource resource)
        {
            return (MPSSessionControl)resource.getBehavior(MPSBehaviorName.SESSION_CONTROL);
        }

        public static void SetSessionControl(this Resource resource, MPSSessionControl value)
        {
            SetBehavior(resource, MPSBehaviorName.SESSION_CONTROL, value);
        }

        public static MPSDesktopControl GetDesktopControl(this Resource resource)
        {
            return (MPSDesktopControl)resource.getBehavior(MPSBehaviorName.DESKTOP_CONTROL);
        }

        public static void SetDesktopControl(this Resource resource, MPSDesktopControl value)
        {
            SetBehavior(resource, MPSBehaviorName.DESKTOP_CONTROL, value);
        }

        public static IMPSResourceWorkflow GetWorkflow(this Resource resource)
        {
            return (IMPSResourceWorkflow)resource.getBehavior(MPSBehaviorName.WORKFLOW);
        }

        public static void SetWorkflow(this Resource resource, IMPSResourceWorkflow value)
        {
            SetBehavior(resource, MPSBehaviorName.WORKFLOW, value);
        }

        private static void SetBehavior(Resource resource, string name, Behavior value)
        {
            // A null value means removal, so resource.SetLaunch(null) calls removeBehavior rather
            // than setBehavior.
            if (value != null)
            {
                resource.setBehavior(name, value);
            }
            else
            {
                resource.removeBehavior(name);
            }
        }
    }
}

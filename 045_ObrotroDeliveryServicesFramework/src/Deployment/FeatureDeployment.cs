using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// Runs a list of deployment steps in order, sharing one property bag; when a step fails, the
    /// steps run so far, the failing one included, are rolled back in reverse order.
    /// </summary>
    public class FeatureDeployment
    {
        public FeatureDeployment()
        {
            Steps = new List<DeploymentStep>();
            PropertyBag = new Dictionary<string, object>();
        }

        public List<DeploymentStep> Steps { get; set; }

        public Dictionary<string, object> PropertyBag { get; private set; }

        public void Execute()
        {
            Steps.ForEach(step => step.CheckPrerequisites(PropertyBag));

            var started = new List<DeploymentStep>();
            try
            {
                foreach (DeploymentStep step in Steps)
                {
                    started.Add(step);
                    Trace.WriteLine(string.Format("[FeatureDeployment.Execute] {0}", step.GetType().Name));
                    step.Execute(PropertyBag);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[FeatureDeployment.Execute] Rolling back after: {0}", e));
                for (int i = started.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        started[i].RollBack();
                    }
                    catch (Exception rollBackError)
                    {
                        Trace.WriteLine(string.Format("[FeatureDeployment.Execute] Roll back of {0} failed: {1}", started[i].GetType().Name, rollBackError));
                    }
                }

                throw;
            }
        }
    }
}

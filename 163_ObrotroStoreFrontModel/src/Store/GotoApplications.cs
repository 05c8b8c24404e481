using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{

    /// <summary>
    /// A class to hold a list of go-to applications and methods to modify them easily
    /// </summary>
    public class GotoApplications : List<GotoApplication>, IConfigObject
    {
        /// <summary>
        /// Add a new go to application easily
        /// </summary>
        /// <param name="applicationName">The name for the application</param>
        /// <param name="clientType">The client type</param>
        /// <param name="summary">A summary for the application</param>
        /// <exception cref="System.ArgumentNullException">Arguments were null</exception>
        public void AddGotoApplication(string applicationName, string clientType, string summary)
        {
            // All three arguments are checked before anything is built, so a null leaves the list
            // unchanged.
            if (applicationName == null)
            {
                throw new System.ArgumentNullException("applicationName");
            }
            if (clientType == null)
            {
                throw new System.ArgumentNullException("clientType");
            }
            if (summary == null)
            {
                throw new System.ArgumentNullException("summary");
            }

            // Identifiers are derived from the name and the client type. For the name "Foo" and
            // the client "Bar", this gives ResourceId "FooId", MarkerKeyword "IsFoo" and image
            // "App_Data/resources/Bar.ico".
            var gotoApp = new GotoApplication(applicationName)
            {
                Client = clientType,
                Source =
                {
                    Enabled = false,
                    ResourceId = string.Format("{0}Id", applicationName),
                    Title = applicationName,
                    Summary = summary,
                    ImageLocation = string.Format("App_Data/resources/{0}.ico", clientType)
                },
                Transform =
                {
                    Enabled = true,
                    MarkerKeyword = string.Format("Is{0}",applicationName)
                }
            };
            // PropertyValues already exists because the source's constructor creates it. Add
            // throws if the key is already present.
            gotoApp.Source.PropertyValues.Add("ObrotroOnlinePromptMode", new List<string> { "FreeTrial" });

            Add(gotoApp);
        }

        /// <summary>
        /// Clone this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public GotoApplications Clone()
        {
            var gotoApplicationsClone = new GotoApplications();

            // Each entry is cloned, so editing the copy leaves the originals unchanged.
            ForEach(g2a => gotoApplicationsClone.Add(g2a.Clone()));

            return gotoApplicationsClone;
        }
    }




}

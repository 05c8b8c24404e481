using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.FeatureData.Interface;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.FeatureData
{
    /// <summary>
    /// The feature states kept in an xml file, FeatureData.xml under the install folder unless a
    /// location provider names another file.
    /// </summary>
    public class FeatureDataController : IFeatureDataController
    {
        public const string RepositoryName = "FeatureData.xml";

        private static readonly XmlSerializer Serializer =
            new XmlSerializer(typeof(List<FeatureState>), new XmlRootAttribute("featureStates"));

        private static readonly Dictionary<string, FeatureDataController> SharedControllers =
            new Dictionary<string, FeatureDataController>(StringComparer.OrdinalIgnoreCase);

        private readonly IFeatureDataLocationProvider locationProvider;
        private List<FeatureState> featureStates = new List<FeatureState>();

        private FeatureDataController(IFeatureDataLocationProvider locationProvider)
        {
            this.locationProvider = locationProvider;
        }

        /// <summary>
        /// A controller loaded from the provider's file, or the default one when the provider is
        /// null. With shared set, every call for the same file returns the same controller.
        /// </summary>
        public static FeatureDataController GetController(IFeatureDataLocationProvider locationProvider, bool shared)
        {
            var controller = new FeatureDataController(locationProvider);
            if (!shared)
            {
                controller.Reload();
                return controller;
            }

            lock (SharedControllers)
            {
                FeatureDataController existing;
                string path = controller.RepositoryPath;
                if (!SharedControllers.TryGetValue(path, out existing))
                {
                    controller.Reload();
                    SharedControllers[path] = existing = controller;
                }

                return existing;
            }
        }

        public ReadOnlyCollection<FeatureState> FeatureStates
        {
            get { return featureStates.AsReadOnly(); }
        }

        public ReadOnlyCollection<string> FeatureStatesName
        {
            get { return featureStates.Select(state => state.Name).ToList().AsReadOnly(); }
        }

        private string RepositoryPath
        {
            get
            {
                return locationProvider != null
                    ? locationProvider.GetRepositoryPath()
                    : Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, RepositoryName);
            }
        }

        /// <summary>
        /// The state of that name, or null.
        /// </summary>
        public FeatureState GetFeatureState(string name)
        {
            return featureStates.FirstOrDefault(state => state.Name == name);
        }

        /// <summary>
        /// Adds each state, replacing one of the same name.
        /// </summary>
        public void SetFeatureState(IEnumerable<FeatureState> states)
        {
            foreach (FeatureState state in states)
            {
                RemoveFeatureState(state.Name);
                featureStates.Add(state);
            }
        }

        public void RemoveFeatureState(string name)
        {
            featureStates.RemoveAll(state => state.Name == name);
        }

        public void ResetFeatureState()
        {
            featureStates.Clear();
        }

        public void Save()
        {
            string path = RepositoryPath;
            try
            {
                DSPath.EnsureDirectoryExists(Path.GetDirectoryName(path));
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    Serializer.Serialize(stream, featureStates);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                throw new FeatureDataException(string.Format("Feature data could not be written to {0}", path), e);
            }
        }

        /// <summary>
        /// A missing file gives no states.
        /// </summary>
        public void Reload()
        {
            string path = RepositoryPath;
            if (!File.Exists(path))
            {
                featureStates = new List<FeatureState>();
                return;
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    featureStates = (List<FeatureState>)Serializer.Deserialize(reader);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is XmlException)
            {
                throw new FeatureDataException(string.Format("Feature data could not be read from {0}", path), e);
            }
        }
    }
}

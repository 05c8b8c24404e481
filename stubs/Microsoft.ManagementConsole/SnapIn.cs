// Stand-in for the MMC 3.0 snap-in API's snap-in class, its registration attributes and result views (no registry
// serves it): the console that loads a snap-in, keeps its custom data in the .msc file and draws its tree is not rebuilt.
using System;
using System.Configuration.Install;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    /// <summary>A snap-in with a tree of scope nodes under its root node.</summary>
    public abstract class SnapIn : NamespaceSnapInBase
    {
        private ScopeNode rootNode;

        public ScopeNode RootNode
        {
            get { return rootNode; }
            set
            {
                rootNode = value;
                if (value != null)
                {
                    value.SnapIn = this;
                }
            }
        }

        /// <summary>Set when the snap-in's custom data changed; the console then asks to save the .msc file.</summary>
        public bool IsModified { get; set; }

        /// <summary>What the console runs with the custom data read from the .msc file.</summary>
        protected virtual void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
        }

        /// <summary>What the console runs to get the custom data it writes into the .msc file.</summary>
        protected virtual byte[] OnSaveCustomData(SyncStatus status)
        {
            return null;
        }
    }

    /// <summary>The progress of a console operation that must finish before the console goes on.</summary>
    public class SyncStatus
    {
    }

    /// <summary>Registers a snap-in with the console; the console's registration is not rebuilt.</summary>
    public class SnapInInstaller : Installer
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string snapInGuid)
        {
            SnapInGuid = new Guid(snapInGuid);
        }

        public Guid SnapInGuid { get; private set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Vendor { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PublishesNodeTypeAttribute : Attribute
    {
        public PublishesNodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NodeTypeAttribute : Attribute
    {
        public NodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; private set; }
    }

    public enum MessageViewIcon
    {
        None,
        Error,
        Question,
        Warning,
        Information
    }

    /// <summary>A result view showing a message with a title and an icon.</summary>
    public class MessageViewDescription : ViewDescription
    {
        public MessageViewDescription(string title, string bodyText, MessageViewIcon iconId)
        {
            Title = title;
            BodyText = bodyText;
            IconId = iconId;
        }

        public string Title { get; set; }

        public string BodyText { get; set; }

        public MessageViewIcon IconId { get; set; }
    }

    /// <summary>The snap-in's images; a strip is a row of square images, each getting its own index.</summary>
    public class SnapInImageList
    {
        public int Count { get; private set; }

        /// <summary>Adds the images of the strip and returns the index of its first one.</summary>
        public int AddStrip(Bitmap imageStrip)
        {
            var first = Count;
            Count += Math.Max(1, imageStrip.Width / Math.Max(1, imageStrip.Height));
            return first;
        }
    }
}

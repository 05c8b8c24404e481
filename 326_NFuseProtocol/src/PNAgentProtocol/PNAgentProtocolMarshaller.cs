/*
 * Supplies the XmlMarshall base with this protocol's DTD file name, document name and list of
 * element tags. The three overrides return shared static values, and the constructors do nothing
 * beyond their base calls.
 */
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
	public sealed class PNAgentProtocolMarshaller : XmlMarshall
	{
		/// <summary>
		/// Passes the major and minor send version straight to the base; the parameterless
		/// constructor calls the base's parameterless constructor instead.
		/// </summary>
		public PNAgentProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor)
		{
		}

		public PNAgentProtocolMarshaller()
		{
		}

		public override string getDTDName()
		{
			return DTD;
		}

		public override string getDocumentName()
		{
			return DocumentName;
		}

		public override string[] getXmlTags()
		{
			return XmlTag;
		}

		private static readonly string DTD = "NFuse.dtd";

		private static readonly string DocumentName = "PNAgentProtocol";

		private static readonly string[] XmlTag = new string[]
		{
			"PNAgentResourceRequest",
			"ICA_Options",
			"SpecialFolderRedirection",
			"TransparentKeyPassthrough",
			"Audio",
			"ColorDepth",
			"DisplaySize",
			"Value",
			"Dimension",
			"ClientCookie",
			"HostId",
			"Credentials",
			"Domain",
			"Password"
		};
	}
}

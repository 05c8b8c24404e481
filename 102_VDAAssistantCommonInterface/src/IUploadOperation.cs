/*
 * Has the same send-and-receive and chunk-send shape as the anonymous variant, but uses an upload
 * token.
 */
using System.Collections.Generic;

namespace VDAAssistant.CommonInterface
{
	public interface IUploadOperation
	{
		/// <summary>
		/// uploadToken defaults to null, so callers may omit it here but not in SendData.
		/// </summary>
		Dictionary<string, object> SendAndReceive(string address, Dictionary<string, object> parameters, string uploadToken = null);
		int SendData(string address, string source, long offset, long thisChunkSize, string uploadToken);
	}
}

/*
 * Upload contract that passes a pk string on every call, for one request-response exchange or one
 * chunk send.
 */
using System.Collections.Generic;

namespace VDAAssistant.CommonInterface
{
	public interface IAnonymousUploadOperation
	{
		Dictionary<string, object> SendAndReceive(string address, Dictionary<string, object> parameters, string pk);
		/// <summary>
		/// Sends thisChunkSize bytes of source, starting at offset, and returns an int.
		/// </summary>
		int SendData(string address, string source, long offset, long thisChunkSize, string pk);
	}
}

/*
 * Builds the byte buffer to upload for a file, either whole or as one chunk.
 */
namespace VDAAssistant.CommonInterface
{
	public interface IUploadDataFormatter
	{
		byte[] GetUploadBuffer(string fileName);
		byte[] GetUploadBuffer(string fileName, int chunkIndex, int chunkSize);
	}
}

/*
 * Check contract whose Check call pairs with Message, Result and IsFinished properties.
 */
namespace VDAAssistant.CommonInterface
{
	public interface IVersion
	{
		string Message { get; set; }
		bool Result { get; set; }
		bool IsFinished { get; set; }

		void Check();
	}
}

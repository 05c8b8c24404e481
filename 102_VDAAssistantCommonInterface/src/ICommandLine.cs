/*
 * Command-line entry contract that takes the raw argument array to act on.
 */
namespace VDAAssistant.CommonInterface
{
    public interface ICommandLine
    {
        void Process(string[] args);
    }
}

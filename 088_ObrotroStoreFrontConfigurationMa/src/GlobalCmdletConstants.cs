/*
 * Shared string constants for the cmdlets: a name prefix and two parameter-set names.
 */
namespace Obrotro.StoreFront.ConfigurationManager
{
    /// <summary>
    /// The global cmdlet constants.
    /// </summary>
    public static class GlobalCmdletConstants
    {
        public const string CmdletPrefix = "STF";

        public const string InputObjectParameterSet = "InputObject";

        public const string NameParameterSet = "Name";
    }
}

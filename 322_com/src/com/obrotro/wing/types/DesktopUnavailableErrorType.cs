namespace com.obrotro.wing.types
{
    /// <summary>
    /// Why a desktop is unavailable; a fixed set of instances compared by reference.
    /// </summary>
    public sealed class DesktopUnavailableErrorType
    {
        public static readonly DesktopUnavailableErrorType NO_AVAILABLE_WORKSTATION = new DesktopUnavailableErrorType("NoAvailableWorkstation");
        public static readonly DesktopUnavailableErrorType CONNECTION_REFUSED = new DesktopUnavailableErrorType("ConnectionRefused");
        public static readonly DesktopUnavailableErrorType WORKSTATION_IN_MAINTENANCE = new DesktopUnavailableErrorType("WorkstationInMaintenance");
        public static readonly DesktopUnavailableErrorType OPERATION_IN_PROGRESS = new DesktopUnavailableErrorType("OperationInProgress");

        private readonly string name;

        private DesktopUnavailableErrorType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}

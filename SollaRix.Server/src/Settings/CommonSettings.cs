using SollaRix.Server.Contract;

namespace SollaRix.Server.Settings
{
    /// <summary>
    /// General switches for device simulation, persisting commands and discovery registration.
    /// </summary>
    public class CommonSettings
    {
        public bool SimulateDevice { get; set; }
        public bool PersistSuccessfulCommands { get; set; }

        /// <summary>
        /// Registers the application in the Simple Service Discovery Protocol. 
        /// Set to false, if you are using a discovery method defined by the cloud provider you are deployed to.
        /// </summary>
        public bool RegisterInSimpleServiceDiscoveryProtocol { get; set; }
    }
}

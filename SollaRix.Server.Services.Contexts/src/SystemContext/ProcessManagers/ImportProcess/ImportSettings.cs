/*
 * Holds the import root folder and two switches, one for tests and one for composers.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess
{
    public class ImportSettings
    {
        public string ImportFolder { get; set; }

        public bool ImportTests { get; set; }

        public bool ImportComposers { get; set; }
    }
}

/*
 * Holds one flag, ExportScriptOnComplete, exposed through the IComposerScriptExportSettings
 * interface.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Settings;

namespace SollaRix.Server.Settings
{
    public class ComposerScriptExportSettings : IComposerScriptExportSettings
    {
        public bool ExportScriptOnComplete { get; set; }
    }
}

/*
 * Switch that turns on exporting a composer script on completion.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings
{
    public interface IComposerScriptExportSettings
    {
        bool ExportScriptOnComplete { get; set; }
    }
}

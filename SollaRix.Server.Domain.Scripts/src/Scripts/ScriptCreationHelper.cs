/*
 * Prepares a script before storage by giving an experiment-targeted script the next position in
 * its experiment and cell group and filling empty Lua code from the base script. Both steps read
 * through the caller's shared transaction and change the script in place.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts;

public static class ScriptCreationHelper
{
    public static async Task SetNextFreePositionAsync(Models.Script script, IScriptRepository scriptRepository, SharedTransaction transaction)
    {
        if (script.Target is ExperimentScriptTarget target)
        {
            Models.Script[] scripts = await scriptRepository.LoadAllByExperimentAsync(target.ExperimentId, target.ExperimentCellGroupId, transaction).ConfigureAwait(false);
            if (scripts.Any())
            {
                // Appends after the highest existing position instead of counting scripts, so gaps
                // stay: positions 0, 1 and 4 give 5.
                target.Position = scripts.Max(i => i.Target.AsExperimentTarget().Position) + 1;
            }
            else
            {
                target.Position = 0;
            }
        }
    }

    public static async Task SetLuaScriptContentAsync(Models.Script script, IComposerBaseScriptRepository baseScriptRepository, SharedTransaction transaction)
    {
        // Only Lua content whose code is exactly empty is replaced; whitespace-only code and other
        // content types are kept.
        if (script.Content is LuaScriptContent content && content.Code == "")
        {
            script.Content = new LuaScriptContent
            {
                Code = await baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false),
            };
        }
    }
}

/*
 * Asynchronously builds a ScriptTask from a ScriptWorkConfiguration.
 */
using NorraVio.Scripts.Work;

namespace NorraVio.Scripts.Factories;

public interface IScriptWorkFactory
{
    Task<ScriptTask> CreateAsync(ScriptWorkConfiguration configuration);
}

/*
 * Builds script tasks that share the injected rate-limit settings and actor manager, completing
 * each task's creation step before returning it.
 */
using NorraVio.Core.Message;
using NorraVio.Core.Settings;
using NorraVio.Scripts.Work;
using NorraVio.Worker.ChannelMessages;

namespace NorraVio.Scripts.Factories;

public class ScriptWorkFactory(
    IMessageService messageService,
    RateLimitSettings rateLimitSettings,
    IScriptActorManager scriptActorManager) : IScriptWorkFactory
{
    private readonly IScriptActorManager _scriptActorManager = scriptActorManager;
    private readonly IMessageService _messageService = messageService;
    private readonly RateLimitSettings _rateLimitSettings = rateLimitSettings;

    public async Task<ScriptTask> CreateAsync(ScriptWorkConfiguration configuration)
    {
        var work = new ScriptTask(configuration, _rateLimitSettings, _scriptActorManager);
        // Awaited before returning, so callers never receive a task whose creation step is still
        // running.
        await work.CreatedAsync().ConfigureAwait(false);
        return work;
    }
}

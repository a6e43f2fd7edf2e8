/*
 * Opens a server stream of script execution output lines for one request and republishes each
 * batch as an Ok result on one subject, which subscribers keep across restarts. StartAsync starts
 * reading in the background and returns at once. A further call cancels the earlier reader before
 * the new one starts. Dispose cancels the reader and disposes the subject.
 */
using System.Reactive.Subjects;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.SignalR.Client;

namespace SollaRix.Server.WebUi.Backend;

/// <summary>
/// The hub's SubscribeToScriptExecutionStream for one request, republished on Subject; a restart
/// cancels the earlier reader.
/// </summary>
public class StreamClientSubscription : IClientSubscription
{
    private readonly StreamRequest _request;
    private CancellationTokenSource? _cancellation;

    public StreamClientSubscription(StreamRequest request)
    {
        _request = request;
    }

    public Subject<Result<ScriptExecutionOutputLineDto[]>> Subject { get; } = new();

    public Task StartAsync(HubConnection connection)
    {
        // Stops the reader of an earlier start, so that only one loop feeds Subject.
        _cancellation?.Cancel();
        var cancellation = _cancellation = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            try
            {
                var channel = await connection.StreamAsChannelAsync<ScriptExecutionOutputLineDto[]>(
                    "SubscribeToScriptExecutionStream", _request, cancellation.Token).ConfigureAwait(false);
                await foreach (var lines in channel.ReadAllAsync(cancellation.Token).ConfigureAwait(false))
                    Subject.OnNext(Result.Ok(lines));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // A failure is published as a failed result rather than ending the subject, so
                // subscribers keep their subscription; cancellation from a restart or Dispose
                // stays silent.
                Subject.OnNext(Result.Fail<ScriptExecutionOutputLineDto[]>(e, "Error listening to stream"));
            }
        });
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _cancellation?.Cancel();
        Subject.Dispose();
    }
}

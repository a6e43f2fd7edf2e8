/*
 * Handles a decouple command by sending a bodiless POST to the decoupleAll endpoint of the device
 * at the command's network address. It returns an Ok result when the response has a success
 * status. A blank address, an error status or a transport failure all surface as a plain
 * Exception.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Utils.Server.Extensions;
using Flurl.Http;
using System.Net.Http;

namespace SollaRix.Server.Domain.Controller.Discovery;

public class ControllerDecouplerService : ICommandHandler<TryDecoupleTesterCommand>
{
    public async Task<ICommandResult> HandleAsync(CommandContext<TryDecoupleTesterCommand> context)
    {
        var command = context.Command;
        var token = context.CancellationToken;

        if (string.IsNullOrWhiteSpace(command.NetworkAddress))
        {
            throw new Exception("Network address is required.");
        }

        var scheme = command.IsSecure ? "https" : "http";
        var port = command.IsSecure ? 5712 : 4712;
        var url = $"{scheme}://{command.NetworkAddress}:{port}/api/device/decoupleAll";

        using var handler = new HttpClientHandler();
        using var httpClient = new HttpClient(handler);
        using var flurlClient = new FlurlClient(httpClient);

        try
        {
            // AllowAnyHttpStatus keeps Flurl from throwing on error statuses, so the status is
            // checked by hand below.
            var response = await flurlClient.Request(url)
                .AllowAnyHttpStatus()
                .WithHeader("Accept", "*/*")
                .PostAsync(null, HttpCompletionOption.ResponseContentRead, token)
                .ConfigureAwait(false);

            if (!response.ResponseMessage.IsSuccessStatusCode)
            {
                throw new Exception("Failed to decouple");
            }

            return CommandResult.Ok();
        }
        catch (Exception ex)
        {
            // Wraps every exception, including cancellation and the status failure above, and
            // keeps only its message.
            throw new Exception($"Decouple failed with an error: {ex.Message}");
        }
    }
}

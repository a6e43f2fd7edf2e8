/*
 * Reads HTTP response bodies as text and deserializes them with the application's JSON options.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.WebUi.Shared;

public static  class Extensions
{
    public static async Task<T?> GetContentAsync<T>(
        this HttpResponseMessage httpResponseMessage)
    {
        var content = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(true);

        return content.DeserializeWithApplicationOptions<T>();
    }
    
    public static async Task<string?> GetCommandOutputAsync(
        this HttpResponseMessage httpResponseMessage)
    {
        var  result= await httpResponseMessage.GetContentAsync<CommandResult>().ConfigureAwait(true);
        // Only the first message is returned; with no messages the result is null.
        return result.GetMessages().FirstOrDefault();
    }
}

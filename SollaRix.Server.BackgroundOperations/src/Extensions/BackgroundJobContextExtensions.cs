/*
 * Turns a Result into operation log output: an error result is logged at Error level and then
 * stops the operation with BackgroundOperationException, while a success logs successMessage and
 * then calls StateHasChangedAsync.
 */
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.BackgroundOperations.Extensions;

public static class BackgroundJobContextExtensions
{
    public static async ValueTask LogOrThrowFromResultAsync<T>(
        this IBackgroundOperationContext context,
        Result<T> result,
        string successMessage = "Done")
    {
        if (result.HasError)
        {
            context.Logger.LogError(result.ToErrorMessage());
            throw new BackgroundOperationException("Received an error result inside a background operation. See logs for details.");
        }

        context.Logger.LogInfo(successMessage);
        await context.StateHasChangedAsync().ConfigureAwait(false);
    }
}

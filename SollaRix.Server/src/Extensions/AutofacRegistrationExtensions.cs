using Autofac.Builder;

namespace SollaRix.Server.Extensions;

public static class AutofacRegistrationExtensions
{
    /// <summary>
    /// The one place where every registration of the event-sourced modules passes; it changes
    /// nothing by default.
    /// </summary>
    public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> GlobalAutofacRegistrationModifications<TLimit, TActivatorData, TRegistrationStyle>(
        this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> builder)
    {
        return builder;
    }
}

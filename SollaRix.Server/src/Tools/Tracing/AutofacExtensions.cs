/*
 * Registration-builder extension that returns the builder it received, so it can sit inside a
 * fluent registration chain.
 */
using Autofac.Builder;


namespace SollaRix.Server.Tools.Tracing;

public static class AutofacExtensions
{
    public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> EnableTraceTimeForThisInterface<TLimit, TActivatorData, TRegistrationStyle>(
        this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> builder)
    {
        return builder;
    }

}

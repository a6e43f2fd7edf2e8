/*
 * Reusable rule that requires the log event level of any command implementing ILogEventLevel to be
 * non-null. The getter is reached through an expression tree, which lets a generic T be passed to
 * FluentValidation's RuleFor.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class LogEventLevel<T> : ValidatorBase<T> where T : ILogEventLevel
{
    public LogEventLevel()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        // The Convert to the interface means the getter is resolved on ILogEventLevel itself, so
        // explicitly implemented properties also work.
        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(ILogEventLevel)),
            typeof(ILogEventLevel).GetMethod("get_LogEventLevel"));

        var logEventLevelExpression = Expression.Lambda<Func<T, SerilogLogEventLevelEnum?>>(property, parameterExpression);

        RuleFor(logEventLevelExpression)
            .NotNull()
            .BuildWithError();
    }
}

/*
 * Reusable rule that requires the AMQP username of any command implementing ILogToAmqpUsername to
 * be non-empty. A value such as " " fails, because NotEmpty treats whitespace-only strings as
 * empty. An expression tree casts item to the interface to read the property.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class LogToAmqpUsername<T> : ValidatorBase<T> where T : ILogToAmqpUsername
{
    public LogToAmqpUsername()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(ILogToAmqpUsername)),
            typeof(ILogToAmqpUsername).GetMethod("get_LogToAmqpUsername"));

        var logToAmqpUsernameExpression = Expression.Lambda<Func<T, string>>(property, parameterExpression);

        RuleFor(logToAmqpUsernameExpression)
            .NotEmpty()
            .BuildWithError();
    }
}

/*
 * Reusable rule that requires the AMQP host name of any command implementing ILogToAmqpHostName to
 * be non-empty. FluentValidation's NotEmpty rejects null, empty and whitespace-only strings. The
 * property is read through a built lambda that casts item to the interface.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class LogToAmqpHostName<T> : ValidatorBase<T> where T : ILogToAmqpHostName
{
    public LogToAmqpHostName()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(ILogToAmqpHostName)),
            typeof(ILogToAmqpHostName).GetMethod("get_LogToAmqpHostName"));

        var logToAmqpHostExpression = Expression.Lambda<Func<T, string>>(property, parameterExpression);

        RuleFor(logToAmqpHostExpression)
            .NotEmpty()
            .BuildWithError();
    }
}

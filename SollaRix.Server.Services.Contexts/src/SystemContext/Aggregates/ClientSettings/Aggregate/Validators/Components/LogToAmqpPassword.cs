/*
 * Reusable rule that requires the AMQP password of any command implementing ILogToAmqpPassword to
 * be non-empty. Null, empty or whitespace-only values fail under NotEmpty. The getter is reached
 * through a lambda built at construction time, which casts item to the interface.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class LogToAmqpPassword<T> : ValidatorBase<T> where T : ILogToAmqpPassword
{
    public LogToAmqpPassword()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(ILogToAmqpPassword)),
            typeof(ILogToAmqpPassword).GetMethod("get_LogToAmqpPassword"));

        var logToAmqpPasswordExpression = Expression.Lambda<Func<T, string>>(property, parameterExpression);

        RuleFor(logToAmqpPasswordExpression)
            .NotEmpty()
            .BuildWithError();
    }
}

/*
 * Reusable rule that requires the log file path of any command implementing ILogToFilePath to be
 * non-empty, so null, empty and whitespace-only paths fail. The property lambda is built with an
 * expression tree that casts item to the interface before calling its getter.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class LogToFilePath<T> : ValidatorBase<T> where T : ILogToFilePath
{
    public LogToFilePath()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(ILogToFilePath)),
            typeof(ILogToFilePath).GetMethod("get_LogToFilePath"));

        var logToFilePathExpression = Expression.Lambda<Func<T, string>>(property, parameterExpression);

        RuleFor(logToFilePathExpression)
            .NotEmpty()
            .BuildWithError();
    }
}

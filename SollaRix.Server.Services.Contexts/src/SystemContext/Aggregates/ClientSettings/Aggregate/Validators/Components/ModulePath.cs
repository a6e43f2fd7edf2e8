/*
 * Reusable rule that requires the module path of any command implementing IModulePath to be
 * non-empty under FluentValidation's NotEmpty. The lambda passed to RuleFor is built by hand,
 * casting item to IModulePath before reading ModulePath.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System.Linq.Expressions;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public class ModulePath<T> : ValidatorBase<T> where T : IModulePath
{
    public ModulePath()
    {
        var parameterExpression = Expression.Parameter(typeof(T), "item");

        var property = Expression.Property(Expression.Convert(parameterExpression, typeof(IModulePath)),
            typeof(IModulePath).GetMethod("get_ModulePath"));

        var moduleExpression = Expression.Lambda<Func<T, string>>(property, parameterExpression);

        RuleFor(moduleExpression)
            .NotEmpty()
            .BuildWithError();
    }
}

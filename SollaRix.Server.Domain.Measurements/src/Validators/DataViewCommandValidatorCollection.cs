/*
 * Gives callers one place to validate the data-view and chart commands, each through a validator
 * resolved from the Autofac container at call time. Every command type has two ValidateAsync
 * overloads: one takes a ready DynamicValidationContext, and the other wraps a list of entities in
 * a new context and hands off to the first. GetRequiredValidatorTypes names the same seven
 * validator types that the overloads resolve, so the two stay in step only if both are edited
 * together. No state is kept between calls beyond the container.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.Charts.Validators;
using SollaRix.Server.Domain.Measurements.DataViews.Services;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Measurements.Validators;

public class DataViewCommandValidatorCollection
{
    /// <summary>
    /// Container used to resolve a validator on every call; nothing is cached here, so each
    /// validator's lifetime follows its registration in the container.
    /// </summary>
    private readonly IComponentContext _container;

    public DataViewCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Static list of the seven validator types, one per command type handled below; a new command
    /// overload needs its validator added here as well to keep the list complete.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new[]
        {
            typeof(MoveChartBelowCommandValidator),
            typeof(MoveChartCommandValidator),
            typeof(SetChartUnitFormatCommandValidator),
            typeof(CreateOrUpdateDataViewChartCommandValidator),
            typeof(CreateOrUpdateDataViewSourceCommandValidator),
            typeof(DataViewChartsDeleteCommandValidator),
            typeof(DuplicateDataViewChartCommandValidator)
        };
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateDataViewChartCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // Resolution happens per call, so a validator missing from the container fails when a
        // command is validated, not when this class is constructed.
        var validator = _container.Resolve<CreateOrUpdateDataViewChartCommandValidator>();
        // Guards against the container handing back null; the thrown message names the validator
        // type so the missing registration can be found.
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.DataViews.Services.CreateOrUpdateDataViewChartCommandValidator");
        }
        // Runs the validator with the caller's context; ConfigureAwait(false) lets the
        // continuation run without returning to the caller's synchronization context.
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Convenience overload: builds a context whose only property set is Entities and delegates to
    /// the context overload above, so both paths share one resolution and error rule.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateDataViewChartCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateDataViewSourceCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<CreateOrUpdateDataViewSourceCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.DataViews.Services.CreateOrUpdateDataViewSourceCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(CreateOrUpdateDataViewSourceCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(DataViewChartDuplicateCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        // The duplicate command is checked by DuplicateDataViewChartCommandValidator, whose name
        // orders its words differently from DataViewChartDuplicateCommand; search by the validator
        // name when tracing this path.
        var validator = _container.Resolve<DuplicateDataViewChartCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.DataViews.Services.DuplicateDataViewChartCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(DataViewChartDuplicateCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Delete command for charts; it follows the same resolve, null-check and validate steps as the
    /// other overloads.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(DataViewChartsDeleteCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DataViewChartsDeleteCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.DataViews.Services.DataViewChartsDeleteCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(DataViewChartsDeleteCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// From here on the overloads cover chart placement and formatting commands; each pair works
    /// exactly like the create-or-update pair above.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(MoveChartBelowCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<MoveChartBelowCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.Charts.Validators.MoveChartBelowCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(MoveChartBelowCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(MoveChartCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<MoveChartCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.Charts.Validators.MoveChartCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(MoveChartCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }

    public async Task<ValidationResult> ValidateAsync(SetChartUnitFormatCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<SetChartUnitFormatCommandValidator>();
        if (validator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Measurements.Charts.Validators.SetChartUnitFormatCommandValidator");
        }
        return await validator.ValidateAsync(command, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Last entities overload; as with every other pair, the context it builds is new on each call
    /// and is not shared across commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SetChartUnitFormatCommand command, IList<object> entities, CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext() { Entities = entities };
        return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
    }
}

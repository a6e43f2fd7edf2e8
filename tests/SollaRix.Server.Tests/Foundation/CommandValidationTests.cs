/*
 * Exercises command validation and command results. Covers turning FluentValidation results into
 * command results, keeping warnings apart from errors, a dynamic context whose entities a
 * validator looks up by interface name, collecting results on a command context, and mapping each
 * result kind to its DTO. A small validator in the test raises a warning when the name equals the
 * owner's name and an error when the context holds more than one entity.
 */
using FluentValidation;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Tests.Foundation;

public class CommandValidationTests
{
    private interface INamed
    {
        string Name { get; }
    }

    private record Owner(string Name) : INamed;

    /// <summary>
    /// Reads an entity of the dynamic context by its interface name, the way the domain validators
    /// look up what a command refers to.
    /// </summary>
    private sealed class OwnerAwareValidator : ContextAbstractValidator<SystemCommand, DynamicValidationContext>
    {
        public OwnerAwareValidator()
        {
            RuleFor(c => c.Name).Custom((name, ctx) =>
            {
                // The root context data holds the entity under its interface name, "INamed". The
                // cast throws if something of another type is stored there.
                var owner = (INamed)ctx.RootContextData[nameof(INamed)];
                // A matching name adds only a warning, which still leaves the command result
                // successful.
                if (owner.Name == name)
                    ctx.AddFailure(new FluentValidation.Results.ValidationFailure("Name", "Name is taken by its owner") { Severity = Severity.Warning });
                // More than one entity in the context adds a plain failure, which counts as an
                // error.
                if (GetRootContext(ctx).Entities.Count > 1)
                    ctx.AddFailure("Name", "Only one owner allowed");
            });
        }
    }

    [Fact]
    public async Task A_system_command_needs_a_name()
    {
        var validator = new SystemCommandValidator();

        // An empty name fails with one message, whose context is the Name property.
        var invalid = await validator.ValidateAsync(new SystemCommand { Name = "" }, DynamicValidationContext.FromEntities());
        var result = invalid.ToCommandResult();
        Assert.IsType<ErrorCommandResult>(result);
        Assert.True(result.HasError);
        Assert.Equal("Name", result.Reason.Messages.Single().Context);

        var valid = await validator.ValidateAsync(new SystemCommand { Name = "startup" }, DynamicValidationContext.FromEntities());
        Assert.False(valid.ToCommandResult().HasError);
    }

    [Fact]
    public async Task Dynamic_context_entities_are_found_by_type_and_interface_name_and_warnings_do_not_fail()
    {
        var validator = new OwnerAwareValidator();

        // The name "x" equals the owner's name, so only the warning rule fires.
        var warned = await validator.ValidateAsync(new SystemCommand { Name = "x" }, DynamicValidationContext.FromEntities(new Owner("x")));
        var warnedResult = warned.ToCommandResult();
        // FluentValidation counts the warning against IsValid; the result is still a success, which
        // the command executor commits like any other.
        Assert.False(warned.IsValid);
        Assert.IsType<CommandResult>(warnedResult);
        Assert.False(warnedResult.HasError);
        Assert.True(warnedResult.HasWarning);
        // A valid result with an id becomes an entity result that keeps the warning.
        var id = Guid.NewGuid();
        var entityResult = Assert.IsType<EntityCommandResult>(warned.ToCommandResult(id));
        Assert.Equal(id, entityResult.EntityId);
        Assert.True(((ICommandResult)entityResult).HasWarning);

        // The name "y" matches neither owner, so only the entity-count rule fires and exactly one
        // message, an error, is expected.
        var failed = await validator.ValidateAsync(new SystemCommand { Name = "y" }, DynamicValidationContext.FromEntities(new Owner("x"), new Owner("z")));
        Assert.True(failed.ToCommandResult().HasError);
        Assert.Equal(ValidationErrorEnumeration.Error, failed.ToValidationResult().Messages.Single().Severity);
    }

    [Fact]
    public void Collecting_a_result_keeps_warnings_and_throws_on_an_error_after_copying_it()
    {
        var context = new CommandContext<SystemCommand> { Command = new SystemCommand { Name = "test" }, Transaction = null!, CancellationToken = default };

        // The warning is kept and the empty success adds nothing, so one message is held before
        // the failure.
        context.CollectWarningsOrThrowOnError(CommandResult.Ok("Check", "Disk almost full", ValidationErrorEnumeration.Warning));
        context.CollectWarningsOrThrowOnError(CommandResult.Ok());
        Assert.Single(context.Messages);

        // The failure throws, but its message is copied first, so it ends up after the earlier
        // warning.
        Assert.Throws<CommandReasonInContextException>(() => context.CollectWarningsOrThrowOnError(CommandResult.CustomFail("Failed")));
        Assert.Equal(["Disk almost full", "Failed"], context.Messages.Select(m => m.Message));
        // The command name is the type name of the command.
        Assert.Equal("SystemCommand", context.GetCommandName());
    }

    [Fact]
    public void Command_results_map_to_their_dtos()
    {
        var operation = new OperationCommand<int> { Parameter = 1, Description = "job", Work = _ => Task.FromResult<BackgroundOperationResult>(BackgroundOperationResult.Success()) };
        // An accepted result carries the background operation, and its DTO keeps that operation's
        // id.
        var accepted = Assert.IsType<AcceptedCommandResultDto>(AcceptedCommandResult.Accept(operation).ToCommandResultDto());
        Assert.Equal(operation.Id, accepted.Operation.Id);

        var entityId = Guid.NewGuid();
        Assert.Equal(entityId, Assert.IsType<EntityCommandResultDto>(EntityCommandResult.Ok(entityId).ToCommandResultDto()).EntityId);
        // An entity result needs a real id, so an empty Guid throws.
        Assert.Throws<ArgumentException>(() => EntityCommandResult.Ok(Guid.Empty));

        var error = Assert.IsType<ErrorCommandResultDto>(CommandResult.Fail("Import failed", [ReasonMessage.Validation("Missing", "File")]).ToCommandResultDto());
        // The failure title comes first, followed by the reason messages passed with it.
        Assert.Equal(["Import failed", "Missing"], error.Reason.Messages.Select(m => m.Message));
        Assert.True(error.HasError);

        var ok = Assert.IsType<SuccessCommandResultDto>(CommandResult.Ok().ToCommandResultDto());
        // A plain success has no reason in its DTO.
        Assert.Null(ok.Reason);
        // GetMessages returns only the messages of the given severity.
        Assert.Equal(["Disk almost full"], CommandResult.Ok("Check", "Disk almost full", ValidationErrorEnumeration.Warning).GetMessages(ValidationErrorEnumeration.Warning));
    }
}

/*
 * Static factories build command results: successes as CommandResult, bare or with one message,
 * and failures as ErrorCommandResult, whose Reason comes from an exception or from ReasonMessage
 * entries. The array overloads of Fail return the concrete error type, and the string overloads
 * route through them.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Commands;

public partial class CommandResult : ICommandResult
{
    public static ICommandResult Ok()
    {
        return new CommandResult();
    }
    
    public static ICommandResult Fail(Exception e, string message)
    {
        return new ErrorCommandResult{Reason = e.GetExceptionReason(message)};
    }

    public static ICommandResult ValidationFailed(string message, string className, string? field)
    {
        // A null field is stored as an empty string, and the message always gets Error severity.
        return new ErrorCommandResult{Reason = new Reason(new[] { ReasonMessage.Validation(message, field ?? "", ValidationErrorEnumeration.Error) })};
    }

    public static ErrorCommandResult Fail(string message, ReasonMessage[] messages)
    {
        // The custom message goes first, then the given messages in order, so two inputs yield a
        // Reason with three entries.
        return new ErrorCommandResult{Reason = new Reason([ReasonMessage.CreateCustomReason(message, ValidationErrorEnumeration.Error), ..messages])};
    }
    
    public static ErrorCommandResult Fail(ReasonMessage[] messages)
    {
        return new ErrorCommandResult{Reason = new Reason(messages)};
    }

    public static ICommandResult Fail(string type, string errorMessage)
    {
        return Fail(new[] { new ReasonMessage(type, errorMessage, null, null, ValidationErrorEnumeration.Error) });
    }
    
    public static ICommandResult CustomFail(string errorMessage)
    {
        return Fail(new[] { ReasonMessage.CreateCustomReason(errorMessage, null) });
    }

    public static CommandResult Ok(string type, string message, ValidationErrorEnumeration severity = ValidationErrorEnumeration.Info)
    {
        return new CommandResult{Reason = new Reason(new[] { new ReasonMessage(type, message, null, null, severity) })};
    }
}

/*
 * Converts between the result types used by command handlers. A generic Result becomes a
 * CommandResult, failed results become a CommandFailedReasonException, and reason messages are
 * read out as strings filtered by severity. Each supported ICommandResult kind maps to its own
 * DTO, with its reason converted by ToReasonDto.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Commands;

/// <summary>
/// Extensions for ICommandResult
/// </summary>
public static class CommandResultExtensions
{
	/// <summary>
	/// Create handler result from Result
	/// </summary>
	public static CommandResult ToCommandResult<T>(this Result<T> result)
	{
		// Only the error reason is carried over; the result's value is dropped.
		return new CommandResult()
		{
			Reason = result.ErrorReason
		};
	}

	/// <summary>
	/// On handler error, throws CommandFailedReasonException
	/// </summary>
	public static void ThrowOnError<T>(this Result<T> result, string message)
	{
		// The reason is appended to the message text and is also passed to the exception as its
		// own argument.
		if (result.HasError)
			throw new CommandFailedReasonException($"{message} {result.ErrorReason}", result.ErrorReason);
	}

	/// <summary>
	/// On handler error, throws CommandFailedReasonException
	/// </summary>
	public static void ThrowOnError(this ICommandResult result, string message)
	{
		if (result.HasError)
			throw new CommandFailedReasonException(message, result.Reason);
	}

	/// <summary>
	/// Get messages from ICommandResult with the given severity (if severity is not provided, all messages are returned)
	/// </summary>
	public static string[] GetMessages(this CommandResult commandResult, ValidationErrorEnumeration severity = ValidationErrorEnumeration.NotSpecified)
	{
		// A null result gives an empty array rather than throwing, and so does a result with no
		// reason.
		if (commandResult == null)
			return Array.Empty<string>();

		// NotSpecified, the default, turns off the filter; passing Error, say, returns only the
		// texts of Error messages, in their original order.
		if (commandResult.Reason != null)
			return commandResult.Reason.Messages.Where(item => severity == ValidationErrorEnumeration.NotSpecified || item.Severity == severity).Select(item => item.Message).ToArray();

		return Array.Empty<string>();
	}
	
	public static ICommandResultDto ToCommandResultDto(this ICommandResult result)
	{
		// The type checks run in this order, and the first match decides which DTO is built.
		if (result is AcceptedCommandResult accepted)
		{
			// Only the operation's Id is copied into the DTO.
			return new AcceptedCommandResultDto()
			{
				Operation = new OperationDto()
				{
					Id = accepted.Operation.Id
				},
				Reason = accepted.Reason.ToReasonDto()
			};
		}
		
		if (result is CommandResult commandResult)
		{
			return new SuccessCommandResultDto()
			{
				Reason = commandResult.Reason.ToReasonDto()
			};
		}

		if (result is EntityCommandResult entityResult)
		{
			return new EntityCommandResultDto()
			{
				EntityId = entityResult.EntityId,
				Reason = entityResult.Reason.ToReasonDto()
			};
		}

		if (result is ErrorCommandResult errorResult)
		{
			return new ErrorCommandResultDto()
			{
				Reason = errorResult.Reason.ToReasonDto()
			};
		}
		
		throw new NotSupportedException("Type " + result.GetType().Name + " is not supported for conversion to CommandResultDto");
	}

}

/*
 * Turns FluentValidation results and the project's own ValidationResult into command results,
 * carrying all messages in a Reason.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation.Results;

namespace SollaRix.Server.Commands.Validations;

public static class ValidationResultExtensions
{
	public static ICommandResult ToCommandResult(this ValidationResult validationResult, Guid entityId)
	{
		// With a non-empty id the messages are wrapped in an EntityCommandResult whatever their
		// severity; Guid.Empty falls through to the plain conversion.
		if (entityId != Guid.Empty)
		{
			// The CommandResult is built only to produce the Reason, which is then taken back out.
			var result =  new EntityCommandResult()
			{
				EntityId = entityId,
				Reason = new CommandResult
				{
					Reason = new Reason(validationResult.ToValidationResult().Messages)
				}.Reason
			};
			return result;
		}
		
		return validationResult.ToCommandResult();	
	}

	public static ICommandResult ToCommandResult(this ValidationResult validationResult)
	{
		// A result without errors may still carry warning messages, so they are kept. FluentValidation
		// counts warnings against IsValid too, so the severity decides here.
		if (!validationResult.HasErrorSeverity())
		{
			return new CommandResult
			{
				Reason = new Reason(validationResult.ToValidationResult().Messages)
			};
		}
		
		// Any message with Error severity makes the whole result an ErrorCommandResult.
		return new ErrorCommandResult
		{
			Reason = new Reason(validationResult.ToValidationResult().Messages)
		};
	}

	public static ICommandResult ToCommandResult(this SollaRix.Server.Utils.Common.Validation.ValidationResult validationResult, Guid entityId)
	{
		if (entityId != Guid.Empty)
		{
			var result =  new EntityCommandResult()
			{
				EntityId = entityId,
				Reason = new CommandResult
				{
					Reason = new Reason(validationResult.Messages)
				}.Reason
			};
			return result;
		}
		
		return validationResult.ToCommandResult();	
	}
	
	/// <summary>
	/// There is no severity check here, so this overload always yields a CommandResult, even when
	/// the messages include errors.
	/// </summary>
	public static CommandResult ToCommandResult(this SollaRix.Server.Utils.Common.Validation.ValidationResult validationResult)
	{
		return new CommandResult
		{
			Reason = new Reason(validationResult.Messages)
		};
	}
}

/*
 * Converts between domain results and reasons and their transfer forms, and renders a reason as
 * text. Result conversions pick the output shape from the result and map its error reason through
 * ToReasonDto, which copies each message field by field; ToClientReason maps the other way. Both
 * reason mappers pass null through as null.
 */
using System.Text;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Utils.Common.Reasons;

public static class ResultDtoExtensions
{
    public static ICommandResultDto ToCommandResultDto<T>(this Result<T> result)
    {
        // The branch decides only the concrete DTO type; both carry the mapped ErrorReason, which
        // is null when the result has none.
        if (result.HasError)
        {
            return new ErrorCommandResultDto
            {
                Reason = ToReasonDto(result.ErrorReason),
            };
        }
        else
        {
            return new SuccessCommandResultDto
            {
                Reason = ToReasonDto(result.ErrorReason),
            };
        }
    }

    public static ReasonDto? ToReasonDto(this Reason? reason)
    {
        if (reason is not null)
        {
            // ToArray copies the messages at conversion time, so the DTO holds its own array.
            return new ReasonDto
            {
                Messages = reason.Messages.Select(item =>
                    new ReasonMessagesDto
                    {
                        Type = item.Type,
                        Message = item.Message,
                        Context = item.Context,
                        ContextType = item.ContextType,
                        Severity = item.Severity
                    }).ToArray()
            };
        }

        return null;
    }

    public static Reason? ToClientReason(this ReasonDto? reason)
    {
        // Otherwise null Type and Message become empty strings, while Context and ContextType are
        // copied as they are, nulls included.
        if (reason is null)
        {
            return null;
        }

        // The initializer replaces the constructor's Error severity with the one the transfer
        // object carries.
        return new Reason(
            reason.Messages.Select(reasonMessagesDto => new ReasonMessage(
                    reasonMessagesDto.Type ?? string.Empty,
                    reasonMessagesDto.Message ?? string.Empty,
                    Severity: ValidationErrorEnumeration.Error)
                {
                    Context = reasonMessagesDto.Context,
                    ContextType = reasonMessagesDto.ContextType,
                    Severity = reasonMessagesDto.Severity
                }
            ).ToArray()
        );
    }

    /// <summary>
    /// Joins message texts with line breaks and no trailing break: messages "a" and "b" give "a", a
    /// newline, then "b", and an empty array gives an empty string. Types, contexts and severities
    /// are left out.
    /// </summary>
    public static string ToHumanReadableReason(this ReasonDto reason)
    {
        var sb = new StringBuilder();
        for (var i = 0; i < reason.Messages.Length; i++)
        {
            var m = reason.Messages[i];
            if (i > 0) sb.AppendLine();
            sb.Append($"{m.Message}");
        }

        return sb.ToString();
    }

    public static QueryResultDto ToQueryResultDto<T>(this Result<T> result)
    {
        // ValueType holds the runtime type's short name without its namespace, or null when Value
        // is null.
        return new QueryResultDto
        {
            Value = result.Value,
            ValueType = result.Value?.GetType().Name,
            ErrorReason = ToReasonDto(result.ErrorReason)
        };
    }
}

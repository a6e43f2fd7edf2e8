/*
 * Severity of a validation result, rising from Info at 0 to Error at 2.
 */
namespace SollaRix.Server.Contract.Infrastructure.Commands;

public enum ValidationErrorEnumeration
{
	Info = 0,
	Warning = 1,
	Error = 2
}

/*
 * Command result contract carrying a Reason and deriving error and warning flags from the
 * severities of its messages.
 */
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using System.Linq;

namespace SollaRix.Server.Commands.Contract
{
    public interface ICommandResult
    {
		public Reason Reason { get; init; }
		/// <summary>
		/// A null Reason yields false; otherwise true when any message has Error severity.
		/// </summary>
		public bool HasError
		{
			get
			{
				if (Reason != null)
					return Reason.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Error);

				return false;
			}
		}

		public bool HasWarning
		{
			get
			{
				if (Reason != null)
					return Reason.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Warning);
				return false;
			}
		}
	}
}

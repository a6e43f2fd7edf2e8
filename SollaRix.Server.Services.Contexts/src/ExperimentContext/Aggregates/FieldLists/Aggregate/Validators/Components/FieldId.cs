/*
 * Reusable rules for any command that exposes FieldId, which must be non-null and differ from
 * Guid.Empty, and each failure is built through BuildWithError.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class FieldId<T> : ValidatorBase<T> where T : IFieldId
	{
		public FieldId()
		{
			RuleFor( item => item.FieldId ).NotNull().BuildWithError();
			// An all-zero Guid is not null, so NotNull alone would let it through.
			RuleFor( item => item.FieldId ).NotEqual( Guid.Empty ).BuildWithError();
		}
	}
}

/*
 * Reusable rules for commands implementing ISeriesId, an interface from the commands namespace,
 * requiring SeriesId to be non-null and not Guid.Empty.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using FluentValidation;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components
{
	public class SeriesId<T> : ValidatorBase<T> where T : ISeriesId
	{
		public SeriesId()
		{
			RuleFor( item => item.SeriesId ).NotNull().BuildWithError();
			// This check catches a default all-zero Guid, which NotNull accepts.
			RuleFor( item => item.SeriesId ).NotEqual(Guid.Empty).BuildWithError();
		}
	}
}

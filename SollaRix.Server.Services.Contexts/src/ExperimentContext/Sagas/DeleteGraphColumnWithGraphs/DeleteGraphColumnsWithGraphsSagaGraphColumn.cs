/*
 * A read-model record that holds a list of graph ids; ResponseBase supplies its response id and
 * version number.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs
{
	public class DeleteGraphColumnsWithGraphsSagaGraphColumn : ResponseBase
	{
		public DeleteGraphColumnsWithGraphsSagaGraphColumn(
			Guid responseId,
			long versionNumber) :
			base(responseId, versionNumber)
		{
		}

		/// <summary>
		/// Starts as an empty list, so a new record reports no graph ids rather than null.
		/// </summary>
		public IList<Guid> GraphIds { get; set; } = new List<Guid>();
	}
}

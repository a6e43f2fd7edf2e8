/*
 * Minimal experiment listing with key, name, description and creation time; all but the time are
 * required at initialization.
 */
using System.Runtime.CompilerServices;

using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentDataViewDto
{
	[Key]
	public required Guid Id { get; set; }

	public required string Name { get; set; }

	public required string Description { get; set; }

	public DateTimeOffset CreatedOn { get; set; }
}

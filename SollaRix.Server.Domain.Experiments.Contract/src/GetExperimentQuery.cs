/*
 * A subscribable single query that returns one experiment's ExperimentDto by id and lets
 * subscribers opt out of script execution progress patches.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = "Experiment")]
public record GetExperimentQuery : ISubscribableSingleQuery<ExperimentDto>
{
  public required Guid ExperimentId { get; set; }
  public bool WithProgressPatches { get; set; } = true;

  public bool IsInterestedIn(IPatch patch)
  {
    // Progress patches pass only when WithProgressPatches is set, which is true by default, and
    // every other patch type is always accepted.
    if (patch is ScriptExecutionProgressPatchDto)
    {
      return WithProgressPatches;
    }

    return true;
  }
}

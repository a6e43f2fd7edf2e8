/*
 * A subscribable single query that returns one experiment's LeanExperimentDto by id.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = "Experiment")]
public record GetLeanExperimentQuery : ISubscribableSingleQuery<LeanExperimentDto>
{
  public required Guid ExperimentId { get; set; }

  /// <summary>
  /// Accepts every patch, with no progress-patch opt-out.
  /// </summary>
  public bool IsInterestedIn(IPatch patch) => true;
}

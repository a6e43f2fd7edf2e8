/*
 * Read-model record of one composer's name and experiment flag, keyed by composer id through
 * ResponseBase. The duplicate-composer saga fills it from composer events and checks it for name
 * clashes.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers
{
  public class DuplicateComposerSagaScriptComposer : ResponseBase
  {
    public string Name { get; set; }

    public bool IsExperimentComposer { get; set; }

    public DuplicateComposerSagaScriptComposer(
      Guid responseId,
      long versionNumber,
      string name,
      bool isExperimentComposer) :
      base(
        responseId,
        versionNumber)
    {
      Name = name;
      IsExperimentComposer = isExperimentComposer;
    }
  }
}

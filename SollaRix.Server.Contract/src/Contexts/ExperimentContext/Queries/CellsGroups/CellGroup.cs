/*
 * Query response for a cell group in an experiment: name, description, temperature settings, cell
 * count, state, per-stage cell counters and test cell capabilities, all supplied through the
 * constructor. Five separate flags record whether the assembly, assignment, composition,
 * description and script parts of the group are finished; they are not constructor parameters, so
 * they start false and are set afterwards.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;

public class CellGroup : ResponseBase
{
    public CellGroup(Guid responseId, long versionNumber, Guid experimentId, string name, string description,
        CellsGroupTemperature temperature, int numberOfCells, CellGroupStateEnum stateEnum,
        CellGroupCellCounter groupCellCounter, IList<ITestCellCapability> testCellCapabilities) : base(responseId,
        versionNumber)
    {
        ExperimentId = experimentId;
        Name = name;
        Description = description;
        Temperature = temperature;
        NumberOfCells = numberOfCells;
        StateEnum = stateEnum;
        GroupCellCounter = groupCellCounter;
        TestCellCapabilities = testCellCapabilities;
    }

    public Guid ExperimentId { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public CellsGroupTemperature Temperature { get; set; }

    public int NumberOfCells { get; set; }

    public CellGroupStateEnum StateEnum { get; set; }

    public CellGroupCellCounter GroupCellCounter { get; set; }
    public IList<ITestCellCapability> TestCellCapabilities { get; set; }
    public bool IsAssemblyComplete { get; set; }
    public bool IsAssignmentComplete { get; set; }
    public bool IsCompositionComplete { get; set; }
    public bool IsDescriptionComplete { get; set; }
    public bool IsScriptComplete { get; set; }

    /// <summary>
    /// Computed on every read and never stored: true only when all five completion flags are true.
    /// Example: with four flags true and IsScriptComplete false, it returns false.
    /// </summary>
    public bool IsDefinitionComplete
    {
        get
        {
            return IsAssemblyComplete && IsAssignmentComplete && IsCompositionComplete &&
                   IsDescriptionComplete && IsScriptComplete;
        }
    }
}

/// <summary>
/// Cell counts for the definition, assembly and assignment stages; each starts at zero.
/// </summary>
public class CellGroupCellCounter
{
    public int NumberOfCellsInDefinition { get; set; }

    public int NumberOfCellsInAssembly { get; set; }

    public int NumberOfCellsInAssignment { get; set; }

    public CellGroupCellCounter()
    {
    }
}

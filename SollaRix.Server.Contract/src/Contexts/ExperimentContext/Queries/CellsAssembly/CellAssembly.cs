/*
 * Query response describing one assembled cell of a cell group in an experiment: its ids, cell
 * tag, both electrode weights, the test cell and that cell's capabilities. The constructor sets
 * every property from its arguments except the assignment details, which start out as an empty
 * CellAssemblyIsAssignedTo and are filled in afterwards.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssembly;

public class CellAssembly : ResponseBase
{
    public CellAssembly(Guid responseId, long versionNumber, Guid experimentId, Guid cellGroupId,
        string cellTag, decimal electrode1Weight,
        decimal electrode2Weight, Guid testCellId, IList<ITestCellCapability> testCellCapabilities) : base(
        responseId, versionNumber)
    {
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        CellTag = cellTag;
        Electrode1Weight = electrode1Weight;
        Electrode2Weight = electrode2Weight;
        TestCellId = testCellId;
        // Created empty rather than left null, so the device, channel and assigned text can be set
        // field by field later; its three strings stay null until then.
        IsAssignedTo = new CellAssemblyIsAssignedTo();
        TestCellCapabilities = testCellCapabilities;
    }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid TestCellId { get; set; }

    public string CellTag { get; set; }

    public decimal Electrode1Weight { get; set; }

    public decimal Electrode2Weight { get; set; }

    public CellAssemblyIsAssignedTo IsAssignedTo { get; set; }
    public IList<ITestCellCapability> TestCellCapabilities { get; set; }
}

public class CellAssemblyIsAssignedTo
{
    public string DeviceName { get; set; }
    public string ChannelName { get; set; }

    public string IsAssignedString { get; set; }
}

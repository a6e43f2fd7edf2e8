/*
 * Carries one channel's dashboard view: its name, board, firmware, cell, temperature controller,
 * connection state, error state, multimeter readings, testing flag and Rx/Tx counters. The
 * experiment and cell-group ids are not stored; they are read through Cell.Experiment on each
 * access.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public record DashboardChannelDto
{
    public string Name { get; set; }
    public FirmwareDto? Firmware { get; set; }
    public DashboardCellDto? Cell { get; set; }
    public TemperatureControllerInChannelStateDto? TemperatureController { get; set; }
    [Key] public Guid Id { get; set; }
    public BoardDto Board { get; set; }

    public BoardConnectionStateDto? State { get; set; }
    public string? StateDescription { get; set; }

    public DashBoardChannelErrorStateDto? ChannelErrorState { get; set; }

    public MultiMeterStateDto? MultiMeter { get; set; }

    public long RxSum { get; set; }
    public long TxSum { get; set; }

    public bool IsTesting { get; set; }

    public double RxAvg { get; set; }

    public double TxAvg { get; set; }

    /// <summary>
    /// Null whenever Cell or its Experiment is null, so a channel without a cell reports no
    /// experiment and HasExperiment is false.
    /// </summary>
    public Guid? ExperimentId => Cell?.Experiment?.ExperimentId;
    public Guid? CellGroupId => Cell?.Experiment?.CellGroupId;

    public bool HasExperiment => ExperimentId.HasValue;
}

/*
 * Converts controller runtime state and dashboard domain objects into dashboard DTOs. The state
 * mapper fans out to each channel, and each channel maps its cell. The cell is enriched by
 * matching its tag against the supplied test cells, then using that test cell's id to look up an
 * open experiment and a composition. The same test cell array and the experiment and composition
 * lists are passed unchanged down this chain. Nested parts that are null map to null instead of
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Domain.Controller.Configuration;
using SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;
using SollaRix.Server.Domain.Controller.Other;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Dashboard;

public static class DashboardControllerExtensions
{
    public static DashboardExperimentDto ToDto(this DashboardExperiment dashboardExperiment)
    {
        return new DashboardExperimentDto
        {
            Id = dashboardExperiment.ExperimentId,
            ExperimentDescription = dashboardExperiment.ExperimentDescription,
            CellGroupDescription = dashboardExperiment.CellGroupDescription
        };
    }
    
    /// <summary>
    /// Callers must pass non-null testCells, openExperiments and compositions whenever there are
    /// channels with cells, because the cell mapper searches them directly.
    /// </summary>
    public static DashboardControllerStateDto ToDto(this ControllerState state, 
        ControllerTestCell[] testCells, 
        List<ControllerOpenExperiment> openExperiments,
        List<DashboardComposition> compositions)
    {
        return new DashboardControllerStateDto
        {
            EmbeddedComputer = state.EmbeddedComputer?.ToDto(),
            TemperatureControllers = state.TemperatureControllers?.Select(tc => tc.ToDto()).ToArray(),
            Channels = state.Channels?.Select(c => c.ToDto(testCells, openExperiments, compositions)).ToArray(),
            Server = state.Server?.ToDto(),
            TesterType = state.TesterType.ToDto()
        };
    }
    
    public static DashboardChannelDto ToDto(this ChannelDto channel,
        ControllerTestCell[] testCells,
        List<ControllerOpenExperiment> openExperiments,
        List<DashboardComposition> compositions)
    {
        // IsTesting is true whenever channel.Work holds at least one entry. Work is also handed to
        // the cell mapper as its works array, so it must not be null.
        return new DashboardChannelDto
        {
            Name = channel.Name,
            Firmware = channel.Firmware?.ToDto(),
            Cell = channel.Cell?.ToDto(channel.Work, testCells, openExperiments, compositions),
            TemperatureController = channel.TemperatureController?.ToDto(),
            Id = channel.Id,
            Board = channel.Board?.ToDto(),
            State = channel.State.ToDto(),
            StateDescription = channel.StateDescription,
            MultiMeter = channel.MultiMeter?.ToDto(),
            RxSum = channel.RxSum,
            TxSum = channel.TxSum,
            IsTesting = channel.Work.Length>0,
            RxAvg = channel.RxAvg,
            TxAvg = channel.TxAvg,
            ChannelErrorState = channel.ChannelErrorState.ToDto()
        };
    }
    
    public static DashBoardChannelErrorStateDto? ToDto(this ChannelErrorStateDto? errorState)
    {
        if (errorState == null)
        {
            return null;
        }
        return new DashBoardChannelErrorStateDto(SeverityEnum:errorState.SeverityEnum.ToDto(), Message:errorState.Message);
    }
    /// <summary>
    /// Any value other than Info, Warning or Error throws ArgumentOutOfRangeException, so a new
    /// severity member needs its own arm here.
    /// </summary>
    public static DashBoardChannelSeverityEnumDto ToDto(this SeverityEnumDto severity)
    {
        return severity switch
        {
            SeverityEnumDto.Info => DashBoardChannelSeverityEnumDto.Info,
            SeverityEnumDto.Warning => DashBoardChannelSeverityEnumDto.Warning,
            SeverityEnumDto.Error => DashBoardChannelSeverityEnumDto.Error,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    
    public static DashboardCellDto ToDto(this CellDto cell, 
        WorkDto[] worksDtos,
        ControllerTestCell[] testCells, 
        List<ControllerOpenExperiment> openExperiments,
        List<DashboardComposition> compositions)
    {
        // Cells are joined to test cells by CellTag. The first match wins, and testCell stays null
        // when no tag matches, which leaves TestCellId null.
        var testCell = testCells.FirstOrDefault(tc => tc.CellTag == cell.CellTag);
        // Only the first work entry is used. Its Id.Id is handed to the experiment mapper, and it
        // is null when the channel has no work.
        var workDto = worksDtos.FirstOrDefault();
        
        // Experiments take the first entry with a matching TestCellId. Compositions use
        // SingleOrDefault, so two compositions sharing one TestCellId throw
        // InvalidOperationException instead of picking one.
        return new DashboardCellDto
        {
            HasPatButton = cell.HasPatButton,
            TestCellId =  testCell?.TestCellId,
            CellTag = cell.CellTag,
            CellVariant = cell.CellVariant,
            CellType = cell.CellType,
            Experiment = openExperiments.FirstOrDefault(i=>i.TestCellId == testCell?.TestCellId)?.ToDto(workDto?.Id.Id),
            Composition = compositions.SingleOrDefault(i=>i.TestCellId == testCell?.TestCellId)?.ToDto()
        };
    }

    
    public static DashboardCompositionDto ToDto(this DashboardComposition composition)
    {
        // ElectrodeR prefers the electrode stored inside the InsulationSleeve field. It falls back
        // to the separate ElectrodeR field only when the sleeve field is absent or has no
        // electrode value.
        return new DashboardCompositionDto()
        {
            Electrode1 = ElectrodeName("Electrode1"),
            Electrode2 = ElectrodeName("Electrode2"),
            ElectrodeR = SleeveElectrodeName() ?? ElectrodeName("ElectrodeR"),
            InsulationSleeve = SleeveName(),
            Electrolyte = ElectrolyteName()
        };
        
        string? ElectrodeName(string key)
        {
            // Only the first field with the key is considered. If that field is of another type,
            // the as cast yields null, so the name comes back null rather than throwing.
            var field = composition.Fields.FirstOrDefault(f => f.Definition.Key == key) as Common.Contract.DynamicFields.ElectrodeDynamicField;
            if (field == null) return null;
            return field.Value?.ComponentName;
        }

        string? SleeveElectrodeName()
        {
            // The InsulationSleeve field carries two components: this helper reads its electrode,
            // while SleeveName reads the sleeve itself from the same field.
            var field = composition.Fields.FirstOrDefault(f => f.Definition.Key == "InsulationSleeve") as Common.Contract.DynamicFields.InsulationSleeveDynamicField;
            if (field == null) return null;
            return field.ElectrodeValue?.ComponentName;
        }

        string? SleeveName()
        {
            var field = composition.Fields.FirstOrDefault(f => f.Definition.Key == "InsulationSleeve") as Common.Contract.DynamicFields.InsulationSleeveDynamicField;
            if (field == null) return null;
            return field.SleeveValue?.ComponentName;
        }

        string? ElectrolyteName()
        {
            // Like the other helpers, this one returns null when the Electrolyte field is missing,
            // has another type, or has no value.
            var field = composition.Fields.FirstOrDefault(f => f.Definition.Key == "Electrolyte") as Common.Contract.DynamicFields.ElectrolyteDynamicField;
            if (field == null) return null;
            return field.Value?.ComponentName;
        }
    }
}

/*
 * Event recording a cell group's nominal temperature, together with a flag saying whether the
 * temperature is to be controlled.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupTemperatureChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public double NominalTemperature { get; set; }
        public bool ControlTemperature { get; set; }
    }
}

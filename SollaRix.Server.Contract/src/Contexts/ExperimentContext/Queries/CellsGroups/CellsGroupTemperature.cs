/*
 * Temperature settings for a cell group; a new instance gets a range of 10 to 80, while
 * NominalTemperature starts at 0 and ControlTemperature at false.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;

public class CellsGroupTemperature
{
    public CellsGroupTemperature()
    {
        MinimalTemperature = 10;
        MaximalTemperature = 80;
    }

    public double MinimalTemperature { get; set; }

    public double MaximalTemperature { get; set; }

    public double NominalTemperature { get; set; }
    public bool ControlTemperature { get; set; }
}

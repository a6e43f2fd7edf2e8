/*
 * Material reference, an id plus a name, used for each part in the composition events.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition
{
    public class CellsCompositionItem
    {
        public Guid MaterialId { get; set; }
        public string Name { get; set; }
    }
}

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList.Components
{
    /// <summary>
    /// PickingComponent for an upper electrode.
    /// </summary>
    public class UpperElectrodeComponent : IPickingListComponent
    {
        /// <summary>
        /// Name of the component.
        /// </summary>
        public string ComponentName { get { return "Upper electrode"; } }

        /// <summary>
        /// Description of the component.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Matchcode of the component.
        /// </summary>
        public string MatchCode { get; set; }

        /// <summary>
        /// Amount of the component.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Unit of the component.
        /// </summary>
        public string Unit { get { return "pcs"; } }

        /// <summary>
        /// Picture in base64 format.
        /// </summary>
        public string Base64Picture { get; set; }

        /// <summary>
        /// Position in the PickingList.csv.
        /// </summary>
        public int Position { get { return 3; } }
    }
}

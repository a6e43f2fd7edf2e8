/*
 * Holds the state of one cell group: its id, cell count, name, composition, assigned scripts,
 * assembled cells and completion flags. The constructor creates every collection and child object,
 * so they start non-null, and it sets the count to zero. The count changes through the public
 * setter or through the add and remove methods.
 */
#region using

using System.Collections.ObjectModel;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate {
	public class CellGroupEntity {
		public CellGroupEntity(Guid id) {
			Id               = id;
			NumberOfCells    = 0;
			Composition      = new CompositionEntity();
			AssignedComposers = new ObservableCollection<ScriptEntity>();
			AssembledCells   = new ObservableCollection<CellEntity>();

			IsComplete = new CellGroupCompleteState();
		}

		public Guid Id { get; set; }

		public int NumberOfCells { get; set; }

		public string CellGroupName { get; set; }

		public CompositionEntity Composition { get; set; }

		public ObservableCollection<ScriptEntity> AssignedComposers { get; set; }

		public ObservableCollection<CellEntity> AssembledCells { get; set; }

		public CellGroupCompleteState IsComplete { get; set; }

        /// <summary>
        /// Adds to the running count with no bound check, so a negative argument lowers it; a count
        /// of 4 followed by AddNumberOfCells(-1) gives 3.
        /// </summary>
        public void AddNumberOfCells(int numberOfCells)
        {
            this.NumberOfCells += numberOfCells;
        }

        /// <summary>
        /// Subtracts with no floor, so removing 5 from a count of 3 leaves -2.
        /// </summary>
        public void RemoveNumberOfCells(int numberOfCells)
        {
            this.NumberOfCells -= numberOfCells;
        }
	}
}

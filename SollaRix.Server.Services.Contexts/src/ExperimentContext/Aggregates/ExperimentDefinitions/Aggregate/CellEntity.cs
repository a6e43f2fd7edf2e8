/*
 * Plain mutable record of one assembled cell in a cell group. It holds the cell's tag, two
 * electrode weights each paired with a recorded flag, and the device and channel the cell is
 * assigned to.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
	public class CellEntity
	{
		/// <summary>
		/// True only when Tag is non-empty and both recorded flags are set. The weight values are
		/// not checked, so a recorded weight of 0 still counts; for example, Tag "A1" with both
		/// flags true gives true.
		/// </summary>
		public bool IsDefinitionComplete
		{
			get { return !string.IsNullOrEmpty(Tag) && Electrode1WeightRecorded && Electrode2WeightRecorded; }
		}

		public  Guid   ExperimentCellId         { get; set; }
		public  string Tag                      { get; set; }
        public  bool   Electrode1WeightRecorded { get; set; }
        public  decimal Electrode1Weight         { get; set; }
        public  bool   Electrode2WeightRecorded { get; set; }
        public  decimal Electrode2Weight         { get; set; }
        public  bool   IsAssigned { get; set; }
        public Guid   DeviceId { get; set; }
        public Guid   ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string DeviceName { get; set; }
	}
}

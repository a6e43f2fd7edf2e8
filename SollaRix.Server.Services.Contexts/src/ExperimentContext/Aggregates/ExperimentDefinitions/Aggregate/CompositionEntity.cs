/*
 * Records the material chosen for each component of a cell composition. Each of the seven parts
 * has a Set flag, a material id and a display name, and the electrolyte volume has its own Set
 * flag. Every member is an independent auto-property, so nothing here keeps a flag consistent with
 * its id or name.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
	public class CompositionEntity
	{
		public bool   UpperPlungerSet   { get; set; }
		public Guid   UpperPlungerId    { get; set; }
		public string UpperPlungerName  { get; set; }
		public bool   LowerPlungerSet   { get; set; } 
		public Guid   LowerPlungerId    { get; set; }
		public string LowerPlungerName  { get; set; } 
		public bool   SealingRingSet    { get; set; }
		public Guid   SealingRingId     { get; set; }
		public string SealingRingName   { get; set; }
		public bool   Electrode1Set     { get; set; }
		public Guid   Electrode1Id      { get; set; }
		public string Electrode1Name    { get; set; }
		public bool   Electrode2Set     { get; set; }
		public Guid   Electrode2Id      { get; set; }
		public string Electrode2Name    { get; set; }
		public bool   SeperatorSet      { get; set; }
		public Guid   SeperatorId       { get; set; }
		public string SeperatorName     { get; set; }
		public bool   ElectrolyteSet    { get; set; }
		public Guid   ElectrolyteId     { get; set; }
		public string ElectrolyteName   { get; set; }
		/// <summary>
		/// The volume is a decimal with its own flag, so a volume of 0 with the flag set is kept
		/// apart from a volume that was never set.
		/// </summary>
		public bool   ElectrolyteVolumeSet { get; set; }
		public decimal  ElectrolyteVolume   { get; set; }
		/// <summary>
		/// This flag is stored, not computed from the Set flags above, so any code that changes
		/// those flags must update it as well.
		/// </summary>
		public bool   IsCompositionComplete { get; set; }
	}
}

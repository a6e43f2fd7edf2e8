/*
 * Represents one group of cells for the cell-info export: its cells, the materials used for each
 * part, its electrolyte volume and its name. Identity rests on GroupId alone, because Equals,
 * GetHashCode and both operators all compare only that value. Two instances with the same GroupId
 * are therefore equal even when their cells or materials differ, so a hash set or dictionary keeps
 * one group per id.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport
{
    public class ExperimentCellInfoGroup
    {
        public ExperimentCellInfoGroup(Guid groupId)
        {
            GroupId = groupId;
        }
        
        public IList<ExperimentCellInfoCell> Cells { get; set; } = new List<ExperimentCellInfoCell>();
        /// <summary>
        /// Each material slot gets its own placeholder instance named "Not available", so a group
        /// whose material is never assigned still exports a non-null value.
        /// </summary>
        public CellsMaterialExport Electrode1 { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        public CellsMaterialExport Electrode2 { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        public CellsMaterialExport Electrolyte { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        public decimal ElectrolyteVolume { get; set; }
        public CellsMaterialExport InsulationSleeve { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        public CellsMaterialExport LowerPlunger { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        /// <summary>
        /// Init-only, so the value behind the hash code cannot change while the group is stored in
        /// a hash-based collection.
        /// </summary>
        public Guid GroupId { get; init; }
        public string GroupName { get; set; }
        public CellsMaterialExport SealingRing { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        public CellsMaterialExport UpperPlunger { get; set; } = new CellsMaterialExport {Name = "Not available", MaterialId = Guid.Empty};
        private bool Equals(ExperimentCellInfoGroup other)
        {
            return GroupId.Equals(other.GroupId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact runtime type must match, so a derived instance with the same GroupId is
            // not equal to a base instance.
            return obj.GetType() == GetType() && Equals((ExperimentCellInfoGroup) obj);
        }

        public override int GetHashCode()
        {
            return GroupId.GetHashCode();
        }
        
        /// <summary>
        /// Delegates to static object.Equals: two nulls are equal, one null is unequal, and
        /// otherwise the override above decides.
        /// </summary>
        public static bool operator ==(ExperimentCellInfoGroup left, ExperimentCellInfoGroup right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ExperimentCellInfoGroup left, ExperimentCellInfoGroup right)
        {
            return !Equals(left, right);
        }
    }
}

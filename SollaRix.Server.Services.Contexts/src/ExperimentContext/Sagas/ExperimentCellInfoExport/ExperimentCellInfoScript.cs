/*
 * Identifies a script by ComposerId alone, because equality, hashing and both operators use only
 * that value. ComposerName plays no part, so two entries that differ only in name count as one.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport
{
    public class ExperimentCellInfoScript
    {
        public ExperimentCellInfoScript(Guid composerId)
        {
            ComposerId = composerId;
        }
        
        public Guid ComposerId { get; init; }
        public string ComposerName { get; set; }
        
        protected bool Equals(ExperimentCellInfoScript other)
        {
            return ComposerId.Equals(other.ComposerId);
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
            // The exact runtime types must match before ComposerId is compared, even though the
            // protected Equals is open to subclasses.
            return obj.GetType() == GetType() && Equals((ExperimentCellInfoScript) obj);
        }

        public override int GetHashCode()
        {
            return ComposerId.GetHashCode();
        }
        
        /// <summary>
        /// Uses static object.Equals, so null operands are handled before the override runs.
        /// </summary>
        public static bool operator ==(ExperimentCellInfoScript left, ExperimentCellInfoScript right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ExperimentCellInfoScript left, ExperimentCellInfoScript right)
        {
            return !Equals(left, right);
        }
    }
}

/*
 * Success result that carries the id of the affected entity; its init accessor rejects Guid.Empty.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Commands;

public partial class EntityCommandResult : ICommandResult
{
    public Guid EntityId
    {
        get => _entityId;
        /// <exception cref="ArgumentException"><paramref name="value"/> is <see cref="Guid.Empty"/></exception>
        init
        {
            if(value == Guid.Empty)
                throw new ArgumentException("EntityId must not be empty.", nameof(value));
            _entityId = value;
        }
    }
    /// <summary>
    /// Ok(Guid.Empty) throws ArgumentException from the init accessor, so no result is returned.
    /// </summary>
    public static EntityCommandResult Ok(Guid entityId)
        => new() { EntityId = entityId };
}

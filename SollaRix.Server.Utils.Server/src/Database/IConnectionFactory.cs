#nullable disable
namespace SollaRix.Server.Utils.Server.Database
{
    using System.Data;

    /// <summary>
    /// Defines a factory interface for creating database connections.
    /// </summary>
    /// <remarks>
    /// Implementations of this interface provide methods to create
    /// database connections for both general use and for specific use cases like migrations.
    /// </remarks>
    public interface IConnectionFactory
    {
        /// <summary>
        /// Creates a new database connection.
        /// </summary>
        /// <returns>A new <see cref="IDbConnection"/> instance.</returns>
        IDbConnection CreateConnection();

        /// <summary>
        /// Creates a new database connection for migration purposes.
        /// </summary>
        /// <returns>A new <see cref="IDbConnection"/> instance specifically for migrations.</returns>
        IDbConnection CreateMigrationConnection();
    }
}

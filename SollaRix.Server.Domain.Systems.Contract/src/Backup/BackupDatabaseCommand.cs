using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Backup
{
    /// <summary>
    /// Path and password are not required and default to empty strings rather than null.
    /// </summary>
    [EntityInformation(Name = "Database")]
    public class BackupDatabaseCommand : BaseCommand
    {
        /// <summary>
        /// Полный путь к директории, в которой вы хотите сохранить резервную копию.
        /// </summary>
        public string DirectoryPath { get; init; } = string.Empty;

        /// <summary>
        /// Пароль пользователя root для доступа к базе данных.
        /// </summary>
        public string RootPassword { get; init; } = string.Empty;

        /// <summary>
        /// Unlike the other members this has a setter, so it can change after construction;
        /// defaults to false.
        /// </summary>
        public bool ShutdownSystem { get; set; }
    }
}

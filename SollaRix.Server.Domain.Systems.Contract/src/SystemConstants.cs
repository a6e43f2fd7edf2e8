/*
 * Shared string constants for an upgrade archive name, an upgrade script name, an upload directory
 * path and an entity name.
 */
namespace SollaRix.Server.Domain.Systems.Contract
{
	public class SystemConstants
	{
		public const string UpgradeFile = "upgrade3.0.tgz";
		public const string UpgradeScript = "upgrade3.0.sh";

		public const string UploadPrefix = "/tmp/el-cell-uploads";

		public const string ExportsEntityName = "Exports";
	}
}

/*
 * Command object that neither derives from BaseCommand nor carries an entity tag, pairing a file
 * name with a root password.
 */
namespace SollaRix.Server.Domain.Systems.Contract.Updates
{
	public class ManualUpdateCommand
	{
		public ManualUpdateCommand(string filename)
		{
			Filename = filename;
		}

		/// <summary>
		/// Set by the constructor, though an object initializer may still overwrite it.
		/// </summary>
		public string Filename { get; init; }
		public string RootPassword { get; init; } = string.Empty;
	}
}

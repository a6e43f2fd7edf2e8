/*
 * Record key that compares by client id and stream name.
 */
namespace RenneTra.Server
{
	public record SessionKey(string ClientId, string StreamName)
	{
		/// <summary>
		/// Client "a" and stream "b" give "a/b".
		/// </summary>
		public override string ToString() => $"{this.ClientId}/{this.StreamName}";
	}
}

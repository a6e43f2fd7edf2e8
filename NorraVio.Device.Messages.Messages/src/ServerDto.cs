/*
 * Describes one server by id, hostname, connection flag and tester name, and provides a static
 * comparer that matches servers on exactly those four properties. Hostname and PatTesterName are
 * required, so object initializers must set them.
 */
namespace NorraVio.Device.Messages.Messages;

public record ServerDto
{
	public Guid ServerId { get; set; }

	public required string Hostname { get; set; }

	public bool IsConnected { get; set; }

	public required string PatTesterName { get; set; }



	#region DtoComparers
	/// <summary>
	/// Shared single instance, so the comparer can be passed to Distinct or dictionaries without
	/// creating a new one each time.
	/// </summary>
	public static System.Collections.Generic.IEqualityComparer<ServerDto> ServerDtoComparerServerDtoEqualityComparerWithoutUtilization { get; } = new ServerDtoEqualityComparerWithoutUtilization();



	private sealed class ServerDtoEqualityComparerWithoutUtilization : System.Collections.Generic.IEqualityComparer<ServerDto>
	{
		public bool Equals(ServerDto? x, ServerDto? y)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (ReferenceEquals(x, null))
				return false;

			if (ReferenceEquals(y, null))
				return false;

			// Makes an instance of a derived record never equal a plain ServerDto, even when all
			// four values match.
			if (x.GetType() != y.GetType())
				return false;

			// Hostname and PatTesterName use the string == operator, so the comparison is ordinal
			// and case-sensitive.
			return x.ServerId.Equals(y.ServerId) && x.Hostname == y.Hostname && x.IsConnected == y.IsConnected && x.PatTesterName == y.PatTesterName;
		}



		public int GetHashCode(ServerDto obj)
		{
			// Hashes the same four properties that Equals compares, so any two servers it treats
			// as equal get the same hash.
			return HashCode.Combine(obj.ServerId, obj.Hostname, obj.IsConnected, obj.PatTesterName);
		}
	}
	#endregion
}

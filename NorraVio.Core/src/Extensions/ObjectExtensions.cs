using NorraVio.Core.Serialization;
using System.Text.Json;

namespace NorraVio.Core.Extensions;

public static class ObjectExtensions
{
	/// <summary>
	/// Clones an object using serializing. It only copies the public properties.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="source"></param>
	/// <returns></returns>
	public static T? CloneUsingJson<T>(this T source)
	{
		// The copy is rebuilt from text, so changes to it don't reach the source. Members the
		// serializer skips take their defaults.
		return SerializeExtensions.Deserialize<T>(SerializeExtensions.Serialize(source));
	}

}

namespace SollaRix.Server.WebUi;

public partial class App
{
	private static long _componentId;

	/// <summary>A document-unique element id for components that address their element from JavaScript.</summary>
	public static string GenerateComponentId() => "el-" + Interlocked.Increment(ref _componentId);
}

// Namespaces of the maker's library that the product imports but takes no type from. A
// namespace exists in an assembly only through a type in it, so each holds one internal
// marker type, which makes the callers' using directives resolve.

namespace NetExec.GSSettings
{
	/// <summary>
	/// Makes the namespace NetExec.GSSettings exist
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

namespace Syvetix.XmlEx
{
	/// <summary>
	/// Makes the namespace Syvetix.XmlEx exist
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

namespace Syvetix.GSUtils.GSBridge
{
	/// <summary>
	/// Makes the namespace Syvetix.GSUtils.GSBridge exist
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

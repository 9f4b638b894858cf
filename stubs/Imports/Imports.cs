// Stands in for the namespaces of unknown origin that the game only imports (SunTemple, Networking).
namespace SunTemple
{
	internal static class Imported
	{
	}
}

namespace Networking
{
	internal static class Imported
	{
	}
}

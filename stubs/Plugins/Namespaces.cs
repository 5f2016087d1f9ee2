// Stand-in for the PathologicalGames (PoolManager) and ArabicSupport plugins: the game only imports their namespaces.
namespace PathologicalGames
{
	internal static class Placeholder
	{
	}
}

namespace ArabicSupport
{
	internal static class Placeholder
	{
	}
}

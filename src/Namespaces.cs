// Namespaces the game's files import although nothing in them is used; each holds a placeholder so the imports resolve.
namespace Tellatra
{
    internal static class Placeholder
    {
    }
}

namespace Quavafen.Common.Extention
{
    internal static class Placeholder
    {
    }
}

namespace EntityEnums
{
    internal static class Placeholder
    {
    }
}

namespace ConstructorEnums
{
    internal static class Placeholder
    {
    }
}

namespace X
{
    internal static class Placeholder
    {
    }
}

namespace XList
{
    internal static class Placeholder
    {
    }
}

namespace Extensions
{
    internal static class Placeholder
    {
    }
}

namespace WalkingSim.Components
{
    internal static class Placeholder
    {
    }
}

namespace Stats
{
    internal static class Placeholder
    {
    }
}

namespace Markers
{
    internal static class Placeholder
    {
    }
}

namespace Grid
{
    internal static class Placeholder
    {
    }
}

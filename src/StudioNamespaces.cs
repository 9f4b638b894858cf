// The studio's shared namespaces that the game's files import but whose types it does not use.
namespace TalviNia.Utility
{
}

namespace MathExtra
{
}

namespace RhinoInternal.ThreadingInternal
{
}

namespace RhinoInternal.MathInternal
{
}

namespace Roadhouse.JSON
{
}

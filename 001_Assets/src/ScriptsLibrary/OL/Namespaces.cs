// Namespaces the game's files import but take nothing from; each needs one type to exist.
namespace OL.Einherjar
{
    internal static class EinherjarNamespace
    {
    }
}

namespace OL.Einherjar.Runtime
{
    internal static class EinherjarRuntimeNamespace
    {
    }
}

namespace UI
{
    internal static class UINamespace
    {
    }
}

namespace UI.LocExtensions
{
    internal static class LocExtensionsNamespace
    {
    }
}

namespace Debugging
{
    internal static class DebuggingNamespace
    {
    }
}

namespace Outspoken.Core
{
    internal static class OutspokenCoreNamespace
    {
    }
}

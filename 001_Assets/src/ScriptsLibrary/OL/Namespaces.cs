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

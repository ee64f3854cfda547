// Stands in for DOTween (Demigiant): the core and plugin types the shortcuts return, and the namespaces the game imports.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore() { }
    }
}

namespace DG.Tweening.Core.Enums
{
    internal static class CoreEnumsNamespace { }
}

namespace DG.Tweening.Plugins
{
    internal static class PluginsNamespace { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }

    public struct ColorOptions { }

    public struct VectorOptions { }

    public struct QuaternionOptions { }
}

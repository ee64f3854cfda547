// Stands in for Boomlagoon JSON, Lean Localization, I2 Localization, Shapes2D and Colorful FX: only what the game imports or names.
using UnityEngine;

namespace Boomlagoon.JSON
{
    public class JSONValue { }
}

namespace Lean.Localization
{
    internal static class LeanLocalizationNamespace { }
}

namespace I2.Loc
{
    internal static class I2LocNamespace { }
}

namespace Shapes2D
{
    internal static class Shapes2DNamespace { }
}

namespace Colorful
{
    public class Glitch : MonoBehaviour { }
}

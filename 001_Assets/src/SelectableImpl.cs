using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>
    /// Concrete Selectable with no overrides; the base navigation and transitions apply unchanged.
    /// </summary>
    public class SelectableImpl : Selectable { /*No customisation done*/ }
}

using UnityEngine.UI;

namespace FootballDrama
{
    public class UIButtonDefault : Button { /*The game's default button: no customisation done*/ }
}

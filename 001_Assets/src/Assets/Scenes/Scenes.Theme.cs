/*
 * Builds the theme scene: a canvas with both scene managers, one panel and the theme text the
 * theme manager fills, then GoLive.
 */
using UnityEngine;

namespace FootballDrama
{
    public static partial class Scenes
    {
        public static void Theme()
        {
            Transform canvas = Canvas("ThemeCanvas");
            Component<FVSceneManager>(canvas, "FVSceneManager");
            ThemeSceneManager theme = Component<ThemeSceneManager>(canvas, "ThemeSceneManager");
            theme.ThemePanel = Panel(canvas, "ThemePanel", 0);
            theme.ThemeText = Text(theme.ThemePanel.transform, "ThemeText");
            GoLive();
        }
    }
}

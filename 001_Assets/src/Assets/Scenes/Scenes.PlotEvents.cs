/*
 * Builds the ending scene's interface under one canvas and wires a scene manager and an input
 * component to it. Three panels are made: the result panel stays active, while the song panel and
 * restart menu start hidden. Each button calls a method on the scene manager, and the input
 * component is handed the song buttons, the restart buttons and a close-restart event. GoLive runs
 * last, once every reference has been assigned.
 */
using System.Collections.Generic;
using OL;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama
{
    public static partial class Scenes
    {
        /// <summary>The PlotEvents scene: the game's ending, its song and the restart menu</summary>
        public static void PlotEvents()
        {
            Transform canvas = Canvas("PlotEventsCanvas");
            Component<EventSystem>(canvas, "EventSystem");
            PlotEventsSceneManager scene = Component<PlotEventsSceneManager>(canvas, "PlotEventsSceneManager");
            PlotEventsInput input = Component<PlotEventsInput>(canvas, "PlotEventsInput");
            // The input component and the scene manager are created separately, so the manager is
            // told which input component belongs to it.
            scene.Input = input;

            scene.ResultPanel = Panel(canvas, "ResultPanel", 0);
            Transform result = scene.ResultPanel.transform;
            scene.Title = Text(result, "Title");
            scene.Ending = Text(result, "Ending");
            scene.Description = Text(result, "Description");
            scene.Standing = Text(result, "Standing");
            UIButtonDefault close = Button(result, "CloseResult", I18n.T("CLOSE"), scene.CloseResult);

            scene.SongPanel = Panel(canvas, "SongPanel", 0);
            scene.SongPanel.gameObject.SetActive(false);
            Transform song = scene.SongPanel.transform;
            input.OpenSongBtn = Button(song, "OpenSong", I18n.T("GAME_OVER_OPEN_SONG"), scene.OpenSong);
            scene.Song = Text(song, "Song");
            input.OpenRestart = Button(song, "OpenRestart", I18n.T("GAME_OVER_OPEN_RESTART"), scene.OpenRestartMenu);
            // The restart button starts hidden inside the song panel, so at first only the
            // open-song button is offered there.
            input.OpenRestart.gameObject.SetActive(false);

            scene.RestartMenu = Panel(canvas, "RestartMenu", 0);
            scene.RestartMenu.gameObject.SetActive(false);
            input.RestartBtns = new List<Button>
            {
                Button(scene.RestartMenu.transform, "Quit", I18n.T("GAME_OVER_QUIT"), scene.Quit),
                Button(scene.RestartMenu.transform, "Restart", I18n.T("GAME_OVER_RESTART"), scene.Restart)
            };
            input.OnCloseRestartMenu = new UnityEvent();
            input.OnCloseRestartMenu.AddListener(scene.CloseRestartMenu);
            // The result panel's close button, the first control the player sees, becomes the
            // input's default selection.
            Set(input, "defaultSelected", close.transform);

            GoLive();
        }
    }
}

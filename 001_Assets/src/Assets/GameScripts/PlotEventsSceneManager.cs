using InputManager;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    /// The PlotEvents scene: the ending the story reached, its song, then the restart menu (quit or play again).
    /// </summary>
    public class PlotEventsSceneManager : MonoBehaviour
    {
        public CanvasGroup ResultPanel;
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Ending;
        public TextMeshProUGUI Description;
        public TextMeshProUGUI Standing;
        public CanvasGroup SongPanel;
        public TextMeshProUGUI Song;
        public CanvasGroup RestartMenu;
        public PlotEventsInput Input;

        void Start()
        {
            FVManager fvm = FVManager.I();
            StoryStepConfig.StoryStep step = fvm.CurrentStoryStep;
            var standing = ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled);

            Title.text = I18n.T("GAME_OVER");
            Ending.text = I18n.T(step.Dialogue.title);
            Description.text = I18n.T("STEP_SHORT_DESC_" + step.Step);
            Standing.text = I18n.T("GAME_OVER_STANDING_%%_%%", fvm.AtChampionshipWeek.ToString(), standing != null ? standing.Position.ToString() : "-");
            FVAudioManager.Crossfade("META_SPACE_THEME", true);
            TT.FadeInCallback(ResultPanel, fvm.UISettings.FadeSlow, () => InputCollectRemapRaise.I.EnableInput(true));
        }

        public void CloseResult()
        {
            TT.FadeOut(ResultPanel, FVManager.I().UISettings.FadeFast, () => ResultPanel.gameObject.SetActive(false));
            TT.FadeInCallback(SongPanel, FVManager.I().UISettings.FadeFast);
            Input.SwitchToOpenSongInput();
        }

        public void OpenSong()
        {
            Song.text = I18n.T("GAME_OVER_SONG");
            FVAudioManager.Play("DRUMMING");
            Input.OpenRestart.gameObject.SetActive(true);
            Input.SwitchToOpenRestartInput();
        }

        public void OpenRestartMenu()
        {
            TT.FadeInCallback(RestartMenu, FVManager.I().UISettings.FadeFast);
            Input.SwitchToRestartMenuInput();
        }

        public void CloseRestartMenu()
        {
            TT.FadeOut(RestartMenu, FVManager.I().UISettings.FadeFast, () => RestartMenu.gameObject.SetActive(false));
        }

        public void Quit()
        {
            Application.Quit();
        }

        public void Restart()
        {
            SettingsManager.DoRestart();
        }
    }
}

/*
 * Drives the match screen's UI and is reached through the static singleton I. Setup binds each
 * club's pressure, focus and surprise stats to their widgets, resets the flash counters and
 * scoreboard, and caches UI settings and background colours that later calls rely on, so it must
 * run before UpdateTopInfo or FlashFeedback. ShowInfo and CloseInfo open and close the intro panel
 * through chained DOTween fades and delayed calls, and in the HD version they switch input off
 * while a transition runs. During play, UpdateTopInfo, FlashFeedback, UpdateTeamDescriptions and
 * the card methods refresh the score, minute, strain and power, possession badges and coach cards
 * from the running match state.
 */
using System;
using DG.DeAudio;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using DG.Tweening;
using OL;
using OL.Einherjar;
using OL.Einherjar.Runtime;
using Rewired;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class MatchUIManager : MatchUIConfig
    {
        // CONFIG
        [DeHeader("Config", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert(true)] public TheMatchConfig Config;

        /// <summary>
        /// The three borders below are hidden in Awake on portrait screens whose aspect ratio is
        /// within the HD limit.
        /// </summary>
        [DeEmptyAlert(true)] public Image MatchUIBorder;
        [DeEmptyAlert(true)] public Image ReminderUIBorder;
        [DeEmptyAlert(true)] public Image SettingsUIBorder;
        /// <summary>
        /// Each CanvasGroup is faded through its alpha, so a group at alpha 0 stays in the
        /// hierarchy but is not visible.
        /// </summary>
        [DeEmptyAlert(true)] public CanvasGroup MatchUICover;
        [DeEmptyAlert(true)] public CanvasGroup EmulatorSpotLight;
        [DeEmptyAlert(true)] public CanvasGroup PitchShotHighlight;

        // AT RUNTIME VARIABLES
        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public int AtCoachCards;

        public bool EndTyping;
        public float MainCommenterPosY;
        public float ColourCommenterPosY;
        public float CommentersInfoTipY;
        public MatchEvent matchEventNowInUI;
        /// <summary>
        /// Cached from FVManager in Setup; UpdateTopInfo reads its FadeFast, so calling that before
        /// Setup fails on a null reference.
        /// </summary>
        private GlobalUISettings UI;
        /// <summary>
        /// Strain background colours captured in Setup, which FlashFeedback restores once strain
        /// drops back out of the high range.
        /// </summary>
        private Color FlashOriginalColorCalc;
        private Color FlashOriginalColorOpponent;

        /// <summary>
        /// Singleton set in Awake; other components reach the match UI through this reference.
        /// </summary>
        public static MatchUIManager I;

        private void Awake()
        {
            // The first instance claims the singleton and any later instance destroys its own
            // GameObject.
            if (I == null)
            {
                I = this;
            }
            else
            {
                Debug.Log("MatchUIManager DUPLICATED!");
                Destroy(gameObject);
            }


            // Width over height, so a 9:16 portrait screen gives 0.5625, which is compared with
            // the HD upper limit.
            var hdCondition = (float) Screen.width / Screen.height <= OuterCanvasesManager.HD_UPPER;
            // The non-short-circuit & evaluates both sides; borders are hidden only when the
            // screen is portrait and the ratio is at or under the limit.
            if (Screen.orientation == ScreenOrientation.Portrait & hdCondition)
            {
                MatchUIBorder.gameObject.SetActive(false);
                ReminderUIBorder.gameObject.SetActive(false);
                SettingsUIBorder.gameObject.SetActive(false);
                // A zero-length fade sets the settings border's alpha to 0 at once, on top of
                // deactivating it.
                SettingsUIBorder.DOFade(0, 0f);
            }
        }

        public void Setup(ClubInstance.ClubName calcId, ClubInstance.ClubName opponentId)
        {
            // Later methods read from this cached settings object rather than fetching it again.
            UI = FVManager.I().UISettings;

            MatchUIButtonsManager.I.Setup();

            // Setup additional stats
            ClubInstanceConfig calcConfig = FVManager.I().InstancesConfig.Get(calcId);
            // Each stat gets a localized label plus the feedback and level widgets it will draw
            // into, first for the Calc side, then the same three for the opponent.
            calcConfig.Pressure.Setup(OL.I18n.T("MATCH_PRESSURE"), this.PressureFeedbackCalc, this.PressureLevelCalc);
            calcConfig.Focus.Setup(OL.I18n.T("MATCH_FOCUS"), this.FocusFeedbackCalc, this.FocusLevelCalc);
            calcConfig.Surprise.Setup(OL.I18n.T("MATCH_SURPRISE"), this.SurpriseFeedbackCalc, this.SurpriseLevelCalc);

            // Setup additional stats
            ClubInstanceConfig opponentConfig = FVManager.I().InstancesConfig.Get(opponentId);
            opponentConfig.Pressure.Setup(OL.I18n.T("MATCH_PRESSURE"), this.PressureFeedbackOpponent,
                this.PressureLevelOpponent);
            opponentConfig.Focus.Setup(OL.I18n.T("MATCH_FOCUS"), this.FocusFeedbackOpponent, this.FocusLevelOpponent);
            opponentConfig.Surprise.Setup(OL.I18n.T("MATCH_SURPRISE"), this.SurpriseFeedbackOpponent,
                this.SurpriseLevelOpponent);

            FlashFeedbackPowerLabelOpponent.text = OL.I18n.T("MATCH_POWER");
            FlashFeedbackStrainLabelOpponent.text = OL.I18n.T("MATCH_STRAIN");
            FlashFeedbackPowerLabelCalc.text = OL.I18n.T("MATCH_POWER");
            FlashFeedbackStrainLabelCalc.text = OL.I18n.T("MATCH_STRAIN");

            // Lights the current coach card slot white as soon as the match UI is set up.
            CalcCards[AtCoachCards].color = Color.white;
            // Stored before any strain flash can tint these backgrounds red, so the restore colour
            // is the one configured in the scene.
            FlashOriginalColorCalc = FlashFeedbackStrainBackgroundCalc.color;
            FlashOriginalColorOpponent = FlashFeedbackStrainBackgroundOpponent.color;

            // These start values matter: FlashFeedback parses the current text to find where its
            // roll animation starts, so "0%" and "0" give a start of 0.
            FlashFeedbackStrainOpponent.text = "0%";
            FlashFeedbackStrainCalc.text = "0%";
            FlashFeedbackPowerOpponent.text = "0";
            FlashFeedbackPowerCalc.text = "0";

            // Removes any text outline so the strain counters start plain.
            FlashFeedbackStrainCalc.outlineWidth = 0;
            FlashFeedbackStrainOpponent.outlineWidth = 0;

            // The HD layout has separate code and score fields for each side, while the other
            // layout writes one combined line.
            if (FVManager.I().IsHDVersion)
            {
                // The Calchester_Assembled club always goes in the Calc slots, whether it plays at
                // home or away; the other club fills the Oth slots.
                if (TheMatch.I.RS.CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
                {
                    TopCodeCalc.text = TheMatch.I.RS.CurrentMatch.Home().Code ?? "";
                    TopScoreCalc.text = "<color=\"white\">" + "0" + "</color>";
                    TopCodeOth.text = TheMatch.I.RS.CurrentMatch.Visitors().Code ?? "";
                    TopScoreOth.text = "<color=\"white\">" + "0" + "</color>";
                }
                else
                {
                    TopCodeCalc.text = TheMatch.I.RS.CurrentMatch.Visitors().Code ?? "";
                    TopScoreCalc.text = "<color=\"white\">" + "0" + "</color>";
                    TopCodeOth.text = TheMatch.I.RS.CurrentMatch.Home().Code ?? "";
                    TopScoreOth.text = "<color=\"white\">" + "0" + "</color>";
                }
            }
            else
            {
                // Gives a line such as "HOM 0-0 VIS", with only the score wrapped in white
                // rich-text colour.
                TopScore.text = TheMatch.I.RS.CurrentMatch.Home().Code + " <color=\"white\">" + "0" + "-" + "0" +
                                "</color> " +
                                TheMatch.I.RS.CurrentMatch.Visitors().Code;
            }
        }

        /// <summary>
        /// Sets the overlay fully opaque, then fades it to transparent, so "in" uncovers what lies
        /// beneath.
        /// </summary>
        public void PanelTransitionIn()
        {
            OpenClosePanel.alpha = 1;
            OL.TT.FadeOut(OpenClosePanel, FVManager.I().UISettings.FadeMedium); // Synced
        }

        /// <summary>
        /// The reverse of PanelTransitionIn: starts transparent and fades the overlay up until it
        /// covers the screen.
        /// </summary>
        public void PanelTransitionOut()
        {
            OpenClosePanel.alpha = 0;
            OL.TT.FadeIn(OpenClosePanel, FVManager.I().UISettings.FadeMedium); // Synced
        }

        /// <summary>
        /// Covers the screen, then uncovers it after the same FadeMedium duration, so the fade in
        /// starts as the fade out finishes.
        /// </summary>
        public void PanelTransitionInOut()
        {
            this.PanelTransitionOut();

            // ignoreTimeScale keeps the delay running even when Time.timeScale is 0, for example
            // while the game is paused.
            DOVirtual.DelayedCall(
                FVManager.I().UISettings.FadeMedium,
                () => { this.PanelTransitionIn(); },
                ignoreTimeScale: true
            ); // Synced
        }

        /// <summary>
        /// Clears the overlay at once without any tween.
        /// </summary>
        public void PanelTransitionReset()
        {
            OpenClosePanel.alpha = 0;
        }

        /// <summary>
        /// In the HD version, input stays off from here until the intro text has been typed and the
        /// OK button has faded in.
        /// </summary>
        public void ShowInfo()
        {
            if (FVManager.I().IsHDVersion)
            {
                Delogger.Log("INPUT", "false");
                InputManager.InputCollectRemapRaise.I.EnableInput(false);
            }

            var fvManager = FVManager.I();
            var ui = fvManager.UISettings;
            TheMatchRunningState rs = TheMatch.I.RS;

            // Starts the drumming track with a fade-in while the intro runs.
            FVAudioManager.FadeIn("DRUMMING");

            this.PanelTransitionIn();
            CoverIntro.gameObject.SetActive(true);
            // When the cover has faded in, the info panel behind it is switched off, so only the
            // cover shows.
            TT.FadeInCallback(CoverIntro, FVManager.I().UISettings.FadeFast, () =>
            {
                MatchInfoPanel.gameObject.SetActive(false);
                MatchInfoPanel.alpha = 1;
            });

            // About 2.5 seconds later, unscaled, the cover fades out and the info panel is turned
            // back on at full alpha.
            DOVirtual.DelayedCall(2.5f, () =>
            {
                TT.FadeOut(CoverIntro, FVManager.I().UISettings.FadeFast, () =>
                {
                    CoverIntro.gameObject.SetActive(false);
                    MatchInfoPanel.gameObject.SetActive(true);
                    MatchInfoPanel.alpha = 1;
                });
            }, ignoreTimeScale: true);

            // Clears the text and hides OK before typing starts, so the button cannot show ahead
            // of the announcement.
            InfoText.text = "";
            InfoOK.alpha = 0;

            InfoTitle.text = OL.I18n.T("MATCH_INTRO_TITLE");

            // A single match shows a generic subtitle; a championship match shows the week number
            // and the coach's current trait.
            if (FVManager.I().SingleMatch)
            {
                InfoTitleWeek.text = OL.I18n.T("MATCH_SINGLEMATCH_SUBTITLE");
                CoverTitleWeek.text = OL.I18n.T("WEEK");
            }
            else
            {
                InfoTitleWeek.text = OL.I18n.T("MATCH_INTRO_SUBTITLE_%%", fvManager.AtChampionshipWeek.ToString());
                CoverTitleWeek.text = OL.I18n.T("WEEK");
                AtWeek.text = fvManager.AtChampionshipWeek.ToString();
                CoverCoachState.text = FVManager.I().Rocco.DescribeCurrentTrait();
            }

            InfoOKText.text = OL.I18n.T("MATCH_INTRO_START");

            IntroVisitors.overrideSprite = rs.CurrentMatch.Visitors().GetConfig().Logo;
            IntroHome.overrideSprite = rs.CurrentMatch.Home().GetConfig().Logo;

            // The Calchester_Assembled club's pin is always pale reddish and the other club's pin
            // blueish, whichever side is at home.
            if (rs.CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
            {
                IntroHomePin.color = ui.PaleReddish;
                IntroVisitorsPin.color = ui.Blueish;
            }
            else
            {
                IntroHomePin.color = ui.Blueish;
                IntroVisitorsPin.color = ui.PaleReddish;
            }

            var isHdVersion = FVManager.I().IsHDVersion;
            string outputAnnouncement = isHdVersion
                ? rs.DescribeMatchHDStadium()
                : rs.DescribeMatch();

            // The main announcement is typed into InfoText at the fast write speed; its
            // end-of-typing callback is attached before the reveal starts.
            OL.TT.RevealCharactersConfig outputRevealConfig = new TT.RevealCharactersConfig(
                InfoText,
                outputAnnouncement,
                ui.TextCharWriteSpeedFast
            );

            if (isHdVersion)
            {
                // In HD, the home and visitor descriptions are typed at once into their own
                // fields, alongside the main text.
                TT.RevealCharacters(
                    new TT.RevealCharactersConfig(InfoTextHDHome, rs.DescribeMatchHDHome(),
                        ui.TextCharWriteSpeedFast), 0);
                TT.RevealCharacters(
                    new TT.RevealCharactersConfig(InfoTextHDVisitors, rs.DescribeMatchHDVisitors(),
                        ui.TextCharWriteSpeedFast), 0);
            }

            // Runs only after the main text finishes: fade in OK over 0.7 s, then hand focus to
            // OK's first child after 0.4 s and, in HD, switch input back on after the same delay.
            outputRevealConfig.CallbackOnTypeEnded = () =>
            {
                InfoOK.DOFade(1f, 0.7f).OnComplete(() =>
                {
                    ChangeInputSceneFocus(0.4f, InfoOK.transform.GetChild(0));
                    if (isHdVersion)
                    {
                        DOVirtual.DelayedCall(0.4f, () =>
                        {
                            InputManager.InputCollectRemapRaise.I.EnableInput(true);
                            Delogger.Log("INPUT", "true");
                        }, ignoreTimeScale: true);
                    }
                });
            };
            TT.RevealCharacters(outputRevealConfig);
        }

        /// <summary>
        /// Closing reverses the intro: input off in HD, the overlay covers the screen, and the info
        /// panel fades out.
        /// </summary>
        public void CloseInfo()
        {
            if (FVManager.I().IsHDVersion)
            {
                Delogger.Log("INPUT", "false");
                InputManager.InputCollectRemapRaise.I.EnableInput(false);
            }

            // The button guard is set before any fade starts.
            TT.MakeButtonSafeForOneSec();
            this.PanelTransitionOut();
            TT.FadeOut(MatchInfoPanel, FVManager.I().UISettings.FadeFast, () =>
            {
                // After the info panel has faded out, the info phase is ended, the overlay is
                // cleared and focus moves to the close-info target.
                TheMatch.I.InfoMatch.End();
                this.PanelTransitionReset();
                FocusOnCloseInfoButton();

                if (FVManager.I().IsHDVersion)
                {
                    // In HD, input comes back half a second after the panel is gone, unaffected by
                    // timescale.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        InputManager.InputCollectRemapRaise.I.EnableInput(true);
                        Delogger.Log("INPUT", "true");
                    }, ignoreTimeScale: true);
                }
            });
        }

        public void EndType()
        {
            this.EndTyping = true;
        }

        /// <summary>
        /// Takes the scores from the event and the club codes from the running state, so the board
        /// shows the score as of that event.
        /// </summary>
        public void UpdateTopInfo(MatchEvent me, TheMatchRunningState RS)
        {
            if (FVManager.I().IsHDVersion)
            {
                if (TheMatch.I.RS.CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
                {
                    TopCodeCalc.text = TheMatch.I.RS.CurrentMatch.Home().Code ?? "";
                    TopScoreCalc.text = $"<color=\"white\">{me.HomeScore}</color>";
                    TopCodeOth.text = TheMatch.I.RS.CurrentMatch.Visitors().Code ?? "";
                    TopScoreOth.text = $"<color=\"white\">{me.VisitorsScore}</color>";
                }
                else
                {
                    TopCodeCalc.text = TheMatch.I.RS.CurrentMatch.Visitors().Code ?? "";
                    TopScoreCalc.text = $"<color=\"white\">{me.VisitorsScore}</color>";
                    TopCodeOth.text = TheMatch.I.RS.CurrentMatch.Home().Code ?? "";
                    TopScoreOth.text = $"<color=\"white\">{me.HomeScore}</color>";
                }
            }
            else
            {
                TopScore.text = RS.CurrentMatch.Home().Code + " <color=\"white\">" + me.HomeScore +
                                "-" +
                                me.VisitorsScore + "</color> " +
                                RS.CurrentMatch.Visitors().Code;
            }

            // The minute text fades out, is rewritten in the fade's completion callback, then
            // fades back in over 0.3 s.
            TopTime.DOFade(0, UI.FadeFast).OnComplete(() =>
            {
                string time = me.HappenedAtMinute.ToString();
                // The second-half notice is shown for any event once the first half is over and
                // hidden otherwise.
                if (!RS.IsFirstHalf())
                {
                    SecondHalfWarning.text = OL.I18n.T("SECOND_HALF_WARNING");
                    SecondHalfWarning.gameObject.SetActive(true);
                }
                else
                {
                    SecondHalfWarning.gameObject.SetActive(false);
                }

                int halfTime = 45;
                // Minutes past 45 are shown as stoppage time, so minute 48 becomes "45+3:00",
                // while minute 45 stays "45:00".
                if (me.HappenedAtMinute > halfTime)
                {
                    time = halfTime + "+" + (me.HappenedAtMinute - halfTime);
                }

                TopTime.text = time + ":00";
                TopTime.DOFade(1, 0.3f);
            });
        }

        /// <summary>
        /// averageMalus is a negative strain factor: -0.75 gives abs 0.75, times 100, truncated to
        /// 75, shown as "75%", and since it is under -0.5 it counts as high strain.
        /// </summary>
        public void FlashFeedback(bool isCalc, float averageMalus, int lastPowerComputed)
        {
            string strain = "";
            var highStrain = averageMalus < -.5f;
            var strain_value = ((int) Math.Truncate(Mathf.Abs(averageMalus) * 100)).ToString("0");
            strain += strain_value + "%";

            // Settings for the punch-scale and face-dilate pulse played when the Calc strain
            // changes.
            var punchConstant = new Vector3(0.3f, 0.3f, 0.3f);
            var duration = 0.5f;
            var textDilate = -0.02f;

            var power = lastPowerComputed.ToString();

            if (isCalc)
            {
                // Strain taken from opponent
                int oldStrain = 0;
                // The old value comes from the displayed text, such as "42%": dropping the last
                // character leaves "42", which parses to 42.
                if (!string.IsNullOrEmpty(FlashFeedbackStrainCalc.text))
                {
                    oldStrain = // continues with a %, discard it
                        int.Parse(FlashFeedbackStrainCalc.text.Substring(0, FlashFeedbackStrainCalc.text.Length - 1));
                }

                // Nothing animates when the value is unchanged, so stepDuration is only computed
                // when end and start differ.
                if (oldStrain != int.Parse(strain_value))
                {
                    var myStrain = new OL.TT.RollToScoreConfig();
                    myStrain.textComponent = this.FlashFeedbackStrainCalc;
                    myStrain.start = oldStrain;
                    myStrain.end = int.Parse(strain_value);
                    myStrain.step = 1;
                    myStrain.callback = () => { this.FlashFeedbackStrainCalc.text = strain; };
                    myStrain.numberpostfix = "%";
                    myStrain.feedback = FVManager.I().Audios.GetAudioByName("TICK").clip;
                    // The whole roll is spread over 0.5 s; going from 40 to 50 gives 0.05 s per
                    // step.
                    myStrain.stepDuration = duration / (myStrain.end - myStrain.start);
                    Delogger.Log("STRAIN", "Receive new strain value CALC " + strain);
                    FlashFeedbackStrainCalc.transform.DOPunchScale(punchConstant, duration, 10, 3);
                    FlashFeedbackStrainCalc.fontMaterial.SetFloat(ShaderUtilities.ID_FaceDilate, 0.3f);
                    // Tweens face dilate from -0.02 to 0.3 over 0.4 s and back, a yoyo of two
                    // loops, so the digits swell and then thin out.
                    DOTween.To(
                        () => textDilate,
                        x => FlashFeedbackStrainCalc.fontMaterial.SetFloat(ShaderUtilities.ID_FaceDilate, x),
                        0.3f,
                        0.4f
                    ).SetLoops(2, LoopType.Yoyo);
                    OL.TT.RollToScore(myStrain);
                }

                // Power
                int oldPower = 0;
                // Power text is trimmed before it is checked and parsed, so surrounding whitespace
                // does not break int.Parse.
                if (!string.IsNullOrEmpty(FlashFeedbackPowerCalc.text.Trim()))
                {
                    oldPower = int.Parse(FlashFeedbackPowerCalc.text.Trim());
                }

                if (oldPower != lastPowerComputed)
                {
                    var myPower = new OL.TT.RollToScoreConfig()
                    {
                        textComponent = this.FlashFeedbackPowerCalc,
                        start = oldPower,
                        end = lastPowerComputed,
                        step = 1,
                        feedback = FVManager.I().Audios.GetAudioByName("TICK").clip,
                    };
                    OL.TT.RollToScore(myPower);
                }

                // High strain flashes the background to red and back for nine yoyo loops;
                // otherwise the cached colour is restored and the glow fades out.
                if (highStrain)
                {
                    FlashFeedbackStrainBackgroundCalc.DOColor(Color.red, 0.3f).SetLoops(9, LoopType.Yoyo);
                }
                else
                {
                    FlashFeedbackStrainBackgroundCalc.color = this.FlashOriginalColorCalc;
                    FlashFeedbackStrainBackgroundCalcGlow.DOFade(0, 0.3f);
                }
            }
            else
            {
                // Strain taken from opponent
                int oldStrain = 0;
                if (!string.IsNullOrEmpty(FlashFeedbackStrainOpponent.text))
                {
                    // The opponent side strips every "%" before parsing, unlike the Calc side,
                    // which only drops the final character.
                    oldStrain = int.Parse(FlashFeedbackStrainOpponent.text.Replace("%", ""));
                }

                if (oldStrain != int.Parse(strain_value))
                {
                    var myStrain = new OL.TT.RollToScoreConfig();
                    myStrain.textComponent = this.FlashFeedbackStrainOpponent;
                    myStrain.start = oldStrain;
                    myStrain.end = int.Parse(strain_value);
                    myStrain.step = 1;
                    myStrain.callback = () => { this.FlashFeedbackStrainOpponent.text = strain; };
                    myStrain.numberpostfix = "%";
                    myStrain.feedback = FVManager.I().Audios.GetAudioByName("TICK").clip;
                    myStrain.stepDuration = duration / (myStrain.end - myStrain.start);
                    // The final strain text is written before the roll starts.
                    FlashFeedbackStrainOpponent.text = strain;
                    OL.TT.RollToScore(myStrain);
                }

                // The opponent's power is written directly, without a roll animation.
                FlashFeedbackPowerOpponent.text = power;
            }
        }

        /// <summary>
        /// Builds a text such as "63' HOM 1 - VIS 0" from the current minute and scores, and also
        /// sets the opponent badge sprite to the opponent's logo.
        /// </summary>
        public string BasicMatchData()
        {
            string matchData = "";
            TheMatchRunningState RS = TheMatch.I.RS;

            matchData += RS.PlayMinute() + "' ";
            matchData += RS.CurrentMatch.Home().Code + " " + RS.CurrentMatch.HomeScore + " - ";
            matchData += RS.CurrentMatch.Visitors().Code + " " + RS.CurrentMatch.VisitorsScore + "";
            OpponentBadge.overrideSprite = RS.OppConfig.Logo;
            return matchData;
        }

        public void UpdateTeamDescriptions(TheMatchRunningState RS)
        {
            // A possession change is detected by comparing the state with whether the Calc control
            // badge is active right now, so this must be read before the badges are toggled.
            var changedPossessionTeam = RS.CalcHasPossession != CalcBadgeHasControl.gameObject.activeSelf;
            if (RS.CalcHasPossession)
            {
                this.OpponentBadgeHasControl.gameObject.SetActive(false);
                this.CalcBadgeHasControl.gameObject.SetActive(true);
                if (changedPossessionTeam)
                {
                    // The particle burst plays only on the badge that has just gained possession,
                    // not on every refresh.
                    this.CalcBadgeHasControl.GetComponentInChildren<ParticleSystem>().Play();
                }
            }
            else
            {
                this.OpponentBadgeHasControl.gameObject.SetActive(true);
                this.CalcBadgeHasControl.gameObject.SetActive(false);
                if (changedPossessionTeam)
                {
                    this.OpponentBadgeHasControl.GetComponentInChildren<ParticleSystem>().Play();
                }
            }

            // Sets both badges again straight from possession, matching the branch above.
            this.OpponentBadgeHasControl.gameObject.SetActive(!RS.CalcHasPossession);
            this.CalcBadgeHasControl.gameObject.SetActive(RS.CalcHasPossession);

            // Yellow / Red
            ShowYellowRed(RS.Opposition.DisplayName, RS.OppLocalMatchState, OpponentTeam);
            ShowYellowRed(RS.Calc.DisplayName, RS.CalcLocalMatchState, CalcTeam);
        }

        /// <summary>
        /// Writes the team name and then appends one sprite per yellow card, tinted yellow,
        /// followed by one per red card, tinted red.
        /// </summary>
        void ShowYellowRed(string displayName, TeamMatchState teamMatchState, TextMeshProUGUI team)
        {
            team.text = displayName;
            bool showCards = false;
            if (teamMatchState.YellowCarded >= 0)
            {
                showCards = true;
                for (var i = 0; i < teamMatchState.YellowCarded; i++)
                {
                    team.text += "<sprite index=\"0\" color=#FFDD00FF>";
                }
            }

            if (teamMatchState.RedCarded >= 0)
            {
                if (!showCards)
                {
                    showCards = true;
                }

                for (var i = 0; i < teamMatchState.RedCarded; i++)
                {
                    team.text += "<sprite index=\"0\" color=#FF3300FF>";
                }
            }
        }

        /// <summary>
        /// Re-lights the card at AtCoachCards in white.
        /// </summary>
        public void OneMoreAvailableCoachCard()
        {
            CalcCards[AtCoachCards].color = Color.white;
        }

        /// <summary>
        /// Changes the card at AtCoachCards to the played-card sprite; it does not change its
        /// colour.
        /// </summary>
        public void UsedACoachCard()
        {
            CalcCards[AtCoachCards].overrideSprite = CardPlayed;
        }

        /// <summary>
        /// Cards are lit in order up to the deck size: a deck of 2 gives white for the first two
        /// slots and black for all the others.
        /// </summary>
        public void SetupManagersCards(TheMatchRunningState RS)
        {
            int availableCards = RS.CalcesterGameDeck.Count;
            int c = 0;
            foreach (var card in CalcCards)
            {
                if (c < availableCards)
                {
                    card.color = Color.white;
                }
                else
                {
                    card.color = Color.black;
                }

                c++;
            }
        }

        /// <summary>
        /// Closes the match message, then calls the settings manager to move the 3D objects back to
        /// their inner-space layout.
        /// </summary>
        public void CloseMatchMessage()
        {
            MatchMessageWriter.I.CloseMatchMessage();
            SettingsManager.I.ThreeDObjectsInInnerSpace();
        }

        /// <summary>
        /// Focus only moves if a MatchReportInput exists in the scene; otherwise the call does
        /// nothing.
        /// </summary>
        private void ChangeInputSceneFocus(float timeToWait, Transform target)
        {
            var mri = FindObjectOfType<MatchReportInput>();

            if(mri)
            {
                mri.FocusOnUIElement(timeToWait, target);
            }
        }

        /// <summary>
        /// Only the HD version moves focus here, and it expects a MatchReportInput to be present.
        /// </summary>
        private void FocusOnCloseInfoButton()
        {
            if (FVManager.I().IsHDVersion)
            {
                FindObjectOfType<MatchReportInput>().FocusOnCloseInfoPanel();
            }
        }
    }
}

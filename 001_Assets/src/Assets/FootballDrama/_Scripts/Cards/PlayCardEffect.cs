/*
 * Runs the two-stage screen shown after a card is played. The first stage lists each dimension the
 * card alters, with a signed value and an animated badge, one after another. The second stage is a
 * home-versus-away bar chart of sixteen team stats, where the ones the card altered pulse.
 * FeedbackOnCard stores the card, the ambient volume and the caller's callback.
 * CloseFeedbackOnCard moves on to ShowTeamsStateAfterCard, and CloseTeamsStateAfterCard invokes
 * the callback, restores the audio and hides everything. Two flags, each set by a delayed call,
 * make each close method act once and only after its stage has had time to appear.
 */
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;
using System.Linq;
using DG.Debugging;

namespace FootballDrama
{
    public class PlayCardEffect : MonoBehaviour
    {
        #region Public Variables

        // Singleton reference.
        public static PlayCardEffect I;

        #endregion

        #region Scene references

        //card effect
        [DeHeader("Card effect", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField,DeEmptyAlert] 
        TextMeshProUGUI CardEffectsTitle;
        [SerializeField, DeEmptyAlert]
        TextMeshProUGUI CardEffectsLabel;

        /// <summary>
        /// Tint for increases in the card panel; a change of zero or below uses NegativeEffect
        /// instead.
        /// </summary>
        [SerializeField] 
        Color PositiveEffect;
        [SerializeField] 
        Color NegativeEffect;
        
        [SerializeField, DeEmptyAlert] 
        Canvas FeedbackContainer;
        [SerializeField, DeEmptyAlert] 
        CanvasGroup FeedbackContainerRoot;
        [SerializeField, DeEmptyAlert]
        RectTransform BallEffectContainer;
        [SerializeField, DeEmptyAlert] 
        CanvasGroup PlayedEffectLabel;
        /// <summary>
        /// Indexed by the order of the card's altered dimensions, so this array and
        /// PlayedEffectImages need at least as many entries as a card alters; each image needs
        /// children tagged FirstImage to FourthImage.
        /// </summary>
        [SerializeField] 
        CanvasGroup[] PlayedEffectRows;
        [SerializeField] 
        RectTransform[] PlayedEffectImages;
        [SerializeField, DeEmptyAlert] 
        Transform CloserButton;
        [SerializeField, DeEmptyAlert]
        Image Cover;
       
        //result feedback after card show
        [DeHeader("State after card", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField, DeEmptyAlert] 
        CanvasGroup DimensionStateCanvas;
        [SerializeField, DeEmptyAlert] TextMeshProUGUI DimensionFeedbackTitle;
        [SerializeField, DeEmptyAlert] TextMeshProUGUI DimensionFeedbackNote;

        /// <summary>
        /// Filled in a fixed order of sixteen stats by ShowTeamsStateAfterCard, so the list needs
        /// at least sixteen entries; each row's FifthImage child is its pulsing background.
        /// </summary>
        [SerializeField, DeEmptyAlert] List<GameObject> Statrow;
        [SerializeField, DeEmptyAlert] 
        Image Home;
        [SerializeField] Image HomeColor;
        [SerializeField, DeEmptyAlert] Image Away;
        [SerializeField] Image AwayColor;

        #endregion

        #region Private Variables

        GlobalUISettings UI;

        // Misc vars.
        bool closeCardEnabled = false;
        /// <summary>
        /// Set by FeedbackOnCard and invoked by CloseTeamsStateAfterCard, so the teams screen must
        /// follow a FeedbackOnCard call.
        /// </summary>
        System.Action latestCardFeedbackCallback = null;
        /// <summary>
        /// Ambience volume captured before it is ducked, restored once the teams screen has closed.
        /// </summary>
        float ambientVolume;
        CardType focusedCard;
        /// <summary>
        /// Index of the stat row ShowRow is filling; the worker overload reads it for that row's
        /// fill delay.
        /// </summary>
        int atBadge;
        /// <summary>
        /// Set one second after the teams screen opens; gates CloseTeamsStateAfterCard.
        /// </summary>
        bool closeEnabled;
        #endregion

        #region Main methods & Behaviour


        /// <summary>
        /// Auto-called method. Sets up singleton pattern.
        /// </summary>
        void Awake()
        {
            // Set up the reference.
            if (I == null) I = this;

            else
            {
                Debug.Log("PlayCardEffect DUPLICATED!");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Resets every element of the card panel before fading it in, so a second card starts from
        /// the same state as the first.
        /// </summary>
        public void FeedbackOnCard(CardType card, System.Action callback, string introText = null)
        {
            UI = FVManager.I().UISettings;

            closeEnabled = false;
            focusedCard = card;
            // Reads the current ambience level before fading it to 0.2 over 1.5 seconds, so the
            // original level can be restored on close.
            ambientVolume = DeAudioManager.GetAudioGroup(FVAudioManager.GROUP_AMBIENCE).volume;
            DeAudioManager.FadeTo(FVAudioManager.GROUP_AMBIENCE, 0.2f, 1.5f);

            Cover.SetAlpha(0f);
            PlayedEffectLabel.alpha = 0;
            closeCardEnabled = false;
            CloserButton.gameObject.SetActive(false);
            FeedbackContainerRoot.alpha = 0;
            FeedbackContainer.gameObject.SetActive(true);
            // The ball container pops from 0.6 to 1.05 in half a second, then settles to 1 over
            // one second; only then does the played-effect label fade in.
            BallEffectContainer.transform.SetLocalScale(0.6f);
            BallEffectContainer.transform.DOScale(1.05f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                BallEffectContainer.transform.DOScale(1f, 1).OnComplete(() =>
                {
                    PlayedEffectLabel.DOFade(1, 0.5f);
                });
            });

            // Starts at 1, so badge n starts its animator after n×0.3 s and freezes one second
            // later, fading to 0.2 alpha; for example, the third badge runs from 0.9 s to 1.9 s.
            int imageIndex = 1;
            foreach (var item in PlayedEffectImages)
            {
                var effectRowOuter = item.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<CanvasGroup>();
                var effectImgFront = item.gameObject.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
                var effImgLight = item.gameObject.FindGameObjectChildWithTag(TT.ThirdImage);
                var effImgAnim = item.gameObject.FindGameObjectChildWithTag(TT.FourthImage);
                
                effImgAnim.gameObject.SetActive(true);
                effImgAnim.GetComponent<CanvasGroup>().alpha =1;

                effectRowOuter.alpha = 0;
                effectImgFront.gameObject.SetActive(false);
                effImgLight.gameObject.SetActive(false);
                DOVirtual.DelayedCall(imageIndex * 0.3f, () =>
                {
                    effImgAnim.GetComponent<Animator>().enabled = true;
                    // Starts the animator at a random normalized time between 0 and 1, so the
                    // badges don't move in step.
                    effImgAnim.GetComponent<Animator>().Play("", -1, Random.Range(0f,1f));
                });
                DOVirtual.DelayedCall(imageIndex * 0.3f + 1, () =>
                {
                    effImgAnim.GetComponent<Animator>().enabled = false;
                    effImgAnim.GetComponent<CanvasGroup>().DOFade(0.2f, 1);
                });
                imageIndex++;
            }

            // Rows stay hidden until ShowRowAndEffect reveals them one at a time.
            foreach (var item in PlayedEffectRows)
            {
                item.alpha = 0;
            }

            // titolo della carta
            CardEffectsTitle.text = focusedCard.Description() ?? "";
            CardEffectsLabel.text = I18n.T("CARD_EFFECT");

            //play feedback UI animation
            var atBadge = 0;
            FeedbackContainerRoot.FadeInCallback(UI.FadeMedium, () =>
                {
                    FVAudioManager.Play("CROWD_APPLAUSE", false);
                    FVAudioManager.Play("META_SPACE_DRONE_01_EFFECT", true);

                    // Rows and badges are assigned in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, TT.RelativeFinNum> prop in focusedCard.GetAlteredDimensions())
                    {
                        ShowRowAndEffect(atBadge, prop.Value, prop.Key);
                        atBadge++;
                    }

                    // After the loop, atBadge equals the number of altered dimensions, so the
                    // closer appears once the last row, started at atBadge−1 s, has had FadeSlow
                    // to show. With three alterations that is 3 + FadeSlow seconds, and the true
                    // argument makes the timer ignore Time.timeScale.
                    DOVirtual.DelayedCall( atBadge + UI.FadeSlow, ()=>
                    {
                        closeCardEnabled = true;
                        CloserButton.gameObject.SetActive(true);
                        if (FVManager.I().IsHDVersion)
                        {
                            // In the HD version, input returns 0.2 s after the closer appears.
                            DOVirtual.DelayedCall(0.2f, () =>
                            {
                                InputManager.InputCollectRemapRaise.I.EnableInput(true);
                                Delogger.Log("INPUT", "true");
                            }, true);
                        }

                    }, true) ;
                }
            );

            // Stored last; nothing reads it until the close sequence, which can only start after
            // the delayed calls above.
            latestCardFeedbackCallback = callback;
        }

        /// <summary>
        /// Shows one card row and its badge after atBadge seconds, swapping the idle animation set
        /// up in FeedbackOnCard for the badge's front image and light.
        /// </summary>
        private void ShowRowAndEffect(int atBadge, TT.RelativeFinNum propValue, string propName)
        {
            // The integer value of the relative change; its sign picks the text and colours below.
            int change = (int)propValue;

            DOVirtual.DelayedCall(atBadge, () =>
            {
                var rowOuter = PlayedEffectRows[atBadge];
                var rowOuterBackPanel = rowOuter.GetComponent<Image>();
                rowOuterBackPanel.SetAlpha(0f);
                rowOuter.alpha = 1;
                rowOuter.gameObject.FindGameObjectChildWithTag(TT.FirstText).GetComponent<TextMeshProUGUI>().text =  I18n.T("CARD_FEEDBACK_LABEL_" + propName);
                var rowValue = rowOuter.gameObject.FindGameObjectChildWithTag(TT.SecondText).GetComponent<TextMeshProUGUI>();

                var effImg = PlayedEffectImages[atBadge];
                var effectImgOuter = effImg.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<CanvasGroup>();
                var effectImgFront = effImg.gameObject.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
                var effImgLight = effImg.gameObject.FindGameObjectChildWithTag(TT.ThirdImage);
                var effImgAnim = effImg.gameObject.FindGameObjectChildWithTag(TT.FourthImage);
               
                effectImgOuter.alpha = 1;
                effectImgFront.gameObject.SetActive(true);
                effImgLight.gameObject.SetActive(true);
                effImgAnim.gameObject.SetActive(false);
                
                // The symbol is looked up by the same dimension name used for the label; if no
                // sprite is found, the badge image is left unchanged and the miss is only logged.
                var spriteEff = FVManager.I().CardImages.GetSpriteForEffectSymbol(propName);
                if(spriteEff != null)
                {
                    effImg.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<Image>().overrideSprite = spriteEff;
                }
                else
                {
                    Delogger.Log("spriteForEffectSymbol not found", propName);
                }
                

                // Only strictly positive changes get a '+' and PositiveEffect; zero and negatives
                // use NegativeEffect. For example, 2 shows '+2', -1 shows '-1' and 0 shows '0'.
                if (change > 0)
                {
                    rowValue.text = "+" + change;
                    rowOuterBackPanel.SetColor(PositiveEffect, 0);
                    effectImgFront.SetColor(PositiveEffect, 1);
                }
                else
                {
                    rowValue.text = "" + change;
                    rowOuterBackPanel.SetColor(NegativeEffect, 0);
                    effectImgFront.SetColor(NegativeEffect, 1);
                }
                // The badge punches in only after the panel fade finishes, while the row punches
                // straight away.
                rowOuterBackPanel.DOFade(1, UI.FadeSlow).OnComplete(() =>
                {
                    effImg.transform.DOPunchScale(new Vector3(0.6f, 0.6f),.4f,2,.5f);
                    effImg.gameObject.SetActive (true);
                });
                rowOuter.transform.DOPunchScale(new Vector3(0.3f, 0.3f), .2f, 2, .5f);
                rowOuter.gameObject.SetActive(true);

            }, true);
             
        }

        /// <summary>
        /// Called from the card panel's closer. In the HD version, input is switched off before the
        /// flag check; the flag lets only the first call after FeedbackOnCard's delay go on to the
        /// teams screen.
        /// </summary>
        public void CloseFeedbackOnCard()
        {
            if (FVManager.I().IsHDVersion)
            {
                Delogger.Log("INPUT", "false");
                InputManager.InputCollectRemapRaise.I.EnableInput(false);
            }

            if (!closeCardEnabled)
            {
                return;
            }
            closeCardEnabled = false;

	        ShowTeamsStateAfterCard();
        }
        public void ShowTeamsStateAfterCard()
        {

            // IsCalcHome decides whether the calc config or the opponent config fills the home
            // slot, for logos and for stats alike.
            var currentMatch = TheMatch.I.RS;
            // The teams screen cannot be closed during its first second.
            DOVirtual.DelayedCall(1, () =>
            {
                closeEnabled = true;
            },true);

            //title and note
            DimensionFeedbackTitle.text = I18n.T("POWER_BALANCE");
            DimensionFeedbackNote.text = "*" + I18n.T("POWER_BALANCE_NOTE");

            //teams

            Home.overrideSprite = currentMatch.IsCalcHome ? currentMatch.CalcConfig.Logo : currentMatch.OppConfig.Logo;
            Away.overrideSprite = !currentMatch.IsCalcHome ? currentMatch.CalcConfig.Logo : currentMatch.OppConfig.Logo;

            if (FVManager.I().IsHDVersion)
            {
                // HD colour strips follow the team, not the side: the calc team is dark red and
                // the opponent dark blue.
                HomeColor.color = currentMatch.IsCalcHome ? UI.DarkRed : UI.DarkBlue;
                AwayColor.color = !currentMatch.IsCalcHome ? UI.DarkRed : UI.DarkBlue;
            }
            TeamMatchState homeMS = currentMatch.IsCalcHome ? currentMatch.CalcLocalMatchState : currentMatch.OppLocalMatchState;
            TeamMatchState awayMS = !currentMatch.IsCalcHome ? currentMatch.CalcLocalMatchState : currentMatch.OppLocalMatchState;


            //stats row
            atBadge = 0;
            // The starred rows match the asterisk put in front of POWER_BALANCE_NOTE.
            ShowRow(Statrow[atBadge], homeMS.Karma, awayMS.Karma, "KarmaLevelDelta", true);
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Chaos, awayMS.Chaos, "ChaosLevelDelta", true);

            atBadge++;
            ShowRow(Statrow[atBadge], (int)homeMS.AthleticCondition, (int)awayMS.AthleticCondition, "AthleticConditionDelta", true);
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.DominanceBonus, awayMS.DominanceBonus, "DominanceBonusIfSucceeds");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.PassingSkill, awayMS.PassingSkill, "PassingSkillDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.TechnicalSkill, awayMS.TechnicalSkill, "TechnicalSkillDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.TacticalSkill, awayMS.TacticalSkill, "TacticalSkillDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Stamina, awayMS.Stamina, "StaminaDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Aerial, awayMS.Aerial, "AerialDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Attack, awayMS.Attack, "AttackDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Midfield, awayMS.Midfield, "MidfieldDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Defense, awayMS.Defense, "DefenseDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Goalkeeping, awayMS.Goalkeeping, "GoalkeepingDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.FreeKickPenalty, awayMS.FreeKickPenalty, "FreeKickPenaltyDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.TeamHarmony, awayMS.TeamHarmony, "TeamHarmonyDelta");
            atBadge++;
            ShowRow(Statrow[atBadge], homeMS.Robustness, awayMS.Robustness, "RobustnessLikelihoodDelta");


            // Hides the card panel before the stats canvas fades in; CloseTeamsStateAfterCard
            // re-activates it.
            FeedbackContainerRoot.gameObject.SetActive(false);
            DimensionStateCanvas.FadeIn(UI.FadeFast, false, 2f, 0.5f, 1f);

            if (FVManager.I().IsHDVersion)
            {
                // HD input and focus come back half a second after the canvas starts fading in.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    InputManager.InputCollectRemapRaise.I.EnableInput(true);
                    FocusOnCloseTeamStats();
                }, true);
            }
        }

        //row and value based
        private void ShowRow(GameObject row, int homeValue, int awayValue, string propName, bool showStar = false) {
            // Scales both bars by the larger value, at least 1. Home 3 and away 5 fill 0.6 and
            // 1.0, while both 0 use a max of 1 and stay empty.
            ShowRow(row, homeValue, awayValue, Mathf.Max(Mathf.Max(homeValue, awayValue), 1), propName, showStar);
        }

        //row and value based
        private void ShowRow(GameObject row, OL.TT.FinNum homeValue, OL.TT.FinNum awayValue, string propName, bool showStar = false)
        {
            // FinNum values are drawn against FinNum.Three as a full bar.
            ShowRow(row, (int)homeValue, (int)awayValue, (int)OL.TT.FinNum.Three, propName, showStar);
        }

        /// <summary>
        /// Worker for both overloads: sets the symbols, highlights dimensions the focused card
        /// altered, colours the sides and animates the fills.
        /// </summary>
        private void ShowRow(GameObject row, float homeValue, float awayValue, float max, string propName, bool showStar = false)
        {
            var currentMatch = TheMatch.I.RS;

            //symbol

            var symbol = FVManager.I().CardImages.GetSpriteForEffectSymbol(propName);
            var imgHome = row.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<Image>();
            imgHome.overrideSprite = symbol;

            var imgAway = row.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
            imgAway.overrideSprite = symbol;

            var rowBackground = row.FindGameObjectChildWithTag(TT.FifthImage).GetComponent<Image>();

            // focusedCard is the card from the last FeedbackOnCard, so highlights match the card
            // panel just shown.
            var alterations = this.focusedCard.GetAlteredDimensions();
            if (alterations.Keys.Contains(propName))
            {
                imgHome.SetAlpha(1);
                imgAway.SetAlpha(1);

                // As in the card panel, only positive changes pulse green; zero or negative pulse
                // red.
                if ((int)alterations[propName] > 0)
                {
                    DOVirtual.DelayedCall(1, () =>
                    {
                        rowBackground.color = UI.PaleGreenish;
                        rowBackground.SetAlpha(0f);
                        // The pulse loops forever between 0 and 0.8 alpha; the shared id lets
                        // CloseTeamsStateAfterCard kill every row's pulse in one call.
                        rowBackground.DOFade(0.8f, 2).SetLoops(-1, LoopType.Yoyo).SetId("TeamsStateAfterCard");
                    }, true);
                }
                else
                {
                    DOVirtual.DelayedCall(1, () =>
                    {
                        rowBackground.color = UI.PaleReddish;
                        rowBackground.SetAlpha(0f);
                        rowBackground.DOFade(0.8f, 2).SetLoops(-1, LoopType.Yoyo).SetId("TeamsStateAfterCard");
                    }, true);
                }
            }
            else
            {
                // Dimensions the card did not alter get dimmed icons and no background.
                rowBackground.SetAlpha(0f);
                imgHome.SetAlpha(0.4f);
                imgAway.SetAlpha(0.4f);
            }

            //value and fill
            var homefill = row.FindGameObjectChildWithTag(TT.ThirdImage).GetComponent<Image>();
            homefill.fillAmount = 0;

            var awayfill = row.FindGameObjectChildWithTag(TT.FourthImage).GetComponent<Image>();
            awayfill.fillAmount = 0;

            // Bars follow the team, not the side: the calc team is reddish and the opponent
            // blueish.
            if (currentMatch.IsCalcHome)
            {
                homefill.color = UI.PaleReddish;
                awayfill.color = UI.PaleBlueish;
            }
            else
            {
                homefill.color = UI.PaleBlueish;
                awayfill.color = UI.PaleReddish;
            }

            // The delay is fixed from the atBadge field when called, staggering rows by 0.15 s:
            // row 0 fills at 0.5 s and row 15 at 2.75 s.
            DOVirtual.DelayedCall(0.5f + (atBadge * 0.15f), () =>
            {
                homefill.DOFillAmount(homeValue / max, 0.5f);
                awayfill.DOFillAmount(awayValue / max, 0.5f);
            }, true);

            //label
            row.FindGameObjectChildWithTag(TT.FirstText).GetComponent<TextMeshProUGUI>().text = I18n.T("CARD_FEEDBACK_LABEL_" + propName) + (showStar ? "*" : "");
        }

        
        /// <summary>
        /// Acts once per teams screen, and not before the one-second delay set in
        /// ShowTeamsStateAfterCard.
        /// </summary>
        public void CloseTeamsStateAfterCard()
        {
            if (!closeEnabled)
            {
                return;
            }
            closeEnabled = false;
           
            if (FVManager.I().IsHDVersion)
            {
                InputManager.InputCollectRemapRaise.I.EnableInput(false);

            }

	        // The drone stops and the caller's callback runs before the cover animation, so the
	        // caller resumes while the screen is still fading.
	        FVAudioManager.FadeOut( "META_SPACE_DRONE_01_EFFECT" );
            //controll
            latestCardFeedbackCallback.Invoke();

            //animation
            Cover.DOFade(1, UI.FadeFast).OnComplete(() =>
            {

                // Behind the fully opaque cover, the canvases are hidden and the card root is
                // re-activated. A zero-length fade then sets the root to alpha 0, the state
                // FeedbackOnCard expects for the next card.
                DimensionStateCanvas.gameObject.SetActive(false);
                FeedbackContainer.gameObject.SetActive(false);
                FeedbackContainerRoot.gameObject.SetActive(true);

                FeedbackContainerRoot.FadeOut(0f, () =>
                {

                    // Restores the ambience level saved in FeedbackOnCard.
                    DeAudioManager.GetAudioGroup(FVAudioManager.GROUP_AMBIENCE).FadeTo(ambientVolume, 1.5f);

                    Cover.DOFade(0, UI.FadeFast).OnComplete(() =>
                    {
                            //reset state
                            DOTween.Kill("TeamsStateAfterCard");
                        // Clears every row background after killing the pulses, so the next teams
                        // screen starts unhighlighted; BackToMatch runs last.
                        foreach (var row in Statrow)
                        {
                            row.FindGameObjectChildWithTag(TT.FifthImage).GetComponent<Image>().SetAlpha(0f);
                        }

                        BackToMatch();
                    });
                });
            });
        }

        /// <summary>
        /// HD only: hands focus to the MatchReportInput found in the scene.
        /// </summary>
        void FocusOnCloseTeamStats()
        {
            if (FVManager.I().IsHDVersion)
            {
                FindObjectOfType<MatchReportInput>().FocusOnCloseTeamStats();
            }
        }

        /// <summary>
        /// HD only: returns control to MatchReportInput once the screen is fully cleared.
        /// </summary>
        void BackToMatch()
        {
            if (FVManager.I().IsHDVersion)
            { 
                FindObjectOfType<MatchReportInput>().BackToMatch();
            }
        }

        #endregion
    }
}

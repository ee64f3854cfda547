/*
 * Shows a match event as typed commentary and reacts to it on the pitch and in the interface.
 * WriteMatchLog reads the user-interface references from MatchUIManager and caches where the two
 * commenters rest the first time it runs. It then has WriteMainAndColorLog build the typing config
 * for the main text and starts it. WriteMainAndColorLog sets the crowd stands, the whistle, the
 * screen cover and the ball pause. When the main text finishes, the colour text is written next if
 * there is one, with the commenters moved apart and then back; otherwise CloseMatchLogWriting
 * runs. The shared flags MatchUIManager.I.EndTyping and me.HasBeenPrinted end either text early.
 */
using DG.DeAudio;
using DG.Tweening;
using OL;
using static OL.TT;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public static class MatchWriteLog
    {
        public static void WriteMatchLog(MatchEvent me, Action callback = null)
        {
            var RS = TheMatch.I.RS;
            TextMeshProUGUI pitchText = MatchUIManager.I.InfoPitchText;
            var tip1 = MatchUIManager.I.CommentersInfoTip1;
            var tip2 = MatchUIManager.I.CommentersInfoTip2;
            // A stored Y of zero counts as "not cached yet", so both rest positions are read from
            // the live transforms once. Later moves offset from these values and then return the
            // commenters to them.
            if (Mathf.Approximately(MatchUIManager.I.MainCommenterPosY, 0))
            {
                MatchUIManager.I.MainCommenterPosY = MatchUIManager.I.MainCommenterImage.transform.localPosition.y;
                MatchUIManager.I.ColourCommenterPosY = MatchUIManager.I.ColourCommenterImage.transform.localPosition.y;
            }

            // The top layout is used here, and the colour text's completion callback is held back
            // an extra 1 second.
            var reveal = WriteMainAndColorLog(me, pitchText, tip1, tip2, MatchUIManager.I.MainCommenterImage, MatchUIManager.I.ColourCommenterImage, MatchUIManager.I.MainCommenterAnimator, MatchUIManager.I.ColourCommenterAnimator, MatchUIManager.I.MainCommenterPosY, MatchUIManager.I.ColourCommenterPosY, true, 1f, callback, RS);
            // Only text longer than 5 characters sets the main commenter's state to 1.
            // CallbackOnTypeEnded sets it back to 0, so shorter text leaves the animator in
            // whatever state it already has.
            if (me.GetContent().Length > 5)
            {
                MatchUIManager.I.MainCommenterAnimator.SetInteger("CommenterState", 1);
            }
            // The main reveal is started only here, because WriteMainAndColorLog returns its
            // config without running it.
            RevealCharacters(reveal);
        }

        /// <summary>
        /// Returns the main-text config unstarted, and the caller must run it. The colour-text
        /// reveal is built and started inside, once the main text has finished. callbackOnTypeEnded
        /// is added only to the colour reveal, so it never runs for an event without colour
        /// content.
        /// </summary>
        public static RevealCharactersConfig WriteMainAndColorLog(MatchEvent me, TextMeshProUGUI pitchText, Image tip1, Image tip2, SpriteRenderer MainCommenterImage, SpriteRenderer ColourCommenterImage, Animator MainCommenterAnimator, Animator ColourCommenterAnimator, float MainCommenterPosY, float ColourCommenterPosY, bool isTop, float additionalDelayOnCompletionCallbackColour, Action callback, TheMatchRunningState RS, Action callbackOnTypeEnded = null)
        {
            var UI = FVManager.I().UISettings;

            AnimateStands(me, RS);
            #region Whistle
            if (!me.GetRefereeWhistle().IsNullOrWhitespace())
            {
                FVAudioManager.Play(me.GetRefereeWhistle());
                // After a 0.3 second delay, one medium haptic impulse fires on each loop, repeated
                // WhistleTimes times.
                DOVirtual.DelayedCall(0.3f, () => { PlatformHapticManager.I.TriggerImpactMedium(); }).SetLoops(me.WhistleTimes);
            }
            #endregion

            GameObject mco = MainCommenterImage.gameObject;
            GameObject cco = ColourCommenterImage.gameObject;

            tip1.gameObject.SetActive(false);
            tip2.gameObject.SetActive(false);
            pitchText.text = "";

            string mainContent = me.GetContent();
            // The skip flag is cleared so that a skip requested for an earlier event does not end
            // this text at once through VerifyEndTypeNow.
            MatchUIManager.I.EndTyping = false;
            MatchUIManager.I.CommentingCover.DOFade(0.7f, UI.FadeMedium);
            // Scales the background's parent to 1.05 for 0.1 seconds, and the 2 yoyo loops bring
            // it back to its starting scale as a single pulse.
            MatchUIManager.I.CommentingBackground.rectTransform.parent.DOScale(new Vector3(1.05f, 1.05f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo);
            // Freezes the ball animation while the text is shown. CloseMatchLogWriting sets the
            // speed back to 1.
            BallAnimationManager.I.BallAnimator.speed = 0f;

            string colourContent = me.GetColourContent();
            bool hasColorContent = !string.IsNullOrEmpty(colourContent);
            // The pause after typing is skipped only when there is no colour text and the event
            // stays visible. In every other case TextCharInducedPause is used.
            var mainReveal = new RevealCharactersConfig(pitchText, mainContent, UI.TextCharWriteSpeedSlow, hasColorContent ? UI.TextCharInducedPause : me.WillRemainVisible ? 0 : UI.TextCharInducedPause)
            {
            #region When the text writing is finished
                CallbackOnCompletionAfterPause = () =>
                {
                    MatchUIManager.I.FlashFeedback(true, RS.CalcConfig.AverageMalus(), RS.LastComputedTotalPowerCalc);
                    MatchUIManager.I.FlashFeedback(false, RS.OppConfig.AverageMalus(), RS.LastComputedTotalPowerOpp);
                    if (me.DoPowerFlashes)
                    {
                        // Each tween takes 0.5 seconds over 6 yoyo loops, giving three reddish
                        // flashes that end on the original colour after 3 seconds.
                        MatchUIManager.I.FlashFeedbackPowerBackgroundCalc.DOColor(UI.Reddish, 0.5f).SetLoops(6, LoopType.Yoyo);
                        MatchUIManager.I.FlashFeedbackPowerBackgroundOpponent.DOColor(UI.Reddish, 0.5f).SetLoops(6, LoopType.Yoyo);
                    }

                    //if the match description have also a colour description, do it after a little pause
                    if (hasColorContent)
                    {
                        // Waits half a second after the main text's pause before the colour text
                        // starts.
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            WriteColourContent();
                        });
                    }

                    //if the event has no colour description, it closes the window
                    else
                    {
                        CloseMatchLogWriting(me, callback);
                    }
                },
            #endregion When the text writing is finished
            #region When the pausing between main content and color content ended
                CallbackOnTypeEnded = () =>
                {
                    // Runs when typing ends, before the pause. It puts the main commenter back in
                    // state 0 and fills tip1 from empty to full over 0.3 seconds.
                    MainCommenterAnimator.SetInteger("CommenterState", 0);
                    //show action button
                    tip1.gameObject.SetActive(true);
                    tip1.fillAmount = 0;
                    tip1.DOFillAmount(1, 0.3f).SetEase(Ease.InOutSine);
                },
            #endregion When the pausing between main content and color content ended
            #region VerifyEndTypeNow & the skipping method
                VerifyEndTypeNow = () =>
                {
                    // Typing finishes at once when the event is already marked as printed or a
                    // skip has been requested.
                    return me.HasBeenPrinted || MatchUIManager.I.EndTyping;
                }
            };
            #endregion VerifyEndTypeNow & the skipping method
            #region skip description

            // A local function, so it captures the event, the UI references and the positions, and
            // the completion lambda above can call it even though it is declared afterwards.
            void WriteColourContent()
            {
                tip1.gameObject.SetActive(false);
                pitchText.text = "";

                // Picks one of four offsets from the screen shape and the layout, and the bottom
                // layout's offset doubles on HD. For example, not thinner than HD, bottom layout
                // and HD gives 0.58 × 2 = 1.16, so the main commenter moves down and the colour
                // commenter moves up by 1.16.
                var posDiveIMG = OuterCanvasesManager.ThinnerThanHd ? isTop ? 0.08181818f : 0.45f : isTop ? 0.10545454f : 0.58f;
                if (FVManager.I().IsHDVersion && !isTop)
                {
                    posDiveIMG *= 2;
                }
                mco.transform.DOLocalMoveY(MainCommenterPosY - posDiveIMG, UI.FadeFast);
                // The pulse, tip2 and the colour typing all wait until the colour commenter has
                // finished moving.
                cco.transform.DOLocalMoveY(ColourCommenterPosY + posDiveIMG, UI.FadeFast).OnComplete(() =>
                {
                    MatchUIManager.I.CommentingBackground.rectTransform.parent.DOScale(new Vector3(1.05f, 1.05f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo);
                    tip2.gameObject.SetActive(true);
                    tip2.fillAmount = 0;
                    tip2.DOFillAmount(1, 0.3f).SetEase(Ease.InOutSine);
                    var colourReveal = new RevealCharactersConfig(pitchText, colourContent, UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
                    {
                        AdditionalDelayOnCompletionCallback = additionalDelayOnCompletionCallbackColour,
                    #region When the writing of color content finished
                        CallbackOnCompletionAfterPause = () =>
                        {
                            // Closing happens before the layout is reset. After it, the text is
                            // cleared, the right margin goes back to 40 in both layouts, and the
                            // commenters return one after the other.
                            CloseMatchLogWriting(me, callback);                            

                            pitchText.text = "";
                            tip2.gameObject.SetActive(false);
                            pitchText.margin = new Vector4(isTop ? 160 : 80, pitchText.margin.y, 40, pitchText.margin.w);
                            pitchText.alignment = TextAlignmentOptions.Left;
                            // The colour commenter returns first, and the main commenter starts
                            // moving only once that move is complete.
                            cco.transform.DOLocalMoveY(ColourCommenterPosY, UI.FadeFast).OnComplete(() =>
                            {
                                mco.transform.DOLocalMoveY(MainCommenterPosY, UI.FadeFast);
                            });
                        },
                    #endregion When the writing of color content finished
                    #region VerifyEndTypeNow & the skipping method
                        VerifyEndTypeNow = () =>
                        {
                            return me.HasBeenPrinted || MatchUIManager.I.EndTyping;
                        }
                    };
                    #endregion VerifyEndTypeNow & the skipping method
                    // While the colour text is typed, the top layout uses a 160 right margin and
                    // the bottom layout uses 40.
                    pitchText.margin = new Vector4(isTop ? 160 : 80, pitchText.margin.y, isTop ? 160 : 40, pitchText.margin.w);
                    pitchText.alignment = TextAlignmentOptions.Left;
                    ColourCommenterAnimator.SetInteger("CommenterState", 1);
                    colourReveal.CallbackOnTypeEnded = () =>
                    {
                        ColourCommenterAnimator.SetInteger("CommenterState", 0);
                    };
                    // Delegate combination runs the animator reset first and then the caller's
                    // callback. Adding null changes nothing.
                    colourReveal.CallbackOnTypeEnded += callbackOnTypeEnded;
                    RevealCharacters(colourReveal);
                });
            };
            #endregion skip description
            return mainReveal;
        }

        /// <summary>
        /// Sets each stand's animator to the state for the ball owner or for the other side, and
        /// starts matching crowd sounds. A stand already in state 3 keeps its state and triggers no
        /// sound.
        /// </summary>
        private static void AnimateStands(MatchEvent me, TheMatchRunningState RS)
        {
            #region Stands
            var ballOwnerState = (int)me.BallOwnerStandState;
            var ballNotOwnerState = (int)me.BallNotOwnerStandState;

            // Audio groups 7 and 8 are stopped before any new crowd sound for this event is
            // started.
            DeAudioManager.Stop((DeAudioGroupId)7);
            DeAudioManager.Stop((DeAudioGroupId)8);

            // Compares two booleans. If the event concerns Calc and Calc plays at home, or it
            // concerns the opponent and Calc plays away, the South stand gets the owner's state;
            // otherwise the North stand does.
            if (me.ConcerningCalc == RS.IsCalcHome)
            {
                if (PitchManager.I.SouthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.SouthStand.SetInteger("StandState", ballOwnerState);
                    if (ballOwnerState == (int)MatchEvent.SupportersState.EXCITED)
                    {
                        FVAudioManager.Play("DRUM_RITUAL", true);
                    }
                    else if (ballOwnerState == (int)MatchEvent.SupportersState.APPLAUSE)
                    {
                        FVAudioManager.Play("CROWD_APPLAUSE");
                    }
                }
                if (PitchManager.I.NorthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.NorthStand.SetInteger("StandState", ballNotOwnerState);
                    if (ballNotOwnerState == (int)MatchEvent.SupportersState.EXCITED)
                    {
                        FVAudioManager.Play("DRUM_RITUAL", true);
                    }
                    else if (ballNotOwnerState == (int)MatchEvent.SupportersState.APPLAUSE)
                    {
                        FVAudioManager.Play("CROWD_APPLAUSE");
                    }
                }
            }
            else
            {
                if (PitchManager.I.NorthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.NorthStand.SetInteger("StandState", ballOwnerState);
                    if (ballOwnerState == (int)MatchEvent.SupportersState.EXCITED)
                    {
                        // Only this branch adds SUPPORTER_EXCITED next to the drums; the
                        // South-owner branch above plays drums alone.
                        FVAudioManager.Play("SUPPORTER_EXCITED", true);
                        FVAudioManager.Play("DRUM_RITUAL", true);
                    }
                    else if (ballOwnerState == (int)MatchEvent.SupportersState.APPLAUSE)
                    {
                        FVAudioManager.Play("CROWD_APPLAUSE");
                    }
                }
                if (PitchManager.I.SouthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.SouthStand.SetInteger("StandState", ballNotOwnerState);
                    if (ballNotOwnerState == (int)MatchEvent.SupportersState.EXCITED)
                    {
                        FVAudioManager.Play("SUPPORTER_EXCITED", true);
                        FVAudioManager.Play("DRUM_RITUAL", true);
                    }
                    else if (ballNotOwnerState == (int)MatchEvent.SupportersState.APPLAUSE)
                    {
                        FVAudioManager.Play("CROWD_APPLAUSE");
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Removes the dim cover and resumes the ball animation. Then it runs the callback and,
        /// after a delay, writes the event into the match log.
        /// </summary>
        private static void CloseMatchLogWriting(MatchEvent me, Action callback)
        {
            var UI = FVManager.I().UISettings;

            MatchUIManager.I.CommentingCover.DOFade(0, UI.FadeMedium);
            #region play ball and pitch animations

            BallAnimationManager.I.BallAnimator.speed = 1f;

            #endregion
            #region Emulator Animation

            // An event with an emulator animation delays the callback by
            // EmulatorDescriptionPostPause; any other event calls it at once.
            if (me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.None)
            {
                DOVirtual.DelayedCall(TheMatch.I.Config.EmulatorDescriptionPostPause, () =>
                {
                    callback?.Invoke();
                });
            }
            else
            {
                callback?.Invoke();
            }
            #endregion Emulator Animation

            #region Log Animation

            // The log entries are always added after EmulatorDescriptionPostPause, whether or not
            // the event has an emulator animation. The colour entry is added only when there is
            // colour text, and the outer match logs are refreshed afterwards.
            DOVirtual.DelayedCall(TheMatch.I.Config.EmulatorDescriptionPostPause, () =>
            {
                // descrizione giornalistico
                MatchLog.AddMatchLog(true, me.HappenedAtMinute, me.ConcerningCalc, me.GetContent());
                // descrizione colorata
                if (!string.IsNullOrEmpty(me.GetColourContent()))
                {
                    MatchLog.AddMatchLog(false, me.HappenedAtMinute, me.ConcerningCalc, me.GetColourContent());
                }
                OuterCanvasesManager.I.UpdateMatchLogs();
            });

            #endregion
        }
    }
}

/*
 * Shows the current teams' action one event at a time. UpdateUIAndDoCallbacks starts at the first
 * unprinted event. Show updates the top info and team descriptions and writes the log, then marks
 * the event printed. It then plays the emulator, updates the pitch, or moves on directly. Each
 * path reaches Next, which runs the event's callback and shows the following event. Past the last
 * event, the action is reset and TheMatch is told the events are displayed. The writing flag keeps
 * two walks from running at once, and Reset clears it.
 */
using System;
using System.Linq;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>Shows the current action's events one after the other: commentary, pitch, emulator.</summary>
    public static class MatchEventUIWriter
    {
        /// <summary>
        /// True from the start of a walk until it passes the last event, or until Reset is called.
        /// </summary>
        static bool writing;

        public static void UpdateUIAndDoCallbacks()
        {
            // A call while a walk is running is ignored; that walk will reach any events added
            // meanwhile.
            if (writing) return;
            var RS = TheMatch.I.RS;
            var at = RS.CreateATeamsActionIfNeeded().MatchEvents.FindIndex(e => !e.HasBeenPrinted);
            // With no unprinted event, nothing starts and the player buttons are left as they are.
            if (at < 0) return;
            writing = true;
            MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
            Show(at, RS);
        }

        static void Show(int at, TheMatchRunningState RS)
        {
            var events = RS.CreateATeamsActionIfNeeded().MatchEvents;
            // The count is read again at each step, so events added during the walk are still
            // shown. The flag is cleared before OnEventsDisplayed, so anything that call triggers
            // can start a new walk.
            if (at >= events.Count)
            {
                writing = false;
                RS.ResetAteamsAction();
                TheMatch.I.OnEventsDisplayed();
                return;
            }
            var me = events[at];
            MatchUIManager.I.matchEventNowInUI = me;
            MatchUIManager.I.UpdateTopInfo(me, RS);
            MatchUIManager.I.UpdateTeamDescriptions(RS);
            // The event is marked printed only once its log line has been written, and only then
            // does the display continue.
            MatchWriteLog.WriteMatchLog(me, () =>
            {
                me.HasBeenPrinted = true;
                if (me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.None)
                    RunEmulator(at, me, RS);
                else if (me.OnPitch)
                    PitchManager.I.UpdateFields(me.ConcerningCalc, RS.IsCalcHome == RS.IsFirstHalf(), me.Zone, () => Next(at, me, RS));
                else
                    Next(at, me, RS);
            });
        }

        static void Next(int at, MatchEvent me, TheMatchRunningState RS)
        {
            me.CallbackOnDisplay?.Invoke();
            Show(at + 1, RS);
        }

        static void RunEmulator(int at, MatchEvent me, TheMatchRunningState RS)
        {
            var em = EmulatorManagerForWorld.I;
            var UI = FVManager.I().UISettings;
            // The event and its index are stored on the emulator, matching the arguments of
            // MessagePostAnimations, which continues the walk from there.
            em.MatchEventForCallback = me;
            em.AtEventForCallback = at;
            // A failed event counts as a missed goal, except for the two team-entrance animations.
            em.MissedGoal = !me.EmulatorSuccess && me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.ENTER_FIELD_ATTACKERS
                                                && me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.ENTER_FIELD_DEFENDERS;

            PitchManager.I.ActionSymbols.gameObject.SetActive(false);
            MatchUIManager.I.BottomCommenters.gameObject.SetActive(true);
            em.EmulatorCamera.gameObject.SetActive(true);
            em.EmulatorWorld.gameObject.SetActive(true);
            em.Tunnell.gameObject.SetActive(me.EmulatorHasTunnel);
            em.Announcements.gameObject.SetActive(true);
            em.AnnouncementText.text = "";
            TT.RevealCharacters(new TT.RevealCharactersConfig(em.AnnouncementText, me.EmulatorAnnouncement, UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause));
            MatchUIManager.I.CommentatorMessage.text = me.GetContent();
            MatchUIManager.I.CommentatorMessagePanel.DOFade(1f, UI.FadeFast);
            MatchUIManager.I.CommentatorMessage.DOFade(1f, UI.FadeFast);
            MatchUIManager.I.EmulatorSpotLight.DOFade(1f, UI.FadeFast);
            em.EmulatorMask.DOFade(1f, UI.FadeFast);
            MatchUIManager.I.MatchUIBorder.DOFade(0f, 0.5f);
            TT.FadeIn(MatchUIManager.I.MatchUICover, UI.FadeFast);
            if (me.EmulatorAnimationCloseByHand)
                TT.FadeIn(MatchUIManager.I.EmulatorCover, UI.FadeFast);

            var group = me.EmulatorAnimation.ToString();
            // The configs whose group name equals the animation's enum name are collected, and one
            // is chosen at random (the int upper bound is exclusive).
            var configs = em.AllConfigs.Where(c => c.Group == group).ToArray();
            EmulatorManager.RestoreConfig(configs[UnityEngine.Random.Range(0, configs.Length)]);
            em.Run(me.EmulatorSuccess, me.EmulatorDefenceKeepsPossession);
        }

        /// <summary>Called when the emulator has played an event: goes on with the next events once the emulator is closed.</summary>
        public static void MessagePostAnimations(int atEvent, MatchEvent me, TheMatchRunningState RS, bool waitEmulatorClosed)
        {
            MatchUIManager.I.EmulatorCover.gameObject.SetActive(false);
            // The emulator cover is hidden at once; the next event waits for the emulator to close
            // when that is asked.
            WhenEmulatorClosed(waitEmulatorClosed, () => Next(atEvent, me, RS));
        }

        static void WhenEmulatorClosed(bool wait, Action then)
        {
            // Polls every 0.2 seconds until the emulator camera is inactive, then continues.
            if (!wait || !EmulatorManagerForWorld.I.EmulatorCamera.gameObject.activeSelf)
                then();
            else
                DOVirtual.DelayedCall(0.2f, () => WhenEmulatorClosed(true, then));
        }

        /// <summary>A tap on the emulator closes an action that is closed by hand (the teams entering the field).</summary>
        public static void CloseEmulatorByHand()
        {
            var em = EmulatorManagerForWorld.I;
            // Acts only while the action is running and the current event is one that is closed by
            // hand; other taps are ignored.
            if (em.ActionPhase != EmulatorManager.ActionPhaseConst.RUNNING || !em.MatchEventForCallback.EmulatorAnimationCloseByHand) return;
            em.ActionPhase = EmulatorManager.ActionPhaseConst.REFEREE_STOPPED;
            em.OnEmulatorCompleted(EmulatorManager.EmulatorResult.NONE);
            em.FutureActionClose(false);
        }

        /// <summary>Forgets a display left half way (the scene is being left or rebuilt).</summary>
        public static void Reset()
        {
            // Only the flag is cleared; events already marked printed stay marked, so a new walk
            // starts after them.
            writing = false;
        }
    }
}

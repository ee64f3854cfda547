/*
 * Runs the in-world presentation of one emulator run, from the ball reaching the net through an
 * optional replay and back to the pitch view. Awake makes the first instance the static singleton
 * and prepares the effect objects. OnBallInNet animates the net and shakes the camera for goal
 * results. OnEmulatorCompleted turns a missed shot into follow-up match events, shows the goal or
 * announcement effects, and calls LaunchReplay. Update sees the replay finish through the
 * inherited Replaying and ReplayingCompleted flags and schedules StopReplay, which hides the
 * emulator world after ResetReplay. Replay tweens share the id "ReplayFrame" so ResetReplay can
 * kill them together.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    /// Replaying, ReplayingCompleted, ReplayingStartedZoomOut, ReplayStartedOn, LatestResult,
    /// AllActors and Setup come from EmulatorManager, so this class and its base share the replay
    /// state.
    /// </summary>
    public class EmulatorManagerForWorld : EmulatorManager
    {
        [DeHeader("Emulator in world", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold, 11)]
        [DeEmptyAlert] public Camera EmulatorCamera;
        [DeEmptyAlert] public Transform EmulatorWorld;
        [DeEmptyAlert] public SpriteRenderer EmulatorMask;
        [DeEmptyAlert] public SpriteRenderer NorthGoalNet;
        [DeEmptyAlert] public SpriteRenderer SouthGoalNet;
        [DeEmptyAlert] public SpriteRenderer Tunnell;
        [DeEmptyAlert] public SpriteRenderer Shadow;
        [DeEmptyAlert] public SpriteRenderer Replay;
        [DeEmptyAlert] public SpriteRenderer ReplayOverlay;
        [DeEmptyAlert] public SpriteRenderer ReplayFrame;
        public bool EmulatorAttackerIsRed;
        /// <summary>
        /// Picks the net that AnimateNet wobbles and the sign of every camera X offset: true uses
        /// +EmulatorCameraDefaultX, false uses its negation.
        /// </summary>
        public bool EmulatorOrientedNorth;
        [DeEmptyAlert] public Transform Announcements;
        [DeEmptyAlert] public TextMeshPro AnnouncementText;
        [DeHeader("Effects config", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold, 11)]
        [DeEmptyAlert] [SerializeField] private Transform EffectGoal;
        [DeEmptyAlert] [SerializeField] private Transform EffectGoalLabel;
        [DeEmptyAlert] [SerializeField] private SpriteRenderer EffectGoalBadge;
        [DeEmptyAlert] [SerializeField] private TextMeshPro EffectGoalLabelText;
        [DeEmptyAlert] [SerializeField] private Transform EffectNoGoal;
        [DeEmptyAlert] public ParticleSystem EffectGoalParticles;
        [DeHeader("Shake config", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold, 11)]
        public float ShakeDuration;
        public float ShakeXAmplitude;
        public float ShakeYAmplitude;
        public int ShakeTimes;
        /// <summary>
        /// Turned on together with the shake and turned off 0.8 s later.
        /// </summary>
        public Colorful.Glitch EmulatorcameraFX;
        /// <summary>
        /// MatchEventForCallback and AtEventForCallback are read in OnEmulatorCompleted and
        /// StopReplay, so they must be set before the emulator completes.
        /// </summary>
        public EmulatorResult LatestAnimatorMessage;
        public int AtEventForCallback;
        public MatchEvent MatchEventForCallback;
        public bool MissedGoal;
        /// <summary>
        /// Static singleton assigned in Awake; HitWood and OnEmulatorCompleted read MissedGoal and
        /// the possession fields through it.
        /// </summary>
        public static EmulatorManagerForWorld I;

        private void Awake()
        {
            // The first instance to wake wins, so WorldSetup runs only once; a later copy destroys
            // its own GameObject.
            if (I == null)
            {
                I = this;
                WorldSetup();
            }
            else
            {
                Debug.Log("EmulatorManagerForWorld duplicated instance");
                Destroy(gameObject);
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            // ReplayingCompleted is cleared at once, so this block runs only once per replay even
            // though Update runs every frame.
            if (Replaying && ReplayingCompleted)
            {
                ReplayingCompleted = false;
                ReplayingStartedZoomOut = true;
                // The "ReplayFrame" id lets DOTween.Kill in ResetReplay stop this zoom-out if it
                // is still running.
                EmulatorCamera.DOOrthoSize(TheMatch.I.Config.EmulatorCameraReferenceSize(), 0.3f).SetId("ReplayFrame"); 
                EmulatorCamera.transform.DOMove(new Vector3(((EmulatorOrientedNorth)?1:-1)*TheMatch.I.Config.EmulatorCameraDefaultX(), 0f, -10f), 0.3f);
                ReplayFrame.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    ReplayFrame.gameObject.SetActive(false);
                    // Alpha is restored after the frame is hidden, so the frame is opaque again
                    // when it is re-enabled.
                    ReplayFrame.SetAlpha(1);
                });
                FVAudioManager.Stop(SoundType.REPLAY);
                // The 1 s delay lets the 0.3 s zoom-out and 0.5 s frame fade finish before
                // StopReplay tears the view down.
                DOVirtual.DelayedCall(1f, () => this.StopReplay());
            }
        }

        /// <summary>
        /// Base Setup runs first; the goal effects and the replay sprite then start hidden until
        /// OnEmulatorCompleted or LaunchReplay turns them on.
        /// </summary>
        void WorldSetup()
        {
            Setup();
            EffectGoal.gameObject.SetActive(false);
            EffectGoalLabel.gameObject.SetActive(false);
            Vector3 temp;
            temp = EffectGoalLabel.transform.localScale;
            EffectGoalLabel.transform.localScale = temp;
            EffectNoGoal.gameObject.SetActive(false);
            temp = Replay.transform.localScale;
            Replay.transform.localScale = temp;
            Replay.gameObject.SetActive(false);        
        }

        /// <summary>
        /// Only the three goal results, disallowed goals included, wobble the net; 0.2 s later the
        /// camera shakes and the glitch effect runs for 0.8 s. Every other result does nothing
        /// here.
        /// </summary>
        public override void OnBallInNet(EmulatorResult result)
        {
                    if (result == EmulatorResult.GOAL_BUT_OFFSIDE || result == EmulatorResult.GOAL_BUT_ATTACK_FOUL ||
                        result== EmulatorResult.GOAL)
                    {
                        AnimateNet();
                        DOVirtual.DelayedCall(0.2f, () =>
                        {
                            EmulatorCamera.DOShakePosition(ShakeDuration, 
                                new Vector3(ShakeXAmplitude, ShakeYAmplitude, 0), ShakeTimes).SetEase(Ease.Linear);
                            EmulatorcameraFX.enabled = true;
                            DOVirtual.DelayedCall(0.8f, () =>
                            {
                                EmulatorcameraFX.enabled = false;
                            });
                        });
                    }
        }

    
        public override void OnEmulatorCompleted(EmulatorResult result)
        {
            // The settings click is re-enabled 2 s after completion, whatever the result.
            DOVirtual.DelayedCall(2f, () =>
            {
                SettingsManager.TurnOnSettingsClick();
            });

            TheMatchRunningState RS = TheMatch.I.RS;
            GlobalUISettings UI = FVManager.I().UISettings;
            PitchState ps = RS.CurrentPitchState;
            // Both stands are reset to QUIET before any follow-up event can set a new supporters
            // state.
            PitchManager.I.NorthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.QUIET);
            PitchManager.I.SouthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.QUIET);
            var particlesColour = EffectGoalParticles.colorOverLifetime;
            // ConcerningCalc picks the colour for both the particles and the goal badge: true
            // gives PaleReddish, false gives PaleBlueish.
            if (MatchEventForCallback.ConcerningCalc)
            {
                particlesColour.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
            }
            else
            {
                particlesColour.color = new ParticleSystem.MinMaxGradient(UI.PaleBlueish);
            }

            // A missed goal ends one of three ways: the ball bounces back to the side that shot,
            // bounces to the defence, or leads to a goal kick.
            if (I.MissedGoal) 
            {
                // Possession is not switched here, so CalcHasPossession still names the side that
                // shot, and its supporters are set to EXCITED.
                if (I.DefenceLosePossession == DefenceLosePossessionType.BOUNCED_TO_ATTACK) 
                {   
                    MatchEvent ev = new MatchEvent(RS.CalcHasPossession,
                            ps.CurrentPosition(), 
                            RS.CurrentMatch.HomeScore,
                            RS.CurrentMatch.VisitorsScore,
                            true, MatchEventType.Get(MatchEventTypeId.BOUNCED_OUT_TO_ATTACK),
                            MatchEvent.HowExcitingKind.EXCITING) {
                        BallOwnerStandState = MatchEvent.SupportersState.EXCITED
                    };
   
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(ev, RS);
                } else if (I.DefenceKeepsPossession && I.AttackLosePossession == AttackLosePossessionType.BOUNCED_TO_DEFENCE)
                {
                    // Control is switched before the event is built, so CalcHasPossession names
                    // the defending side.
                    RS.SwitchControl();
                    
                    MatchEvent ev = new MatchEvent(RS.CalcHasPossession,
                        ps.CurrentPosition(), 
                        RS.CurrentMatch.HomeScore,
                        RS.CurrentMatch.VisitorsScore,
                        true, MatchEventType.Get(MatchEventTypeId.BOUNCED_OUT_TO_DEFENCE),
                        MatchEvent.HowExcitingKind.EXCITING);
                    
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(ev, RS);
                                
                }
                else
                {
                    
                    // Goal kick: after switching, a controller for which
                    // IsControllerTheOneAttackingNorth is true kicks from SOUTH_CENTRE; otherwise
                    // from NORTH_CENTRE.
                    RS.SwitchControl();
                    if (RS.IsControllerTheOneAttackingNorth())
                    {
                        ps.SetCurrentPosition(PitchState.FieldZone.SOUTH_CENTRE);
                    }
                    else
                    {
                        ps.SetCurrentPosition(PitchState.FieldZone.NORTH_CENTRE);
                    }

                    MatchEvent ev = new MatchEvent(RS.CalcHasPossession,
                        ps.CurrentPosition(), 
                        RS.CurrentMatch.HomeScore,
                        RS.CurrentMatch.VisitorsScore,
                        true, MatchEventType.Get(MatchEventTypeId.GOALKEEPER_KICK),
                        MatchEvent.HowExcitingKind.SO_SO);

                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(ev, RS);
                    
                    // The kick lands in MIDFIELD_MIDFIELD or the midfield zone on the kicking
                    // side; for example, a kick from NORTH_CENTRE picks between MIDFIELD_MIDFIELD
                    // and MIDFIELD_NORTH, and the shuffled first entry wins.
                    List<PitchState.FieldZone> choicesForAutomaticKick = new List<PitchState.FieldZone> 
                    { PitchState.FieldZone.MIDFIELD_MIDFIELD  };

                    if (ps.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE)
                    {
                        choicesForAutomaticKick.Add(PitchState.FieldZone.MIDFIELD_NORTH);
                    }
                    else
                    {
                        choicesForAutomaticKick.Add(PitchState.FieldZone.MIDFIELD_SOUTH);
                    }

                    choicesForAutomaticKick.Shuffle();

                    ps.SetCurrentPosition(choicesForAutomaticKick[0]);

                    // A roll below the chance loses the ball; with a chance of 0.25, about one
                    // kick in four switches control back and logs GOALKEEPER_KICK_LOST_BALL.
                    if (UnityEngine.Random.Range(0f, 1f) < TheMatch.I.Likelyhoods.ChanceOfLosingBallFromGoalkeeperKick())
                    {
                        RS.SwitchControl();
                        
                        ev = new MatchEvent(RS.CalcHasPossession,
                            ps.CurrentPosition(), 
                            RS.CurrentMatch.HomeScore,
                            RS.CurrentMatch.VisitorsScore,
                            true, MatchEventType.Get(MatchEventTypeId.GOALKEEPER_KICK_LOST_BALL),
                            MatchEvent.HowExcitingKind.EXCITING);

                        MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(ev, RS);
                    }
                    else
                    {
                        ev = new MatchEvent(RS.CalcHasPossession,
                            ps.CurrentPosition(), 
                            RS.CurrentMatch.HomeScore,
                            RS.CurrentMatch.VisitorsScore,
                            true, MatchEventType.Get(MatchEventTypeId.GOALKEEPER_KICK_AFTER),
                            MatchEvent.HowExcitingKind.SO_SO);

                        MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(ev, RS);
                    }
                }
            } // else nothing happened

            // LatestAnimatorMessage is set before the switch and LatestResult after it; both hold
            // the same result.
            LatestAnimatorMessage = result;

            switch (result)
            {
                // All four wood results, whether the ball ends in or out, count one wood through
                // HitWood; the two goalkeeper results have no effect here.
                case (EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR):
                    HitWood();
                    break;
                case (EmulatorResult.NO_GOAL_BOUNCED_POST):
                    HitWood();
                    break;
                case (EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR):
                    HitWood();
                    break;
                case (EmulatorResult.NO_GOAL_OUT_HIT_POST):
                    HitWood();
                    break;
                case (EmulatorResult.GOAL):
                    EffectGoal.gameObject.SetActive(true);
                    EffectGoalLabel.gameObject.SetActive(true);
                    // The label starts at 0.1 scale, grows to 3 with OutBack over FadeSlow, holds
                    // for 1 s, shrinks back to 0.1 with InBack, and is then hidden.
                    Vector3 small = new Vector3(0.1f, 0.1f, 1f);
                    EffectGoalLabel.localScale = small;
                    if (MatchEventForCallback.ConcerningCalc)
                    {
                        EffectGoalBadge.color = UI.PaleReddish;
                    }
                    else
                    {
                        EffectGoalBadge.color = UI.PaleBlueish;
                    }
                    // Only the badge fades to 0.7; the text is set to the localised "GOAL" key
                    // below.
                    EffectGoalBadge.DOFade(0.7f, 0.2f);
                    EffectGoalLabel.DOScale(3f, UI.FadeSlow).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            EffectGoalLabel.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(() =>
                            {
                                EffectGoalLabel.gameObject.SetActive(false);
                            });
                        });
                    });
                    EffectGoalLabelText.text = I18n.T("GOAL");
                    break;
                case (EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED):
                    break;
                case (EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED):
                    break;
            }

            LatestResult = result;
            VoidTapCollector.RestoreScale();


            SettingsManager.I.ThreeDObjectsInInnerSpace();
            MatchEventUIWriter.MessagePostAnimations(AtEventForCallback,
                MatchEventForCallback,
                TheMatch.I.RS, true);

            // Non-goal results type an announcement whose key is "ANNOUNCEMENT_" plus the enum
            // name, e.g. NO_GOAL_BOUNCED_POST gives "ANNOUNCEMENT_NO_GOAL_BOUNCED_POST"; the text
            // is cleared first so the reveal starts from empty.
            if (result != EmulatorResult.GOAL)
            {
                AnnouncementText.text = "";    
                AnnouncementText.color = UI.Yellowish;
                TT.RevealCharacters(new TT.RevealCharactersConfig(AnnouncementText, I18n.T("ANNOUNCEMENT_" + result),
                    UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause));
            }
            
            // A tunnel run skips the replay and stops at once; otherwise the replay may start 2.5
            // s later.
            LaunchReplay(MatchEventForCallback.EmulatorHasTunnel);

            // After 0.4 s the custom audio group fades out; the goal and no-goal effects are
            // hidden 3 s after that, 3.4 s after completion.
            DOVirtual.DelayedCall(0.4f, () =>
            {
                // This auto speed-up condition is the same one LaunchReplay uses to skip the
                // replay.
                if (FVManager.I().AutoSpeedUp && FVManager.I().AtChampionshipWeek > 1)
                {
                    SettingsManager.I.TurnOnSettingsButton();
                }
            
                FVAudioManager.FadeOutGroup(DeAudioGroupId.Custom0);
                SettingsManager.I.ThreeDObjectsInInnerSpace();
                DOVirtual.DelayedCall(3, () =>
                {
                    this.EffectGoal.gameObject.SetActive(false);
                    this.EffectNoGoal.gameObject.SetActive(false);
                });

            });


        }

        /// <summary>
        /// Scales the net's X to 0.4 over 0.5 s, then yoyos back, so the net ends at its original
        /// width.
        /// </summary>
        void AnimateNet()
        {
            (EmulatorOrientedNorth ? NorthGoalNet : SouthGoalNet).transform.DOScaleX(0.4f, 0.5f).SetLoops(2, LoopType.Yoyo);
        }

        
        
        
        /// <summary>
        /// Both skip paths mark the replay as already completed and call StopReplay directly, so
        /// Update never sees an active replay for them.
        /// </summary>
        void LaunchReplay(bool hasTunnel)
        {
            if (hasTunnel)
            {
                Replaying = false;
                ReplayingCompleted = true;
                ReplayStartedOn = 0f;
                this.StopReplay();
                return;
            }
            DOVirtual.DelayedCall(2.5f, () =>
            {   
                if (FVManager.I().AutoSpeedUp && FVManager.I().AtChampionshipWeek > 1)
                {
                    Replaying = false;
                    ReplayingCompleted = true;
                    ReplayStartedOn = 0f;
                    this.StopReplay();
                    return;
                }
                FVAudioManager.Play(SoundType.REPLAY);
                ReplayingCompleted = false;
                Replaying = true;
                // Replay state is set before the visuals start, so Update can react once
                // ReplayingCompleted is raised.
                ReplayStartedOn = Time.time;

                Replay.gameObject.SetActive(true);
                ReplayFrame.gameObject.SetActive(true);

                // The sprite bounces to 8.2; ResetReplay snaps it back to 9 with a zero-length
                // tween.
                Replay.transform.DOScale(8.2f, 0.5f).SetEase(Ease.OutBounce);
                ReplayOverlay.DOFade(1f, 0.15f);
                if (FVManager.I().IsHDVersion)
                {
                    InputManager.InputCollectRemapRaise.I.SlowDownInput(0.3f);
                }

                ReplayFrame.SetAlpha(0.7f);
                // The frame pulses between 0.7 and 0.2 alpha forever (-1 loops) until
                // DOTween.Kill("ReplayFrame") in ResetReplay stops it.
                ReplayFrame.DOFade(0.2f, 0.2f).SetLoops(-1, LoopType.Yoyo).SetId("ReplayFrame");
                // The zoom and camera move share the "ReplayFrame" id, so ResetReplay can kill
                // them before setting the default camera.
                EmulatorCamera.DOOrthoSize(TheMatch.I.Config.EmulatorCameraReferenceSizeReplay(), 0.5f).SetId("ReplayFrame");
                EmulatorCamera.transform.DOMove(new Vector3(((EmulatorOrientedNorth)?1:-1)*TheMatch.I.Config.ReplayCameraShiftX(), TheMatch.I.Config.ReplayCameraShiftY(), -10f), 0.7f).SetId("ReplayFrame");
                DeAudioManager.GetMixerGroup(DeAudioGroupId.Music).audioMixer.FindSnapshot("replayCutoffSnapshot").TransitionTo(0.5f);
            });
        }

        /// <summary>
        /// Clears the replay flags, kills every "ReplayFrame" tween, resets the ball and every
        /// actor, and returns the camera and music mixer to their defaults; the camera position is
        /// set directly, not tweened.
        /// </summary>
        public void ResetReplay()
        {
            FVAudioManager.Stop(SoundType.REPLAY);
            Replaying = false;
            ReplayingStartedZoomOut = false;
            DOTween.Kill("ReplayFrame");
            Ball.I.ResetReplay();
            foreach (FieldActor actor in AllActors)
            {
                actor.ResetReplay();
            }

            Replay.gameObject.SetActive(false);
            Replay.transform.DOScale(9f, 0f);
            ReplayFrame.SetAlpha(1f);
            ReplayFrame.gameObject.SetActive(false);
            EmulatorCamera.DOOrthoSize(TheMatch.I.Config.EmulatorCameraReferenceSize(), 0.3f);
            EmulatorCamera.transform.position = new Vector3(((EmulatorOrientedNorth)?1:-1)*TheMatch.I.Config.EmulatorCameraDefaultX(), 0f, -10f);
            DeAudioManager.GetMixerGroup(DeAudioGroupId.Music).audioMixer.FindSnapshot("startingSnapshot").TransitionTo(1f);
        }

        /// <summary>
        /// Counts a wood shot for the side named by MatchEventForCallback.ConcerningCalc: true
        /// updates CalcLocalMatchState, false updates OppLocalMatchState.
        /// </summary>
        private static void HitWood()
        {
            if (EmulatorManagerForWorld.I.MatchEventForCallback.ConcerningCalc)
            {
                TheMatch.I.RS.CalcLocalMatchState.NumberOfWoods++;
            }
            else
            {
                TheMatch.I.RS.OppLocalMatchState.NumberOfWoods++;
            }
        }

        /// <summary>
        /// Re-entry guard: set when a stop begins and cleared only when the MatchUICover fade-out
        /// completes, so calls in between return at once.
        /// </summary>
        bool stopping;
        public void StopReplay()
        {

            if (stopping)
            {
                return;
            }

            stopping = true;
            
            if (FVManager.I().IsHDVersion)
            {
                // In the HD build the input phase is stepped back; this needs a MatchReportInput
                // in the scene.
                FindObjectOfType<MatchReportInput>().SwitchToPrevInputPhase();
                InputManager.InputCollectRemapRaise.I.SlowDownInput(2f);
                
                Delogger.Log("REPLAY", "Stop replay");        
            }
            GlobalUISettings UI = FVManager.I().UISettings;

            // Tunnel runs wait 4 s before the view is torn down; other runs tear it down at once.
            DOVirtual.DelayedCall(MatchEventForCallback.EmulatorHasTunnel?4:0, () =>
            {
                ResetReplay();
                PitchManager.I.ActionSymbols.gameObject.SetActive(true);
                MatchUIManager.I.BottomCommenters.gameObject.SetActive(false);
                EmulatorCamera.gameObject.SetActive(false);
                EmulatorWorld.gameObject.SetActive(false);
                Announcements.gameObject.SetActive(false);
                MatchUIManager.I.CommentatorMessagePanel.DOFade(0f, UI.FadeFast);
                MatchUIManager.I.CommentatorMessage.DOFade(0f, UI.FadeFast);
                MatchUIManager.I.EmulatorSpotLight.DOFade(0f, UI.FadeFast);
                EmulatorMask.DOFade(0f, UI.FadeFast);
                // The announcement is reset to "..." while the emulator world is hidden.
                AnnouncementText.text = "...";
                MatchUIManager.I.MatchUIBorder.DOFade(1f, 0.5f);
                MatchUIManager.I.MatchUICover.FadeOut(UI.FadeFast, delegate
                {
                    stopping = false;
                } );
                
                // The night animation plays only for runs without a tunnel, and only when the
                // match is at night.
                if (!MatchEventForCallback.EmulatorHasTunnel && TheMatch.I.RS.IsNight())
                {
                    WeatherManager.I.PlayNightModeAnim(2f);
                }
            });

        }
    }
}

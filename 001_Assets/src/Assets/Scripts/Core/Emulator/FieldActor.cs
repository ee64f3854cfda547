/*
 * Plays one scripted field participant (player, goalkeeper or referee) by stepping through its
 * EditorLines while the manager's phase is RUNNING. Update moves to the next line when the current
 * line's state is missing, not ready or ended, then starts it or passes it to FieldActorPerformer,
 * and drives some actions every frame while they run. A line can also be ended by
 * ForceActionToLast elapsing. While running, the actor records position and scale into a queue;
 * when the manager sets Replaying, FixedUpdate plays the samples back and Update does nothing.
 * Each actor joins the manager's list in Start and subscribes to EmulationStateChanged on its
 * first Update.
 */
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using DG.Tweening.Core;
using static OL.TT;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{

    /// <summary>
    /// JSON form of one actor, parsed by JsonUtility in EmulatorManager.RestoreConfig, which copies
    /// Lines into EditorLines.
    /// </summary>
    [Serializable]
    public class FieldActorData
    {
        public string FieldActorName;
        /// <summary>
        /// World position assigned to the actor's transform when a config is restored.
        /// </summary>
        public Vector3 PositionForJson;


        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold)]
        public List<FieldActor.FieldActorConfigLine> Lines = new List<FieldActor.FieldActorConfigLine>();
    }

    public class FieldActor : MonoBehaviour
    {

        public enum Scope { ALL, ON_FAIL, ON_SUCCESS }

        /// <summary>
        /// STAY, MARK, UNMARK and REACH_FOR_BALL start at once and are driven every frame; GO_TO,
        /// kicks and shots are passed to FieldActorPerformer on each frame while the line is ready
        /// to run.
        /// </summary>
        public enum Act
        {
            STAY,
            MARK,
            UNMARK,
            GO_TO,
            REACH_FOR_BALL,
            KICK_BALL_TO_STRAIGHT,
            KICK_BALL_TO_ROUND,
            SHOT_TO_GOAL_POWER,
            SHOT_TO_GOAL_PRECISION,
            SHOT_TO_GOAL_ROUND
        }

        public enum FieldActorTypeConst
        {
            GOALKEEPER,
            PLAYER,
            REFEREE,
            ASSISTANT_REFEREE_NORTH,
            ASSISTANT_REFEREE_SOUTH
        }


        /// <summary>
        /// One step of an actor's script, run in list order.
        /// </summary>
        [Serializable]
        public class FieldActorConfigLine
        {
            public string Name;
            public Act Action;
            public int TargetX;
            public int TargetY;
            public FieldActor TargetActor;
            public bool KeepBallAtFeet;
            public bool DoKickBackBeforeKick;

            // ####################################################
            // ##################################################
            // ##################################################
            public float ForceActionToLast;

            // ####################################################
            // ##################################################
            // ##################################################
            [HideInInspector]
            public string TargetActorId;


            /// <summary>
            /// Shallow copy via MemberwiseClone, so TargetActor is shared. The copy's TargetActorId
            /// comes from the given actor's Name, or becomes null when none is given, even if the
            /// original had one.
            /// </summary>
            public FieldActorConfigLine Clone(FieldActor targetActor = null)
            {
                FieldActorConfigLine dup = (FieldActorConfigLine)this.MemberwiseClone();

                if (targetActor != null)
                {
                    dup.TargetActorId = targetActor.Name;
                }
                else
                {
                    dup.TargetActorId = null;
                }

                return dup;
            }
        }



        /// <summary>
        /// One replay sample of position and scale.
        /// </summary>
        public class DimAndScale
        {
            public Vector2 pos;
            public Vector3 scale;
        }

        [HideInInspector]
        public FieldActorData Data;





        // ##################################
        // #####################################
        // ####################################

        [DeHeader("Actor config", "FFFFFFFF", "4C7353FF", FontStyle.Bold)]

        public string Name;
        public string ShirtNumber;
        public Vector2 GameGoalStartPosition;
        
        public FieldActorTypeConst Type;
        public bool Attacking;

        // ####################################
        // ###################################
        // ##################################

        [DeHeader("Lines config", "FFFFFFFF", "4C7353FF", FontStyle.Bold)]

        public List<FieldActorConfigLine> EditorLines = new List<FieldActorConfigLine>();


        // ####################################
        // ###################################
        // ##################################

        [DeHeader("Computed - Current Line", "000000FF", "C7B299FF", FontStyle.Bold)]

        [Multiline]
        public string CurrentLineDebug;
        /// <summary>
        /// -1 means no line has started; the next advance moves to index 0.
        /// </summary>
        private int AtCurrentLine;
        [NonSerialized]
        public FieldActorConfigLine CurrentLine;
        /// <summary>
        /// A fresh state for each line. Update treats null, not ready or ended as the cue to
        /// advance, ready to run as the cue to start, and running as the cue to drive the action.
        /// </summary>
        private OL.State CurrentLineState;
        /// <summary>
        /// Game time from OL.SimpleGameTimeManager when the line started, compared against
        /// ForceActionToLast.
        /// </summary>
        public float CurrentLineStartedAt;

        
        // ####################################
        // ###################################
        // ##################################
        [DeHeader("Computed - World around", "000000FF", "C7B299FF", FontStyle.Bold)]
        public bool BallKickable;
        /// <summary>
        /// Both flags are set only by UpdateWorldAroundMe.
        /// </summary>
        public bool BallBeyondMeTowardsGoal;

        // ####################################
        // ###################################
        // ##################################
        [DeHeader("Computed - State", "000000FF", "C7B299FF", FontStyle.Bold)]

        public OL.Setuppable Setup;

        /// <summary>
        /// All three tweens are killed and cleared by StopAnyMovement.
        /// </summary>
        public Tweener IntentTween;
        public Tweener localTween;
        public Tweener BallTween;

        /// <summary>
        /// Cached from the manager in Start, so UpdateWorldAroundMe must not run before then.
        /// </summary>
        EmulatorConfiguration config;



        public FieldActorConfigLine LastLoggedLine;

        /// <summary>
        /// Limit is AMOUNT; 192 samples, taken at least 0.021 s apart, cover at least about 4 s of
        /// motion.
        /// </summary>
        OL.TT.FixedSizedQueue<DimAndScale> latest5SecPositions;
        const int AMOUNT = 192;
        /// <summary>
        /// Replay applies one sample per 0.03 s or more, slower than the 0.021 s recording step.
        /// </summary>
        const float REPLAY_S = 0.03f;

        float lastReplayRec;
        float lastReplayMove;



        // #########################################
        // ########################################
        // #######################################
        void Awake()
        {
            DoSetup();
        }


        void FixedUpdate()
        {
            // During replay, every REPLAY_S this stops the tweens and applies the sample returned
            // by GetFromBottom.
            if (EmulatorManager.I().Replaying)
            {
                if ((Time.time - lastReplayMove > REPLAY_S))
                {



                    StopAnyMovement();

                    DimAndScale recorded = latest5SecPositions.GetFromBottom();

                    Vector2 at = recorded != null ? recorded.pos : Vector2.zero;


                    // A missing sample or one at the origin leaves the actor where it is, so
                    // origin positions are never replayed.
                    if (!(Mathf.Approximately(at.x, 0f) && Mathf.Approximately(at.y, 0)))
                    {

                        transform.position = at;






                      
                        transform.localScale = recorded.scale;
                    }

                    lastReplayMove = Time.time;
                }


            }
        }

        // #########################################
        // ########################################
        // #######################################

        private void DoSetup()
        {
            // A new Setuppable makes the next Update subscribe again, and a new queue drops any
            // recording.
            Setup = OL.Setuppable.NewInstance();

            ResetForRestart();

            latest5SecPositions = new OL.TT.FixedSizedQueue<DimAndScale>();
            latest5SecPositions.Limit = AMOUNT;

        }

        public void ResetForRestart()
        {
            CurrentLine = null;
            CurrentLineState = null;
            CurrentLineStartedAt = 0f;
            AtCurrentLine = -1;
            CurrentLineDebug = "No CurrentLine";
        }

        /// <summary>
        /// Needs the manager registered already; joining AllActors lets StopAllActionAndReset stop
        /// and reset this actor.
        /// </summary>
        void Start()
        {
            config = EmulatorManager.I().Config;


            EmulatorManager.I().AllActors.Add(this);

          
        }


        void Update()
        {
            if (Setup.IsToBeSetupped())
            {
                // Removing before adding keeps exactly one subscription even when DoSetup runs
                // again.
                Setup.SetupCompleted(false);

                EmulatorManager.EmulationStateChanged -= EmulationStateChanged;
                EmulatorManager.EmulationStateChanged += EmulationStateChanged;
                
            }

            EmulatorManager em = EmulatorManager.I();



            // In replay or in any phase other than RUNNING, nothing is recorded, advanced or
            // driven.
            if (em.Replaying)
            {
                return;
            }

            if (em.ActionPhase != EmulatorManager.ActionPhaseConst.RUNNING)
            {
                return;
            }


            // ############################################
            // ###########################################
            // ##########################################



            
            if (!em.Replaying)
            {
                // Records at most one sample every 0.021 s of real time.
                if ((Time.time - lastReplayRec > 0.021f))
                {
                    latest5SecPositions.Enqueue(new DimAndScale()
                    {
                        pos = transform.position,
                        scale = transform.localScale
                    });

                    lastReplayRec = Time.time;
                }
            }
            

            // Makes the first line after a reset index 0.
            if (CurrentLine == null)
            {
                AtCurrentLine = -1;
            }

            // Advances only while lines remain. With 3 lines the index goes 0, 1, 2; then 2 < 2
            // fails and the last line stays current after it ends.
            if (EditorLines.Count > 0 && AtCurrentLine < EditorLines.Count - 1)
            {
                if (CurrentLineState == null || CurrentLineState.IsNotReady() || CurrentLineState.IsEnded())
                {
                    AtCurrentLine = AtCurrentLine + 1;
                    CurrentLine = EditorLines[AtCurrentLine];

                    CurrentLineState = OL.State.NewInstance();
                    CurrentLineState.SetupCompleted(false);
                }
            }



            // #########################################################
            // #########################################################
            // ######################################################
            // Forza la fine per durata



            if (CurrentLine != null && CurrentLineState.IsRunning())
            {

                if (!Mathf.Approximately(CurrentLine.ForceActionToLast, 0f))
                {
                    if (OL.SimpleGameTimeManager.GameElapsedTime - CurrentLineStartedAt > CurrentLine.ForceActionToLast / (em.ReproductionSpeedScale))
                    {
                        EndActionForCurrentLine();
                        return;
                    }
                }



            }

            // ############################################
            // ###########################################
            // ##########################################


            if (CurrentLine != null && CurrentLineState.IsReadyToRun())
            {
                switch (CurrentLine.Action)
                {
                    case Act.STAY:
                        {
                            StartActionForCurrentLine();
                            break;
                        }
                    case Act.MARK:
                        {
                            StartActionForCurrentLine();
                            break;
                        }
                    case Act.UNMARK:
                        {
                            StartActionForCurrentLine();
                            break;
                        }
                    case Act.GO_TO:
                        {
                            FieldActorPerformer.MoveTo(this);
                            break;
                        }
                    case Act.REACH_FOR_BALL:
                        {
                            StartActionForCurrentLine();
                            break;
                        }
                    case Act.KICK_BALL_TO_STRAIGHT:
                        {
                            FieldActorPerformer.KickIfInRange(this);
                            break;
                        }
                    case Act.KICK_BALL_TO_ROUND:
                        {
                            FieldActorPerformer.KickIfInRange(this);
                            break;
                        }
                    case Act.SHOT_TO_GOAL_POWER:
                        {
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                        }
                    case Act.SHOT_TO_GOAL_PRECISION:
                        {
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                        }
                    case Act.SHOT_TO_GOAL_ROUND:
                        {
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                        }
                    default:
                        break;
                }
            }


            // Only these four actions get a per-frame call while running; GO_TO, kick and shot
            // lines get none here.
            if (CurrentLineState != null && CurrentLineState.IsRunning())
            {

              
                switch (CurrentLine.Action)
                {
                    case Act.STAY:
                        {
                            FieldActorPerformer.MicroMove(this, 1);
                            break;
                        }
                    case Act.MARK:
                        {
                            FieldActorPerformer.Mark(this);
                            break;
                        }
                    case Act.UNMARK:
                        {
                            FieldActorPerformer.Unmark(this);
                            break;
                        }
                    case Act.REACH_FOR_BALL:
                        {
                            FieldActorPerformer.Reach(this);
                            break;
                        }
                    default:
                        break;
                }
            }



            if (CurrentLine == null)
            {
                CurrentLineDebug = "No CurrentLine";
            }
            else
            {
                // Inspector text showing the line index, action and state.
                CurrentLineDebug = "AtCurrentLine " + AtCurrentLine + "\n" +
               "CurrentLine " + CurrentLine.Action + "\n" +
               "State " + CurrentLineState;
            }


        }


        // #########################################
        // ########################################
        // #######################################


        public void StartActionForCurrentLine()
        {
            // Marks the state running and stamps the start time the forced-end check uses.
            CurrentLineState.Run();
            CurrentLineStartedAt = OL.SimpleGameTimeManager.GameElapsedTime;
        }

        public void EndActionForCurrentLine()
        {
            // Movement stops even when the state is not running; End is called only on a running
            // state.
            StopAnyMovement();

            if (CurrentLineState.IsRunning())
            {
                CurrentLineState.End();
            }
        }



        /// <summary>
        /// Only GOAL_CELEBRATING acts: tweens are stopped and the celebration starts; RUNNING and
        /// COMPLETED do nothing here.
        /// </summary>
        private void EmulationStateChanged()
        {

            switch (EmulatorManager.I().ActionPhase)
            {
                case EmulatorManager.ActionPhaseConst.RUNNING:
                    {
                        break;
                    }

                case EmulatorManager.ActionPhaseConst.GOAL_CELEBRATING:
                    {

                        StopAnyMovement();

                        FieldActorPerformer.CelebrateGoalPlayer(this);
                        break;
                    }

                case EmulatorManager.ActionPhaseConst.COMPLETED:
                    {
                        break;
                    }

                default:
                    break;
            }

            

        }

        // #########################################
        // ########################################
        // #######################################
        public void StopAnyMovement()
        {
            // localTween is killed whenever it is set, the other two only while active, and all
            // three are cleared.
            if (localTween != null)
            {
                localTween.Kill();
                localTween = null;
            }



            if (IntentTween != null)
            {


                if (IntentTween.IsActive())
                {

                    IntentTween.Kill();
                }

                IntentTween = null;
            }

            if(BallTween != null)
            {



                if (BallTween.IsActive())
                {

                    BallTween.Kill();
                }

                BallTween = null;
            }
        }



        /// <summary>
        /// True when the intent tween is missing, killed or finished.
        /// </summary>
        public bool TweenInactive()
        {
            return IntentTween == null || !IntentTween.IsActive() || IntentTween.IsComplete();
        }

        public bool LocalTweenInactive()
        {
            return localTween == null || !localTween.IsActive() || localTween.IsComplete();
        }
        

        // #########################################
        // ########################################
        // #######################################
        private void OnDestroy()
        {
            // Unsubscribes so the static event does not call a destroyed actor.
            EmulatorManager.EmulationStateChanged -= EmulationStateChanged;

        }



        // #########################################
        // ########################################
        // #######################################

        public void UpdateWorldAroundMe()
        {
            // Kickable when the ball is closer than DeltaBallKickable.
            float distance = Vector3.Distance(transform.position, Ball.I.transform.position);
            BallKickable = distance < config.DeltaBallKickable;

            // Compares y only: with a diameter of 0.2, actor y 1 and ball y 1.3, the difference
            // 0.3 makes this true.
            BallBeyondMeTowardsGoal = Ball.I.transform.position.y - transform.position.y > config.BallColliderDiameter;

            
        }

        // #########################################
        // ########################################
        // #######################################

        [DeMethodButton()]
        public void ResetAction()
        {
            // Inspector button: recreates the Setuppable and the replay queue and clears the
            // current line.
            DoSetup();
        }


        public void ResetReplay()
        {
            // Drops all recorded samples but keeps the queue and its limit.
            latest5SecPositions.Clear();
        }

        // #########################################
        // ########################################
        // #######################################
    }

}

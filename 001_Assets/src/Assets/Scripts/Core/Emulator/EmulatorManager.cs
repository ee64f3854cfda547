/*
 * Drives one emulated football action over the registered FieldActor objects and the ball. Setup
 * registers the instance returned by I(), creates the actor list and loads every ActionConfigAsset
 * from Resources; the static RestoreConfig copies one asset onto the manager and places actors and
 * ball. Run resets everything, moves ActionPhase from SETUP to RUNNING after a short delay and
 * schedules closing timers. Each real phase change raises the static EmulationStateChanged event
 * that actors listen to. FutureActionClose marks the action COMPLETED and fires currentCallback
 * once, while subclasses decide what completion and a ball in the net mean.
 */
using DG.DeAudio;
using DG.Debugging;
using DG.DeExtensions;
using DG.DeInspektor;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public abstract class EmulatorManager : MonoBehaviour
    {

        /// <summary>
        /// Starts with an empty handler so the ActionPhase setter can invoke it without a null
        /// check even before any actor subscribes.
        /// </summary>
        public static event System.Action EmulationStateChanged = () => { };

        /// <summary>
        /// Run sets SETUP and then RUNNING, FutureActionClose sets COMPLETED, and FieldActor reacts
        /// to GOAL_CELEBRATING by stopping and celebrating.
        /// </summary>
        public enum ActionPhaseConst
        {
            SETUP, PAUSED, RUNNING, GOAL_CELEBRATING, REFEREE_STOPPED, COMPLETED
        }

        /// <summary>
        /// Stored in LatestResult, which both Run and StopAllActionAndReset put back to NONE, and
        /// passed to OnEmulatorCompleted and OnBallInNet.
        /// </summary>
        public enum EmulatorResult
        {
            NONE,
            GOAL,
            SELF_GOAL_DEFENDER,
            SELF_GOAL_KEEPER,
            GOAL_BUT_OFFSIDE,
            GOAL_BUT_ATTACK_FOUL,
            NO_GOAL_OUT_WIDE,
            NO_GOAL_OUT_WIDE_ROW_Z,
            NO_GOAL_OUT_ABOVE_CROSSBAR,

            NO_GOAL_OUT_HIT_CROSSBAR,
            NO_GOAL_OUT_HIT_POST,

            NO_GOAL_GOALKEEPER_GRABBED,
            NO_GOAL_GOALKEEPER_BOUNCED,

            NO_GOAL_BOUNCED_CROSSBAR,
            NO_GOAL_BOUNCED_POST
        }

        /// <summary>
        /// Kept in AttackLosePossession and cleared to NONE by StopAllActionAndReset, like
        /// DefenceLosePossession.
        /// </summary>
        public enum AttackLosePossessionType
        {
            NONE, OUT, BOUNCED_TO_DEFENCE, ATTACK_FOUL, GRABBED
        }

        public enum DefenceLosePossessionType
        {
            NONE, BOUNCED_TO_ATTACK
        }



        public string DebugString;
        public EmulatorConfiguration Config;
        public Transform Field;



        // ########################################################
        // ########################################################
        // ########################################################

        [DeHeader("Set by hand", "FFFFFFFF", "4C7353FF", FontStyle.Bold)]
        public bool ActionSuccessful;
        /// <summary>
        /// Overwritten by the arguments of every Run call, so a value set in the inspector only
        /// matters through TestCurrent.
        /// </summary>
        public bool DefenceKeepsPossession;

        public FieldActor GAttacker;
        public FieldActor GDefender;

        // ########################################################
        // ########################################################
        // ########################################################

        [DeHeader("From current config", "FFFFFFFF", "4C7353FF", FontStyle.Bold)]

        public string Group;
        /// <summary>
        /// This and the fields below keep their values until the static RestoreConfig copies a new
        /// ActionConfigAsset over them.
        /// </summary>
        public FieldActor.Act SucceedOnSuccess;
        /// <summary>
        /// With AutoCloseOnExpiry this is the close delay in seconds; with it off, a value
        /// approximately 0 makes Run arm a 12 second watchdog instead.
        /// </summary>
        public float ExpiryTime;
        /// <summary>
        /// FieldActor divides each line's ForceActionToLast by this, so 2 halves every forced
        /// duration; at 0 the division gives infinity and no line is ever forced to end.
        /// </summary>
        public float ReproductionSpeedScale;
        public bool TurnOffBallSpot;
        public bool InvalidGoalOffside;
        public bool AutoCloseOnExpiry;






        // ########################################################
        // ########################################################
        // ########################################################
        [DeHeader("Computed", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold)]

        public List<FieldActor> AllActors;

        /// <summary>
        /// Run clears these flags; while Replaying is true every FieldActor skips its Update logic
        /// and plays back recorded positions in FixedUpdate.
        /// </summary>
        public bool GoalAnimated;
        public bool Replaying;
        public bool ReplayingStartedZoomOut;
        public bool ReplayingCompleted;
        public float ReplayStartedOn;


        /// <summary>
        /// Both are reset to NONE by StopAllActionAndReset before each run.
        /// </summary>
        public AttackLosePossessionType AttackLosePossession;
        public DefenceLosePossessionType DefenceLosePossession;
        public EmulatorResult LatestResult;

        // ########################################################
        // ########################################################
        // ########################################################
        [DeHeader("Debug", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold)]

        public string ConfigToLoad;


        /// <summary>
        /// Text copy of the phase for the inspector, refreshed only when the phase really changes.
        /// </summary>
        public string ActionPhaseDebug;
        private ActionPhaseConst actionPhase;
        /// <summary>
        /// The setter ignores assigning the current value, so Run setting SETUP right after
        /// StopAllActionAndReset did raises no second event.
        /// </summary>
        public ActionPhaseConst ActionPhase
        {
            get
            {
                return actionPhase;
            }
            set
            {


                if(actionPhase != value)
                {
                    actionPhase = value;
                    // The field is assigned before the event fires, so handlers reading
                    // I().ActionPhase already see the new phase.
                    EmulationStateChanged();
                    ActionPhaseDebug = actionPhase.ToString();
                }               
            }
        }


        // ########################################################
        // ########################################################
        // ########################################################

        protected System.Action currentCallback;
        protected bool debugPanelOpen;

        /// <summary>
        /// Filled by the tester's OpenCloseDebug when the resources folder exists on disk.
        /// </summary>
        protected string[] configFilePaths;
        public ActionConfigAsset[] AllConfigs;





        /// <summary>
        /// Set by Setup; the most recent manager to run Setup is the one I() returns.
        /// </summary>
        static EmulatorManager injectedInstance;

        public abstract void OnEmulatorCompleted(EmulatorResult result);
        public abstract void OnBallInNet(EmulatorResult result);

        /// <summary>
        /// Returns null until Setup has run, and FieldActor.Start and Update call it, so Setup must
        /// come first.
        /// </summary>
        public static EmulatorManager I()
        {
            return injectedInstance;
        }



        public void Setup()
        {


            // Copies the configured per-unit time into its runtime state field; Run repeats this
            // so each action starts from the configured value.
            Config.GoalkeeperRunningRequiredTimePerUnitState = Config.GoalkeeperRunningRequiredTimePerUnit;






            injectedInstance = this;
            AllActors = new List<FieldActor>();
            // Every ActionConfigAsset under Resources/Emulator/DirectorConfigs; the tester builds
            // one button per entry.
            AllConfigs = Resources.LoadAll("Emulator/DirectorConfigs", typeof(ActionConfigAsset)).Cast<ActionConfigAsset>().ToArray();
        }

        // ########################################################
        // ########################################################
        // ########################################################
        public void Run(bool actionSuccessful, bool defenceKeepsPossession)
        {
            // Resets actors and ball before switching phase, then sets RUNNING only after a 0.1 s
            // tween, so actors see SETUP change to RUNNING on a later frame.
            Delogger.Log("EMULATOR", "Run emulator");

            // On the HD build, normal input is disabled and a MatchReportInput in the scene is
            // switched to emulator input, so one must exist there.
            if (FVManager.I().IsHDVersion)
            {
                InputManager.InputCollectRemapRaise.I.EnableInput(false);


                FindObjectOfType<MatchReportInput>().SwitchToEmulatorInput();
            }



            SettingsManager.TurnOffSettingsClick();



            // Reads Config through I(), the manager registered by Setup, which need not be this
            // instance.
            EmulatorConfiguration config = I().Config;
            config.GoalkeeperRunningRequiredTimePerUnitState = config.GoalkeeperRunningRequiredTimePerUnit;




            VoidTapCollector.RestoreScale();

            Ball.I.transform.localScale = Ball.I.DefaultScale;

            GoalAnimated = false;
            Replaying = false;
            ReplayingStartedZoomOut = false;


            // Kills the "EMULATOR" tweens left by a previous run, so its watchdog or expiry timer
            // cannot close this one.
            StopAllActionAndReset();
            ActionPhase = ActionPhaseConst.SETUP;
            ActionSuccessful = actionSuccessful;
            DefenceKeepsPossession = defenceKeepsPossession;
            LatestResult = EmulatorResult.NONE;
            DOVirtual.DelayedCall(0.1f, () =>
            {
                ActionPhase = ActionPhaseConst.RUNNING;
            }).SetId("EMULATOR");


            // Three cases: auto close fires FutureActionClose after ExpiryTime; otherwise
            // ExpiryTime near 0 arms a 12 s watchdog; otherwise Run sets no timer. For example
            // ExpiryTime 5 with auto close off schedules nothing here.
            if (AutoCloseOnExpiry)
            {
                DOVirtual.DelayedCall(ExpiryTime, () =>
                {
                    FutureActionClose(false);
                }).SetId("EMULATOR");
            }
            else if (Mathf.Approximately(ExpiryTime, 0f))
            {

                // Defalt value, 12 seconds
                DOVirtual.DelayedCall(12f, () =>
                {
                    // The watchdog acts only if the action is still RUNNING, so a completed or
                    // celebrating action is left alone.
                    if (ActionPhase == ActionPhaseConst.RUNNING)
                    {

                        Delogger.Log("EmManager Run", "EXCEPTION watchdog forced closure");


                        // Reports NONE through the EmulatorManagerForWorld instance when one
                        // exists, then closes with no delay.
                        if (EmulatorManagerForWorld.I != null)
                        {


                            EmulatorManagerForWorld.I.OnEmulatorCompleted(EmulatorResult.NONE);
                        }

                        FutureActionClose(false);

                    }
                }).SetId("EMULATOR");
            }
            
        }

        // ########################################################
        // ########################################################
        // ########################################################


        [DeMethodButton("TestCurrent")]
        public void TestCurrent() { Run(ActionSuccessful, DefenceKeepsPossession); }


        /// <summary>
        /// Inspector button: stops everything and applies the asset named by ConfigToLoad, which
        /// must exist in the DirectorConfigs resources folder.
        /// </summary>
        [DeMethodButton("RestoreByHand")]
        public void RestoreConfig()
        {
            StopAllActionAndReset();
            RestoreConfig((Resources.Load("Emulator/DirectorConfigs/" + ConfigToLoad)) as ActionConfigAsset);
            ActionSuccessful = true;
        }

        // ########################################################
        // ########################################################
        // ########################################################

        public void StopAllActionAndReset()
        {
            // complete is false, so killed delayed calls never run their callbacks, and pending
            // RUNNING switches, expiry closes and watchdogs are dropped.
            DOTween.Kill("EMULATOR", false);
            ActionPhase = ActionPhaseConst.SETUP;
            LatestResult = EmulatorResult.NONE;
            AttackLosePossession = AttackLosePossessionType.NONE;
            DefenceLosePossession = DefenceLosePossessionType.NONE;

            

            // Destroyed actors stay in the list and compare equal to null, so they are skipped.
            foreach (FieldActor item in AllActors)
            {
                if(item != null)
                {
                    item.StopAnyMovement();
                    item.ResetForRestart();
                }
               

            }


            Ball.I.Stop();
        }

        // ########################################################
        // ########################################################
        // ########################################################

        public void FutureActionClose(bool doDelayOnConclusion)
        {
            // Waits Config.DelayOnConclusion or 0 s. This tween has no "EMULATOR" id, so
            // StopAllActionAndReset does not cancel a pending close.
            DOVirtual.DelayedCall(doDelayOnConclusion ? Config.DelayOnConclusion : 0f, () => {

                ActionPhase = ActionPhaseConst.COMPLETED;
                // The callback is cleared after it runs, so a second close does not call it again.
                if (currentCallback != null)
                {
                    currentCallback();
                    currentCallback = null;
                }
            });         

        }

        // ########################################################
        // ########################################################
        // ########################################################


        public static void RestoreConfig(ActionConfigAsset config)
        {

            // Works on the object named "EmulatorManager" rather than on I(), and does nothing
            // when no such object exists.
            GameObject em = GameObject.Find("EmulatorManager");
            if (em == null) return;

            EmulatorManager mgr = em.GetComponent<EmulatorManager>();
            mgr.ConfigToLoad = config.Name;
            mgr.SucceedOnSuccess = config.SucceedOnSuccess;
            mgr.Group = config.Group;
            mgr.AutoCloseOnExpiry = config.AutoCloseOnExpiry;
            mgr.ExpiryTime = config.ExpiryTime;
            mgr.ReproductionSpeedScale = config.ReproductionSpeedScale;

            mgr.TurnOffBallSpot = config.TurnOffBallSpot;
            mgr.InvalidGoalOffside = config.InvalidGoalOffside;

            // Each Players entry is FieldActorData JSON; actors are found by object name, and
            // entries naming no object are skipped.
            foreach (string cfgJson in config.Players)
            {
                FieldActorData data = JsonUtility.FromJson<FieldActorData>(cfgJson);

                GameObject fieldActor = GameObject.Find(data.FieldActorName);
                if (fieldActor == null) continue;

                FieldActor actor = fieldActor.GetComponent<FieldActor>();
                actor.Data = data;
                // EditorLines is rebuilt from the data. Clone(null) blanks the copy's
                // TargetActorId, so the target is looked up by the original line's id, and stays
                // null when no object has that name.
                actor.EditorLines = new List<FieldActor.FieldActorConfigLine>();
                foreach (FieldActor.FieldActorConfigLine line in actor.Data.Lines)
                {
                    FieldActor.FieldActorConfigLine cloned = line.Clone(null);

                    if (!string.IsNullOrEmpty(line.TargetActorId))
                    {
                        cloned.TargetActor = GameObject.Find(line.TargetActorId)?.GetComponent<FieldActor>();
                    }
                    else
                    {
                        cloned.TargetActor = null;
                    }

                    actor.EditorLines.Add(cloned);
                }
                actor.transform.position = data.PositionForJson;
            }

            // The ball is the object tagged Specific/BallPosition; it is moved and reset to its
            // default scale and full opacity.
            Transform ballTransform = GameObject.FindGameObjectWithTag("Specific/BallPosition").transform;

            
            
            ballTransform.position = config.BallPosition;
            ballTransform.localScale = ballTransform.GetComponent<Ball>().DefaultScale;
            ballTransform.GetComponent<SpriteRenderer>().SetAlpha(1f);


            Ball ball = ballTransform.GetComponent<Ball>();
            // The ball's Light is hidden when the config turns the spot off, otherwise shown at
            // full alpha.
            if (config.TurnOffBallSpot)
            {
                ball.Light.gameObject.SetActive(false);
            }
            else
            {

                ball.Light.gameObject.SetActive(true);
                ball.Light.SetAlpha(1f);
            }
        }
    }
}

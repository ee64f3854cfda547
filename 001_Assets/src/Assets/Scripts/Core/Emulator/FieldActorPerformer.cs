/*
 * Turns a FieldActor's current config line into DOTween movement: runs, dribbles, passes, shots,
 * marking and small jiggles. Most durations are distance times a per-unit time from the config,
 * divided by the emulator's speed scale. Kicks and shots first run the actor toward the ball and
 * act only once it is within kicking reach. A shot picks a result, derives an aim point and moves
 * the defending keeper. When the ball arrives, Conclude writes the result, possession and phase to
 * the EmulatorManager, then reports completion after a delay.
 */
using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>What a FieldActor does for its current config line: runs, kicks and shots tweened on the game clock.</summary>
    public static class FieldActorPerformer
    {
        /// <summary>
        /// Goal geometry in world units: the goal line is at y = 10 and the posts at x = ±2; every
        /// aim point is built from these.
        /// </summary>
        public const float GoalLineY = 10f;
        public const float PostX = 2f;
        /// <summary>
        /// Every tween started here carries this id, so the emulator's tweens can be found or
        /// killed as one group.
        /// </summary>
        const string ID = "EMULATOR";

        static EmulatorManager Em { get { return EmulatorManager.I(); } }
        static EmulatorConfiguration Cfg { get { return EmulatorManager.I().Config; } }
        /// <summary>
        /// The floor of 0.1 keeps durations finite when the scale is zero or negative; a scale of 0
        /// plays ten times slower than a scale of 1.
        /// </summary>
        static float Speed { get { return Mathf.Max(Em.ReproductionSpeedScale, 0.1f); } }
        static Transform BallT { get { return Ball.I.transform; } }

        static Vector3 Target(FieldActor a)
        {
            var line = a.CurrentLine;
            return line.TargetActor != null ? line.TargetActor.transform.position : new Vector3(line.TargetX, line.TargetY, 0f);
        }

        static float Duration(Transform t, Vector3 to, float timePerUnit)
        {
            // Example: distance 5, 0.2 s per unit, speed 1 gives 1 s; speed 2 gives 0.5 s; a zero
            // distance still gets the 0.05 s minimum.
            return Mathf.Max(Vector3.Distance(t.position, to) * timePerUnit / Speed, 0.05f);
        }

        static Tweener Go(Transform t, Vector3 to, float timePerUnit)
        {
            return t.DOMove(to, Duration(t, to, timePerUnit)).SetEase(Ease.Linear).SetId(ID);
        }

        static void Approach(FieldActor a, Vector3 to)
        {
            // A new run starts only when no intent tween is active, so calling again mid-run
            // leaves that run alone; the target is where the ball was when the run began.
            if (a.TweenInactive())
                a.IntentTween = Go(a.transform, to, Cfg.PlayerRunningRequiredTimePerUnit);
        }

        public static void MoveTo(FieldActor a)
        {
            a.StartActionForCurrentLine();
            var to = Target(a);
            // The line ends only when the runner arrives.
            a.IntentTween = Go(a.transform, to, Cfg.PlayerRunningRequiredTimePerUnit).OnComplete(a.EndActionForCurrentLine);
            if (a.CurrentLine.KeepBallAtFeet)
            {
                // Any running ball tween is killed so two tweens don't drive the ball; it then
                // travels to just ahead of the target at the runner's pace, arriving with the
                // player.
                DOTween.Kill(BallT);
                a.BallTween = Go(BallT, to + new Vector3(0f, 0.3f, 0f), Cfg.PlayerRunningRequiredTimePerUnit);
            }
        }

        /// <summary>Runs to the ball while it is out of reach (false); in reach, starts the line and takes the ball (true).</summary>
        static bool TakeBallIfInRange(FieldActor a)
        {
            // The surroundings are refreshed first so BallKickable reflects the current positions.
            a.UpdateWorldAroundMe();
            if (!a.BallKickable)
            {
                Approach(a, BallT.position);
                return false;
            }
            // Once in reach, the actor stops and the line is marked started. Old ball tweens are
            // killed so the coming kick or shot tween alone moves the ball.
            a.StopAnyMovement();
            a.StartActionForCurrentLine();
            DOTween.Kill(BallT);
            return true;
        }

        public static void KickIfInRange(FieldActor a)
        {
            if (!TakeBallIfInRange(a)) return;
            var to = Target(a);
            if (a.CurrentLine.Action == FieldActor.Act.KICK_BALL_TO_ROUND)
                Loft(Duration(BallT, to, Cfg.BallRequiredTimePerUnit));
            a.BallTween = Go(BallT, to, Cfg.BallRequiredTimePerUnit).OnComplete(a.EndActionForCurrentLine);
        }

        static void Loft(float duration)
        {
            // The ball grows to 1.8 times its default size over half the flight, then yoyos back;
            // a 1 s flight is 0.5 s up and 0.5 s down, landing at its normal size.
            BallT.DOScale(Ball.I.DefaultScale * 1.8f, duration / 2f).SetLoops(2, LoopType.Yoyo).SetId(ID);
        }

        public static void GoalShotIfInRange(FieldActor a)
        {
            if (!TakeBallIfInRange(a)) return;
            var em = Em;
            var result = PickResult(em);
            var aim = Aim(result);
            var keeper = Keeper(em);
            if (keeper != null)
            {
                // On a save, the keeper goes straight to the aim point. Otherwise the keeper dives
                // to the opposite side at half the distance, just in front of the line: an aim at
                // x = 1.5 sends the keeper to (-0.75, 9.5).
                var save = result == EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED || result == EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED;
                var dive = save ? aim : new Vector3(-aim.x / 2f, GoalLineY - 0.5f, 0f);
                keeper.StopAnyMovement();
                keeper.IntentTween = Go(keeper.transform, dive, Cfg.GoalkeeperRunningRequiredTimePerUnitState);
            }
            // Shots that clear the crossbar and lofted shot lines both get the rising-and-falling
            // scale.
            if (result == EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR || a.CurrentLine.Action == FieldActor.Act.SHOT_TO_GOAL_ROUND)
                Loft(Duration(BallT, aim, Cfg.BallRequiredTimePerUnit));
            // The ball's tween carries the result and aim into Conclude, so the outcome is fixed
            // before the ball leaves.
            a.BallTween = Go(BallT, aim, Cfg.BallRequiredTimePerUnit).OnComplete(() => Conclude(a, result, aim));
        }

        static EmulatorManager.EmulatorResult PickResult(EmulatorManager em)
        {
            // A successful action always scores. Otherwise an int Random.Range with an exclusive
            // upper bound picks evenly: each of six misses is 1/6 when the defence keeps
            // possession, or each of three rebounds is 1/3.
            if (em.ActionSuccessful) return EmulatorManager.EmulatorResult.GOAL;
            EmulatorManager.EmulatorResult[] pool = em.DefenceKeepsPossession
                ? new[]
                {
                    EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE, EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR,
                    EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST, EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR,
                    EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED, EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED
                }
                : new[]
                {
                    EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED, EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST,
                    EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR
                };
            return pool[Random.Range(0, pool.Length)];
        }

        static Vector3 Aim(EmulatorManager.EmulatorResult result)
        {
            // The side is chosen at random as -1 or +1; only the wide and post aims use it.
            var side = Random.Range(0, 2) == 0 ? -1f : 1f;
            switch (result)
            {
                case EmulatorManager.EmulatorResult.GOAL:
                    // A goal lands within ±1.6 of the centre, 0.5 past the line; a wide miss lands
                    // 2.5 to 4 from the centre at y = 10.8.
                    return new Vector3(Random.Range(-PostX, PostX) * 0.8f, GoalLineY + 0.5f, 0f);
                case EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE:
                    return new Vector3(side * (PostX + Random.Range(0.5f, 2f)), GoalLineY + 0.8f, 0f);
                case EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST:
                case EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST:
                    return new Vector3(side * PostX, GoalLineY, 0f);
                case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED:
                case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED:
                    // Saves are aimed within ±1.2 of the centre, 0.4 in front of the line, where
                    // the keeper can reach them; the default case covers the crossbar results.
                    return new Vector3(Random.Range(-PostX, PostX) * 0.6f, GoalLineY - 0.4f, 0f);
                default:
                    return new Vector3(Random.Range(-PostX, PostX) * 0.8f, GoalLineY, 0f);
            }
        }

        static FieldActor Keeper(EmulatorManager em)
        {
            // The first active defending goalkeeper is returned; with none, the shot goes ahead
            // without a dive.
            foreach (var actor in em.AllActors)
                if (actor != null && actor.Type == FieldActor.FieldActorTypeConst.GOALKEEPER && !actor.Attacking && actor.gameObject.activeInHierarchy)
                    return actor;
            return null;
        }

        static void Conclude(FieldActor shooter, EmulatorManager.EmulatorResult result, Vector3 aim)
        {
            var em = Em;
            shooter.EndActionForCurrentLine();
            em.LatestResult = result;
            switch (result)
            {
                case EmulatorManager.EmulatorResult.GOAL:
                    em.ActionPhase = EmulatorManager.ActionPhaseConst.GOAL_CELEBRATING;
                    em.OnBallInNet(result);
                    break;
                case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED:
                    em.AttackLosePossession = EmulatorManager.AttackLosePossessionType.GRABBED;
                    em.ActionPhase = EmulatorManager.ActionPhaseConst.REFEREE_STOPPED;
                    break;
                case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED:
                case EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST:
                case EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR:
                    // A rebound hands the ball to the defence or the attack depending on
                    // DefenceKeepsPossession. The ball then bounces 2 to 4 units back from the
                    // aim, with up to 2 units of sideways drift.
                    if (em.DefenceKeepsPossession)
                        em.AttackLosePossession = EmulatorManager.AttackLosePossessionType.BOUNCED_TO_DEFENCE;
                    else
                        em.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK;
                    em.ActionPhase = EmulatorManager.ActionPhaseConst.REFEREE_STOPPED;
                    Go(BallT, aim + new Vector3(Random.Range(-2f, 2f), -Random.Range(2f, 4f), 0f), Cfg.BallRequiredTimePerUnit);
                    break;
                default:
                    em.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
                    em.ActionPhase = EmulatorManager.ActionPhaseConst.REFEREE_STOPPED;
                    // A ball that goes out carries on one unit past the aim point along the shot's
                    // direction.
                    Go(BallT, aim + (aim - shooter.transform.position).normalized, Cfg.BallRequiredTimePerUnit);
                    break;
            }
            // After DelayOnConclusion, completion is reported first, then the action is closed.
            DOVirtual.DelayedCall(Cfg.DelayOnConclusion, () =>
            {
                em.OnEmulatorCompleted(result);
                em.FutureActionClose(false);
            });
        }

        public static void MicroMove(FieldActor a, int amount)
        {
            // A jiggle starts only when neither the intent tween nor the local tween is running.
            // Each axis moves up to 0.1 times amount, so amount 3 gives up to ±0.3 over 0.6 s at
            // speed 1.
            if (!a.TweenInactive() || !a.LocalTweenInactive()) return;
            var jiggle = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0f) * amount;
            a.localTween = a.transform.DOMove(a.transform.position + jiggle, 0.6f / Speed).SetId(ID);
        }

        public static void Mark(FieldActor a)
        {
            // Marking needs a target actor. The marker goes to 0.7 above the target in a fixed
            // 0.35 s (scaled by speed), whatever the distance.
            if (a.CurrentLine.TargetActor == null || !a.TweenInactive()) return;
            var to = a.CurrentLine.TargetActor.transform.position + new Vector3(0f, 0.7f, 0f);
            a.IntentTween = a.transform.DOMove(to, 0.35f / Speed).SetId(ID);
        }

        public static void Unmark(FieldActor a)
        {
            if (!a.TweenInactive()) return;
            // Unmarking heads to the line's target plus a random offset of up to ±0.5 on each
            // axis.
            var to = Target(a) + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0f);
            a.IntentTween = Go(a.transform, to, Cfg.PlayerRunningRequiredTimePerUnit);
        }

        public static void Reach(FieldActor a)
        {
            a.UpdateWorldAroundMe();
            // Reach ends the line as soon as the ball is within kicking reach; until then it keeps
            // running toward the ball.
            if (a.BallKickable)
            {
                a.EndActionForCurrentLine();
                return;
            }
            Approach(a, BallT.position);
        }

        public static void CelebrateGoalPlayer(FieldActor a)
        {
            // Only attacking actors celebrate, with a scale punch of 0.3 over 0.6 s, played twice.
            if (a.Attacking)
                a.transform.DOPunchScale(Vector3.one * 0.3f, 0.6f, 4, 0.5f).SetLoops(2).SetId(ID);
        }
    }
}

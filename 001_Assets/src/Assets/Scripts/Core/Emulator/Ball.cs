/*
 * Records the ball's position and scale while an emulator action is running, and plays them back
 * during a replay. Samples more than 0.021 s apart go into a queue capped at 192 entries. During a
 * replay, FixedUpdate applies one entry at a time, more than 0.03 s apart, so playback runs slower
 * than the recording. When no entry is left, it marks the replay done.
 */
using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>The emulator's ball: records its way while an action runs and plays it back in the replay.</summary>
    public class Ball : MonoBehaviour
    {
        public static Ball I;

        public Vector3 DefaultScale;
        public SpriteRenderer Light;

        OL.TT.FixedSizedQueue<FieldActor.DimAndScale> latestPositions;
        float lastRecord;
        float lastReplayMove;
        bool replayDone;

        void Awake()
        {
            I = this;
            // A scale set in the inspector is kept; only an unset zero vector falls back to the
            // current scale.
            if (DefaultScale == Vector3.zero)
                DefaultScale = transform.localScale;
            latestPositions = new OL.TT.FixedSizedQueue<FieldActor.DimAndScale>();
            // With samples more than 0.021 s apart, 192 entries span over 4 seconds of play (192 ×
            // 0.021 ≈ 4.03).
            latestPositions.Limit = 192;
        }

        void Update()
        {
            var em = EmulatorManager.I();
            if (em.Replaying || em.ActionPhase != EmulatorManager.ActionPhaseConst.RUNNING) return;
            if (Time.time - lastRecord > 0.021f)
            {
                latestPositions.Enqueue(new FieldActor.DimAndScale {pos = transform.position, scale = transform.localScale});
                lastRecord = Time.time;
            }
        }

        void FixedUpdate()
        {
            var em = EmulatorManager.I();
            if (!em.Replaying || replayDone || Time.time - lastReplayMove <= 0.03f) return;
            lastReplayMove = Time.time;
            // A null entry is treated as the end of the recording and raises ReplayingCompleted
            // exactly once, because replayDone then blocks further steps.
            var at = latestPositions.GetFromBottom();
            if (at == null)
            {
                replayDone = true;
                em.ReplayingCompleted = true;
                return;
            }
            transform.position = at.pos;
            transform.localScale = at.scale;
        }

        public void Stop()
        {
            DOTween.Kill(transform);
            transform.localScale = DefaultScale;
        }

        public void ResetReplay()
        {
            latestPositions.Clear();
            replayDone = false;
        }
    }
}

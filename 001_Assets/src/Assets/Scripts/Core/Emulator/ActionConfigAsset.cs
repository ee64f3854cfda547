using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>A director config: where the actors and the ball start and what each does (JSON of FieldActorData).</summary>
    public class ActionConfigAsset : ScriptableObject
    {
        public string Name;
        public string Group;
        public FieldActor.Act SucceedOnSuccess;
        public bool AutoCloseOnExpiry;
        public float ExpiryTime;
        public float ReproductionSpeedScale = 1f;
        public bool TurnOffBallSpot;
        public bool InvalidGoalOffside;
        public List<string> Players = new List<string>();
        public Vector3 BallPosition;
    }
}

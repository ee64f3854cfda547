/*
 * Abstract base for story actors stored as ScriptableObjects. BasicSetup caches the FVManager,
 * resets the relationship and registers the instance in AllNPCs. That registration lets
 * GetNPCByActor map a dialogue Actor to its NPC by ActorID.
 */
using System.Collections.Generic;
using UnityEngine;
using OL;
using static OL.TT;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
    public abstract class NPC : ScriptableObject
    {
        [SerializeField] string Name;
        public string ActorID;

        protected FVManager FVI;

        [DeHeader("Computed & Persisted", "FFFFFFFF", "256694FF", FontStyle.Bold)]
        public RelativeFinNum RelationshipWithCoach;

        /// <summary>
        /// Must be assigned before any BasicSetup call, because BasicSetup adds to it.
        /// </summary>
        public static HashSet<NPC> AllNPCs;

        public abstract void Setup();

        public abstract void DialogueSetupCall();

        public abstract void DialogueEndedCall();

        public static NPC GetNPCByActor(DG.Outspoken.Actor actor)
        {
            NPC found = null;

            // Compares actor.name with each ActorID and returns the first match, or null if none
            // matches; with duplicate IDs, the HashSet's iteration order decides which one is
            // returned.
            foreach(var npc in AllNPCs)
            {
                if(actor.name == npc.ActorID)
                {
                    found = npc;
                    break;
                }
            }

            return found;
        }

        public string GetName()
        {
            Match latestMatch = FVManager.I().LatestCompletedCalcMatch;

            // The opposing coach shows the latest opponent's trainer name untranslated; for every
            // other actor, Name is passed through I18n.T.
            if(Name == "ACTOR_OtherCoach" && latestMatch != null)
            {
                return latestMatch.Opponent().Trainer;
            }

            return I18n.T(Name);
        }

        public void BasicSetup()
        {
            FVI = FVManager.I();

            RelationshipWithCoach = RelativeFinNum.Zero;

            AllNPCs.Add(this);
        }
    }
}

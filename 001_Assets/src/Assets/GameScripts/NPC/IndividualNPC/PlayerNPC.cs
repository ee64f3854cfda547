/*
 * NPC for a player actor: it adds a Number field, does only the shared setup, and leaves both
 * dialogue hooks empty.
 */
using UnityEngine;

namespace FootballDrama
{
    public class PlayerNPC : NPC
    {
        public int Number;

        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {

        }

        public override void DialogueEndedCall()
        {
            
        }
    }
}

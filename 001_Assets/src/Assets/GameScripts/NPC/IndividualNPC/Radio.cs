/*
 * Radio actor that does only the shared setup; both of its dialogue hooks do nothing.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class Radio : NPC
    {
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

/*
 * Gives typed access to the dialogue project's global variables. Each property reads or writes the
 * OutspokenVars entry whose key is the same as the property name. Properties with only a setter
 * carry values into a dialogue, those with only a getter are read back from it, and the rest go
 * both ways.
 */
using DG.Outspoken;

namespace FootballDrama
{
    // the dialogue project's global variables, typed
    public static class OutVar
    {
        /// <summary>
        /// Write-only: the game sets these so the dialogue can branch on them. SwitchIncoming is
        /// reset to 0 before each dialogue and randomised for CONSULT_ICHING.
        /// </summary>
        public static int SwitchIncoming { set { OutspokenVars.Set("SwitchIncoming", value); } }
        public static int SwitchIncomingTwo { set { OutspokenVars.Set("SwitchIncomingTwo", value); } }
        public static int SpecialIncomingIntValue { set { OutspokenVars.Set("SpecialIncomingIntValue", value); } }
        public static int SpecialIncomingIntValueTwo { set { OutspokenVars.Set("SpecialIncomingIntValueTwo", value); } }
        public static int SpecialIncomingIntValueThree { set { OutspokenVars.Set("SpecialIncomingIntValueThree", value); } }
        public static int SpecialIncomingIntValueFour { set { OutspokenVars.Set("SpecialIncomingIntValueFour", value); } }
        /// <summary>
        /// Reset to 0 before each dialogue.
        /// </summary>
        public static int SpecialFocusedIntValue { get { return OutspokenVars.GetInt("SpecialFocusedIntValue"); } set { OutspokenVars.Set("SpecialFocusedIntValue", value); } }
        /// <summary>
        /// Karma, Chaos and NPCRel are reset to 0 before each dialogue. DialogueManager reads
        /// NPCRel at the end to change the second actor's relationship.
        /// </summary>
        public static int Karma { get { return OutspokenVars.GetInt("Karma"); } set { OutspokenVars.Set("Karma", value); } }
        public static int Chaos { get { return OutspokenVars.GetInt("Chaos"); } set { OutspokenVars.Set("Chaos", value); } }
        public static int NPCRel { get { return OutspokenVars.GetInt("NPCRel"); } set { OutspokenVars.Set("NPCRel", value); } }
        /// <summary>
        /// Unlike the values above, these counters are not reset by SetupVarsBeforeDialogue.
        /// </summary>
        public static int PressLadyQuestions { get { return OutspokenVars.GetInt("PressLadyQuestions"); } set { OutspokenVars.Set("PressLadyQuestions", value); } }
        public static int PressSilvioQuestions { get { return OutspokenVars.GetInt("PressSilvioQuestions"); } set { OutspokenVars.Set("PressSilvioQuestions", value); } }
        public static int PressSplatterQuestions { get { return OutspokenVars.GetInt("PressSplatterQuestions"); } set { OutspokenVars.Set("PressSplatterQuestions", value); } }

        /// <summary>
        /// Write-only strings that the game passes to the dialogue.
        /// </summary>
        public static string SpecialIncomingStringValue { set { OutspokenVars.Set("SpecialIncomingStringValue", value); } }
        public static string SpecialIncomingStringValueTwo { set { OutspokenVars.Set("SpecialIncomingStringValueTwo", value); } }
        public static string SpecialIncomingStringValueThree { set { OutspokenVars.Set("SpecialIncomingStringValueThree", value); } }
        public static string SpecialIncomingStringValueFour { get { return OutspokenVars.GetString("SpecialIncomingStringValueFour"); } set { OutspokenVars.Set("SpecialIncomingStringValueFour", value); } }
        public static string SpecialIncomingStringValueFive { get { return OutspokenVars.GetString("SpecialIncomingStringValueFive"); } set { OutspokenVars.Set("SpecialIncomingStringValueFive", value); } }
        public static string SpecialIncomingStringValueSix { set { OutspokenVars.Set("SpecialIncomingStringValueSix", value); } }
        /// <summary>
        /// Read at each node by DialogueManager as a TriggerType name after trimming, then cleared.
        /// </summary>
        public static string Layout { get { return OutspokenVars.GetString("Layout"); } set { OutspokenVars.Set("Layout", value); } }
        /// <summary>
        /// Read by DialogueUIManager.ShowNode as the name of a full-screen image, then cleared.
        /// </summary>
        public static string Image { get { return OutspokenVars.GetString("Image"); } set { OutspokenVars.Set("Image", value); } }
        /// <summary>
        /// Read-only: there is no setter for these two here.
        /// </summary>
        public static string ImageColor { get { return OutspokenVars.GetString("ImageColor"); } }
        public static string TextColor { get { return OutspokenVars.GetString("TextColor"); } }
        public static string PopupAnimation { get { return OutspokenVars.GetString("PopupAnimation"); } set { OutspokenVars.Set("PopupAnimation", value); } }
        /// <summary>
        /// Read at each node as a CardsConfig.InventoryItem name after trimming, and added to the
        /// coach's inventory once.
        /// </summary>
        public static string Inventory { get { return OutspokenVars.GetString("Inventory"); } set { OutspokenVars.Set("Inventory", value); } }
        public static string FirstActorAnimation { get { return OutspokenVars.GetString("FirstActorAnimation"); } set { OutspokenVars.Set("FirstActorAnimation", value); } }
        public static string SecondActorAnimation { get { return OutspokenVars.GetString("SecondActorAnimation"); } set { OutspokenVars.Set("SecondActorAnimation", value); } }
        /// <summary>
        /// The audio variables are set to null before each dialogue.
        /// </summary>
        public static string AudioBG { get { return OutspokenVars.GetString("AudioBG"); } set { OutspokenVars.Set("AudioBG", value); } }
        public static string AudioFX { get { return OutspokenVars.GetString("AudioFX"); } set { OutspokenVars.Set("AudioFX", value); } }
        public static string AudioFXTwo { get { return OutspokenVars.GetString("AudioFXTwo"); } set { OutspokenVars.Set("AudioFXTwo", value); } }

        /// <summary>
        /// Set to false before each dialogue.
        /// </summary>
        public static bool DisableInput { get { return OutspokenVars.GetBool("DisableInput"); } set { OutspokenVars.Set("DisableInput", value); } }
        public static bool EnableWordWrapping { get { return OutspokenVars.GetBool("EnableWordWrapping"); } }

        /// <summary>
        /// Read-only numbers set by the dialogue.
        /// </summary>
        public static float ShowImageFor { get { return OutspokenVars.GetFloat("ShowImageFor"); } }
        public static float IntroBalloonDuration { get { return OutspokenVars.GetFloat("IntroBalloonDuration"); } }
    }
}

/*
 * The Dialogues scene's dialogue UI. Open takes the UI settings and element references and starts
 * the setup; until then DUI is null and Update does nothing. ShowNode records each reached node
 * and, unless a special layout is open, shows a pending full-screen image or the node's contents,
 * plays its audio and focuses input. GoOnClicked and ChoiceClicked check the current click state,
 * switch it off, then advance through DialogueManager. Update nudges the player by shaking
 * whatever is waiting for input.
 */
using System.Collections.Generic;
using DG.Outspoken;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    // the Dialogues scene's dialogue UI: draws the nodes DialogueManager reaches and takes the player's clicks
    public class DialogueUIManager : DialogueUIHelper
    {
        /// <summary>
        /// Set in Awake and used by DialogueManager and Balloon.
        /// </summary>
        public static DialogueUIManager I;

        void Awake()
        {
            I = this;
        }

        public void Open(Dialogue dialogue)
        {
            // Must run before ShowNode or the click handlers, which read UI and DUI.
            UI = FVManager.I().UISettings;
            DUI = DialogueUIElements.I;
            SetupAndIntro = Setuppable.NewInstance();
            SetupAndIntro.Setupping();
            SetupDialogueUI(dialogue);
        }

        public void ShowNode(DialogueNode node, List<NodeContentInfo> contents, bool inSpecialLayout)
        {
            // Recorded even when the node goes to a special layout, so ChoiceClicked still finds
            // the node type and the choice texts.
            LatestNode = node;
            LatestNodeActorGuid = node.actorGuid;
            LatestNodeParsedTexts = contents;
            if (inSpecialLayout)
                return;

            if (!OutVar.Image.IsNullOrWhitespace())
            {
                // The image is taken and the variable cleared, so the next node does not show it
                // again.
                LoadImageAfterPreviousNode = OutVar.Image.Trim();
                OutVar.Image = null;
                DisplayFullScreenImage(LoadImageAfterPreviousNode);
            }
            else
            {
                DisplayNodeContentsAfterImageIfAny();
            }
            PlayNodeAudios();

            if (node.type == DialogueNodeType.Statement && FocusedNodeBalloon != null)
            {
                // May be absent, in which case no focus is set.
                var input = FindObjectOfType<DialogueInput>();
                if (input != null)
                    input.FocusOnBalloon(FocusedNodeBalloon.transform);
            }
        }

        // a click (or FIRE) on the focused balloon or on the special layout
        public void GoOnClicked(Transform clicked)
        {
            // While a special layout is open, a click only closes it and the dialogue does not
            // advance.
            if (SpecialLayoutManager.I.SpecialLayoutActive)
            {
                SpecialLayoutManager.I.CloseSpecial();
                return;
            }
            if (DisplayingNode || showingFullScreenNode || WhichClick() != WhichClicksToListen.SIMPLE_CLICK)
                return;
            // The state is switched off before advancing, so further clicks during the advance
            // fail the check above.
            SetWhichClick(WhichClicksToListen.SIMPLE_NO_CLICK);
            shakeState = ShakeState.NONE;
            FVAudioManager.Play("CLICK");
            DialogueManager.I.NextStep();
        }

        // a choice button, in the dialogue or in the special choice layout: the coach says it, then the dialogue goes on
        public void ChoiceClicked(int index)
        {
            // A choice from the special layout is accepted even when the state is CHOICE_NO_CLICK.
            if (WhichClick() == WhichClicksToListen.CHOICE_NO_CLICK && SpecialLayoutManager.I.SpecialLayoutActive)
                SetWhichClick(WhichClicksToListen.CHOICE_CLICK);
            // Clicks outside the choice state, on a non-choice node, or with an index at or past
            // the number of parsed texts are ignored.
            if (WhichClick() != WhichClicksToListen.CHOICE_CLICK || LatestNode.type != DialogueNodeType.Choice || index >= LatestNodeParsedTexts.Count)
                return;
            SetWhichClick(WhichClicksToListen.NONE, true);
            shakeState = ShakeState.NONE;
            FVAudioManager.Play("CLICK");
            PlatformHapticManager.I.TriggerImpactMedium();

            DUI.ChoicesContainer.DOFade(0, UI.FadeFast).OnComplete(() => DUI.ChoicesContainer.gameObject.SetActive(false));
            SpecialLayoutManager.I.CloseSpecialFromCode();

            var coach = Actor.ByName(FVManager.I().Rocco.ActorID);
            // The chosen text is shown as the coach's balloon; the dialogue moves on only when the
            // callback runs DialogueManager.Choose.
            InsertNewBaloon(coach, LatestNodeParsedTexts[index].parsedText, true, DUI.BeforeFadingInNewBalloon,
                DUI.AfterFadedInNewCallbackDelay, () => DialogueManager.I.Choose(index));
        }

        public void Close()
        {
            SetWhichClick(WhichClicksToListen.NONE);
            shakeState = ShakeState.NONE;
            DUI.Cover.DOFade(1, UI.FadeMedium);
        }

        void Update()
        {
            if (DUI == null || SimpleGameTimeManager.GameElapsedTime < FocusedNodeLastTimeShaken)
                return;
            // Whichever branch runs, the next check waits BalloonShakeAfterTime of game time.
            FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DUI.BalloonShakeAfterTime;
            if (shakeState == ShakeState.BALLOON && WhichClick() == WhichClicksToListen.SIMPLE_CLICK && FocusedNodeBalloon != null)
            {
                FocusedNodeBalloon.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.3f);
                ShakeActor();
            }
            else if (shakeState == ShakeState.CHOICES && WhichClick() == WhichClicksToListen.CHOICE_CLICK)
            {
                DUI.ChoicesContainer.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.3f);
            }
        }
    }
}

/*
 * Runs the dialogue screen for one story step. It fades in an introduction card, slides two actor
 * portraits in, and then shows each dialogue node as a speech balloon, a fullscreen text, a popup
 * image or up to three choice buttons. SetupDialogueUI starts a chain of DOTween callbacks that
 * runs through CloseDialogueIntro (directly or via CloseIntro) and EnterActors, and ends by
 * starting the current dialogue. After that, DisplayFullScreenImage or
 * DisplayNodeContentsAfterImageIfAny is called for each node, and some paths advance with
 * DialogueManager.I.NextStep. Per-node options come from OutVar fields, several of which are set
 * to null once used, and the whichClicks state tells input code which kind of click is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Outspoken;
using DG.Tweening;
using OL;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using TMPro;


namespace FootballDrama
{
    /// <summary>
    /// DUI, UI and SetupAndIntro are protected and not assigned in this class, so they have to be
    /// set before SetupDialogueUI is called, because that method dereferences DUI and UI at once.
    /// </summary>
    public abstract class DialogueUIHelper : MonoBehaviour
    {
        //Computed
        [DeHeaderAttribute("Computed", "000000FF", "C7B299FF",FontStyle.Bold, 11), SerializeField] private float balloonHeightDistanceHD;
        /// <summary>
        /// Together with the HD field above, these give the vertical gap and the scale for
        /// balloons. GetBalloonDistance and GetBalloonScale return the HD value when
        /// FVManager.I().IsHDVersion is true and the mobile value otherwise.
        /// </summary>
        [SerializeField] private float balloonHeightDistanceMobile;
        [SerializeField] private float ballonScaleHD;
        [SerializeField] private float ballonScaleMobile;

        public delegate void DialogueEvent(Transform firstChoice);
        /// <summary>
        /// Invoked only for the first choice button, only on the HD version and only when a handler
        /// is attached. It receives that button's transform.
        /// </summary>
        public DialogueEvent OnChoiceAppear;
        
        /// <summary>
        /// SetupDialogueUI resets this to an empty list. MoveCurrentBalloonsUp shifts every entry
        /// up each time InsertNewBaloon adds a balloon.
        /// </summary>
        public List<Balloon> OldBalloons;
        /// <summary>
        /// Newest balloon. InsertNewBaloon replaces it, and it stays null until the first balloon
        /// is created, which AddCurrentBalloonAndGetHeight checks for.
        /// </summary>
        public Balloon FocusedNodeBalloon;
        
        /// <summary>
        /// These must be set before DisplayNodeContentsAfterImageIfAny runs. Statement and
        /// fullscreen-text nodes read only entry 0 of LatestNodeParsedTexts, while choice nodes use
        /// at most the first three entries as button labels.
        /// </summary>
        public DialogueNode LatestNode;
        public string LatestNodeActorGuid;
        public List<NodeContentInfo> LatestNodeParsedTexts;

        /// <summary>
        /// Game time paired with shakeState. InsertNewBaloon sets it two seconds ahead, then resets
        /// it BalloonShakeAfterTime ahead once the balloon has faded in.
        /// </summary>
        protected float FocusedNodeLastTimeShaken;
        protected ShakeState shakeState = ShakeState.NONE;

        /// <summary>
        /// The SIMPLE values are used for statement nodes and the CHOICE values for choice nodes.
        /// Each NO_CLICK value is set when a node starts displaying and is replaced by the matching
        /// CLICK value once the node is shown.
        /// </summary>
        public enum WhichClicksToListen
        {
            NONE,
            SIMPLE_NO_CLICK,
            SIMPLE_CLICK,
            CHOICE_NO_CLICK,
            CHOICE_CLICK
        }

        private WhichClicksToListen whichClicks = WhichClicksToListen.NONE;

        /// <summary>
        /// Ignores some transitions. From CHOICE_NO_CLICK only CHOICE_CLICK is accepted, and from
        /// CHOICE_CLICK only NONE with fromChoiceClick true. For example, SetWhichClick(NONE) while
        /// in CHOICE_CLICK does nothing, but SetWhichClick(NONE, true) clears it. Every other state
        /// accepts any value, and callers that depend on the change re-read WhichClick afterwards.
        /// </summary>
        public void SetWhichClick(WhichClicksToListen which, bool fromChoiceClick = false)
        {
            if (whichClicks==WhichClicksToListen.CHOICE_NO_CLICK && which != WhichClicksToListen.CHOICE_CLICK)
                return;
            if (whichClicks == WhichClicksToListen.CHOICE_CLICK &&
                (which != WhichClicksToListen.NONE || !fromChoiceClick))
                return;
            whichClicks = which;
        }

        /// <summary>
        /// Returns the state as filtered by SetWhichClick. This can differ from the value last
        /// requested.
        /// </summary>
        public WhichClicksToListen WhichClick()
        {
            return whichClicks;
        }
        
        /// <summary>
        /// Set to true when node contents start displaying. Set back to false when a triggered
        /// balloon has finished fading in or the choice buttons have faded in.
        /// </summary>
        public bool DisplayingNode = false;

        /// <summary>
        /// RectTransform of the last balloon that started fading in. MoveCurrentBalloonsUp reads
        /// its height to space the next balloon.
        /// </summary>
        protected RectTransform previousBalloon;

        public string LoadImageAfterPreviousNode;

        protected enum ShakeState
        {
            NONE,
            BALLOON,
            CHOICES
        }

        protected GlobalUISettings UI;
        protected DialogueUIElements DUI;
        protected Setuppable SetupAndIntro;

        protected bool moraleCloseEnabled;
        protected bool consequencesCloseEnabled;
        protected bool showingFullScreenNode;
        
        /// <summary>
        /// Last Karma, Chaos and NPCRel values already shown as balloon feedback. SetupDialogueUI
        /// resets Karma and Chaos to zero, but NPCRel is not reset there.
        /// </summary>
        protected int latestKarmaValue;
        protected int latestChaosValue;
        protected int latestNPCRelValue;

        /// <summary>
        /// Set to GRAPH when a statement node meets the MORALE_ARROW or CONSEQUENCE layout.
        /// </summary>
        public TriggerType LatestLayoutValueNotChoiceNode;

        /// <summary>
        /// Guards CloseIntro so the intro closes once. It is set up front when the step has no
        /// short description, because that path closes the intro by itself.
        /// </summary>
        private bool didCloseDialogue = false;

        //First fade
        public void SetupDialogueUI(Dialogue dialogue)
        {
            // Builds the screen for a dialogue. It resets balloons, clicks and actors, sets
            // portraits, background and audio, and then either shows the intro card or schedules
            // CloseDialogueIntro. With a short description the intro stays open until CloseIntro
            // is called, while the other paths close it after a delay.
            DUI.IntroductionCoverGroup.alpha = 0;
            if (!FVManager.I().CurrentStoryStep.HasShortDesc)
                didCloseDialogue = true;
            
            // The shared cover fades in first, and only when it completes does the intro group
            // fade in.
            DialogueUIElements.I.Cover.DOFade(1, UI.FadeFast).OnComplete(() =>
            {
                DUI.IntroductionCoverGroup.DOFade(1, UI.FadeFast);
            });
            
            latestChaosValue = 0;
            latestKarmaValue = 0;
            
            // Hides every inventory icon, so only icons named by later nodes through
            // OutVar.Inventory appear.
            foreach (var trans in DUI.InventoryRoot)
            {
                ((Transform) trans).gameObject.SetActive(false);
            }

            // Destroys balloons left over from a previous dialogue, and OldBalloons is then
            // replaced with an empty list to match.
            foreach (var trans in DUI.BalloonsContainer)
            {
                Destroy(((Transform) trans).gameObject);
            }

            OldBalloons = new List<Balloon>();
            // If a CHOICE state is still set, the SetWhichClick guard ignores this reset.
            SetWhichClick(WhichClicksToListen.NONE);
            // A zero duration moves both portraits offscreen immediately, the first to the left
            // and the second to the right by PixelsToSlideActorIn. EnterActors later slides them
            // back 600 units over one second.
            DUI.FirstActorImage.rectTransform.DOAnchorPosX(DUI.FirstActorImage.rectTransform.anchoredPosition.x - DUI.PixelsToSlideActorIn, 0f);
            DUI.SecondActorImage.rectTransform.DOAnchorPosX(DUI.SecondActorImage.rectTransform.anchoredPosition.x + DUI.PixelsToSlideActorIn,0f);
            
            var currentStory = FVManager.I().CurrentStoryStep;
            DialogueInstanceHelper.SetupVarsBeforeDialogue();
            
            
            var actors = Actor.GetAll();
            Actor firstActor = null;
            Actor secondActor = null;
            // Matches actors by GameObject name against the step's actor IDs. A step whose ID
            // matches no actor stops setup with an exception before any portrait is set.
            foreach (var actor in actors)
            {
                if (actor.name == currentStory.FirstActor.ActorID)
                    firstActor = actor;
                if (actor.name == currentStory.SecondActor.ActorID)
                    secondActor = actor;
            }
            if (firstActor == null)
                throw new Exception("Could not find actor with ID "+currentStory.FirstActor.ActorID);
            if (secondActor == null)
                throw new Exception("Could not find actor with ID "+currentStory.SecondActor.ActorID);

            var firstActorAnimator = DUI.FirstActorImage.GetComponent<Animator>();
            var secondActorAnimator = DUI.SecondActorImage.GetComponent<Animator>();

            // Animators start disabled. AnimateActor enables one only for a non-Idle animation.
            firstActorAnimator.enabled = false;
            secondActorAnimator.enabled = false;
            
            DUI.FirstActorName.text = currentStory.FirstActor.GetName();
            DUI.FirstActorImage.overrideSprite = firstActor.portraitSprite;
            
            DUI.SecondActorName.text = currentStory.SecondActor.GetName();
            if (currentStory.RandomizeActors)
            {
                // Random.Range with integer arguments excludes the upper bound, so any index from
                // 0 to Count-1 can be picked.
                DUI.SecondActorImage.overrideSprite =
                    secondActor.portraits[UnityEngine.Random.Range(0, secondActor.portraits.Count)].sprite;
            }
            else
            {
                DUI.SecondActorImage.overrideSprite = secondActor.portraitSprite;
            }

            if (currentStory.BackgroundImage != null)
                DUI.DialogueContainer.overrideSprite = currentStory.BackgroundImage;
            // On HD the HD background, when present, replaces the one set just above. Otherwise
            // the default stays.
            if (FVManager.I().IsHDVersion)
            {
                if (currentStory.BackgroundImageHD != null)
                    DUI.DialogueContainer.overrideSprite = currentStory.BackgroundImageHD;
            }

            DUI.DialogueContainer.color = currentStory.BackgroundColour;
            
            // Audio starts 0.3 seconds later, and only if the step names music or an effect.
            if (!currentStory.AudioID.IsNullOrWhitespace() || !currentStory.SfxID.IsNullOrWhitespace())
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    if (currentStory.DoNotFadeInAudio)
                    {
                        // The current music volume is captured before the 0.7 second fade-out and
                        // restored in its callback. This makes the new tracks play at the old
                        // level instead of the faded one.
                        float volumeToSet = DeAudioManager.GetAudioGroup(DeAudioGroupId.Music).volume;
                            
                        FVAudioManager.FadeOut(DeAudioGroupId.Music, 0.7f, () =>
                        {
                            DeAudioManager.GetAudioGroup(DeAudioGroupId.Music).volume = volumeToSet;
                            if (!currentStory.AudioID.IsNullOrWhitespace())
                                FVAudioManager.Play(currentStory.AudioID, true);
                            if (!currentStory.SfxID.IsNullOrWhitespace())
                                FVAudioManager.Play(currentStory.SfxID, true);
                        });
                    }
                    else
                    {
                        if (!currentStory.AudioID.IsNullOrWhitespace())
                            FVAudioManager.Crossfade(currentStory.AudioID, true, 1.5f);
                        if (!currentStory.SfxID.IsNullOrWhitespace())
                            FVAudioManager.Crossfade(currentStory.SfxID, true, 1.5f);
                    }
                });

            // Fades the cover back out over 0.5 seconds, in parallel with the fade-in started
            // above.
            DialogueUIElements.I.Cover.DOFade(0, 0.5f);
            
                
            // Delay before the intro closes itself when there is no short description. Steps
            // without an intro image use UI.FadeFast instead.
            var DelayToWait = DUI.IntroFixedDisplay;
            
            if (currentStory.StepIntro!=null)
            {
                

                // Input is disabled on HD while the intro card animates. It is re-enabled in
                // slowed form when EnterActors finishes sliding the actors.
                if (FVManager.I().IsHDVersion)
                {
                    Delogger.Log("INPUT", "false");
                    InputManager.InputCollectRemapRaise.I.EnableInput(false);
                }
                
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    DUI.IntroductionCoverGroup.gameObject.SetActive(true);

                    DUI.IntroductionCoverGroup.transform.DOScale(1, 0.3f).OnComplete(() =>
                    {
                        DUI.IntroductionCoverGroup.transform.DOScale(1, 0.2f).SetEase(Ease.OutExpo);
                    });

                    // A small punch, then a sound and a flip to -90 degrees around Y and back,
                    // followed by a shake of the image. The tween is tagged BadgeAnimation so it
                    // can be found by ID.
                    DUI.IntroductionCoverGroup.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.1f, 1, 0.3f).SetId("BadgeAnimation")
                        .OnComplete(() =>
                        {
                            FVAudioManager.Play("CARD_FAIL");
                            DUI.IntroductionCoverGroup.transform
                                .DORotate(new Vector3(0f, -90f, 0f), 0.1f).SetEase(Ease.OutQuad).OnComplete(
                                    () =>
                                    {
                                        DUI.IntroductionCoverGroup.transform
                                            .DORotate(new Vector3(0f, 0f, 0f), 0.1f).SetEase(Ease.OutQuad);
                                            DUI.IntroductionImage.transform.DOShakePosition(0.5f, 20f, 4, 0f, true);
                                    });
                        });
                });
                
                DUI.IntroductionImage.overrideSprite = currentStory.StepIntro;
                DUI.IntroductionTitle.text = I18n.T(dialogue.title);
                DUI.IntroductionShortDesc.text = "";
                // With a short description the text is revealed character by character after one
                // second, and one second later the card punches and, on HD, input focuses the
                // intro. The intro then waits for CloseIntro.
                if (FVManager.I().CurrentStoryStep.HasShortDesc)
                {
                    var revealConfig=new TT.RevealCharactersConfig(DUI.IntroductionShortDesc,
                        I18n.T("STEP_SHORT_DESC_" + FVManager.I().CurrentStoryStep.Step),
                        FVManager.I().UISettings.TextCharWriteSpeedSlow,
                        FVManager.I().UISettings.TextCharInducedPause);

                    DOVirtual.DelayedCall(1f, () =>
                    {
                        Delogger.Log("DIALOGUE", "Reveal description");
                        TT.RevealCharacters(revealConfig);

                        DOVirtual.DelayedCall(1, () =>
                        {
                            DUI.IntroductionCoverGroup.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 0.3f, 1, 0.3f);
                            FocusOnCloseIntroduction();
                        });
                    });
                }
                else
                {
                    CloseDialogueIntro(currentStory,DelayToWait);
                }
            }
            else
            {
                // Without an intro image the card is hidden and its texts cleared. The intro then
                // closes after UI.FadeFast.
                DUI.IntroductionCoverGroup.gameObject.SetActive(false);
                DUI.IntroductionTitle.text = "";
                DUI.IntroductionShortDesc.text = "";
                DelayToWait = UI.FadeFast;
                CloseDialogueIntro(currentStory,DelayToWait);
            }

            // These run on every path, so the intro container is active and fading in even when
            // CloseDialogueIntro has already been scheduled.
            DUI.Introduction.gameObject.SetActive(true);
            DUI.IntroductionCoverGroup.DOFade(1, UI.FadeFast);

            DUI.DialogueIntroductionBackground.alpha = 0f;
            DUI.DialogueIntroductionBackground.gameObject.SetActive(true);
        }

        public void CloseIntro()
        {
            // Only the first call acts. A step without a short description is already marked
            // closed in SetupDialogueUI, so the call does nothing there.
            if(didCloseDialogue)
                return;
            didCloseDialogue = true;
            var currentStory = FVManager.I().CurrentStoryStep;
            CloseDialogueIntro(currentStory);
        }

        private void CloseDialogueIntro(StoryStepConfig.StoryStep currentStory,float coverDuration = 0)
        {
            // After coverDuration (zero from CloseIntro), the actors and balloons are activated.
            // The cover then fades to full, the intro is hidden behind it, the cover fades out and
            // the actors enter.
            DOVirtual.DelayedCall(coverDuration,()=>
            {
                DUI.DialogueActorsAndBalloons.gameObject.SetActive(true);
                // Steps whose first node is an intro show the DialogueIntroduction overlay at full
                // alpha. DisplayNodeContentsAfterImageIfAny then treats it as already open.
                if (currentStory.FirstNodeIsIntro)
                {
                    DUI.DialogueIntroduction.alpha = 1;
                    DUI.DialogueIntroduction.gameObject.SetActive(true);
                    DUI.DialogueIntroduction.DOFade(1, DUI.IntroFadeoutTime / 4);
                }

                DUI.Cover.DOFade(1, UI.FadeMedium).OnComplete(() =>
                {
                    DUI.Introduction.gameObject.SetActive(false);
                    DUI.Cover.DOFade(0, UI.FadeFast);
                    EnterActors();
                });
            }); 
        }

        private void EnterActors()
        {
            DUI.FullScreenDialogue.DOFade(1, UI.FadeMedium);
            DUI.FullScreenDialogue.gameObject.SetActive(true);
            DUI.DialogueActorsAndBalloons.alpha = 1;
            // The first actor's child tagged TT.SecondImage is hidden, then faded to 0.3 alpha
            // after 0.5 seconds. GetComponent fails if no child has that tag.
            Image smoke = OL.TT.FindGameObjectChildWithTag(DUI.FirstActorImage.gameObject, TT.SecondImage)
                .GetComponent<Image>();
            smoke.SetAlpha(0f);
            DOVirtual.DelayedCall(0.5f, () => { smoke.DOFade(0.3f, UI.FadeFast); });

            // Both portraits slide toward the centre by 600 units over one second. The rest of the
            // start-up waits for the second slide to complete.
            DUI.FirstActorImage.rectTransform.DOAnchorPosX(
                DUI.FirstActorImage.rectTransform.anchoredPosition.x + 600,
                1f);
            DUI.SecondActorImage.rectTransform.DOAnchorPosX(
                DUI.SecondActorImage.rectTransform.anchoredPosition.x - 600,
                1f).OnComplete(() =>
            {
                if (FVManager.I().IsHDVersion)
                {
                    Delogger.Log("INPUT", "true");
                    InputManager.InputCollectRemapRaise.I.SlowDownInput();
                }
                
                // One second after the slide, setup is reported complete and simple clicks are
                // enabled before the dialogue starts, so the first node begins from SIMPLE_CLICK.
                DOVirtual.DelayedCall(1f, () =>
                {
                    SetupAndIntro.SetupCompleted();
                    SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                    DialogueManager.I.CurrentDialogue.Start();
                });
            });
        }

        protected void DisplayFullScreenImage(string name)
        {
            // Any exception in this block is logged and skips the popup, going straight to the
            // node contents. This happens for an unknown image tag, where ?? throws on a null
            // sprite, and for an unparsable animation name.
            try
            {
                showingFullScreenNode = true;
                
                // Marks a fullscreen node before loading, so the flag is already set even if
                // loading fails.
                var imageToLoad = FVManager.I().ImagesForDialogues.GetSpriteForTag(name);
                DUI.PopupImage.overrideSprite = imageToLoad ?? 
                                                throw new Exception("ImagesForDialogues " + name + " resource not found");

                if (!OutVar.ImageColor.IsNullOrWhitespace())
                    DUI.PopupImage.color = OL.TT.HexToColor(OutVar.ImageColor);
                else
                    DUI.PopupImage.color = Color.white;

                var anim = DUI.PopupImageContainer.GetComponent<Animator>();
                // The popup starts small, upside down and invisible. The animation below scales it
                // to 1.05, settles it at 1 and rotates it upright.
                DUI.PopupImage.transform.SetLocalScale(0.3f);
                DUI.PopupImage.transform.rotation = Quaternion.Euler(0, 0, 180);
                
                DUI.PopupImage.SetAlpha(0);
                
                if(!OutVar.PopupAnimation.IsNullOrWhitespace())
                {
                    // The animation name must match a StoryStepConfig.PopupAnimation member
                    // exactly. Its integer value is sent to the Animator parameter
                    // AnimationTypePopup.
                    var animType = (StoryStepConfig.PopupAnimation)Enum.Parse(typeof(StoryStepConfig.PopupAnimation), OutVar.PopupAnimation);
                    anim.SetInteger("AnimationTypePopup", (int) animType);
                    anim.enabled = true;
                }
                else
                {
                    anim.enabled = false;
                }
                // PopupAnimation is cleared on both the success path and the catch path, so it
                // never carries over to the next image.
                OutVar.PopupAnimation = null;
                OL.TT.FadeInCallback(DUI.PopupImageContainer,  UI.FadeSlow, () =>
                {
                    DUI.PopupImage.DOFade(1, 0.5f);
                    DUI.PopupImage.transform.DOScale(1.05f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        DUI.PopupImage.transform.DOScale(1f, 0.5f);
                    });
                    DUI.PopupImage.transform.DORotate(new Vector3(0,0,0), 0.5f).SetEase(Ease.OutExpo);

                    // An OutVar.ShowImageFor of zero means the default of three seconds. For
                    // example, 5 keeps the image up for five seconds after it appears.
                    float ShowImageFor = 3;
                    if (OutVar.ShowImageFor != 0)
                    {
                        ShowImageFor = OutVar.ShowImageFor;
                    }

                    DOVirtual.DelayedCall(ShowImageFor, () =>
                    {
                        DUI.PopupImage.transform.DORotate(new Vector3(0,0,180), 0.3f).SetEase(Ease.OutExpo).OnComplete(() =>
                        {
                            DUI.PopupImage.transform.Rotate(0,0,0);
                        });
                        DUI.PopupImage.transform.DOScale(0.3f, 0.3f);
                        // The node contents are shown only after the popup container has faded
                        // out, so the image and its node never overlap.
                        OL.TT.FadeOut(DUI.PopupImageContainer, UI.FadeFast, () =>
                        {
                            DisplayNodeContentsAfterImageIfAny();
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                Delogger.Log(ex, ex.Message);
                OutVar.PopupAnimation = null;
                DisplayNodeContentsAfterImageIfAny();
            }
        }

        protected void DisplayNodeContentsAfterImageIfAny()
        {
            // Covers the whole time node contents are being shown. InsertNewBaloon or the choice
            // fade-in clears it.
            DisplayingNode = true;
            
            var dialogueUI = DialogueUIManager.I;
            var FVMan = FVManager.I();

            // The inventory icon is found by name under InventoryRoot and activated, with a punch
            // on this component's own object. The name is then cleared so the next node does not
            // repeat it.
            if (!OutVar.Inventory.IsNullOrWhitespace())
            {
                OL.TT.Search(DialogueUIElements.I.InventoryRoot.transform, OutVar.Inventory , true).gameObject.SetActive(true);
                base.gameObject.transform.DOPunchScale(new Vector3(0.7f, 0.7f, 0), 0.35f, 10, 20f);
                OutVar.Inventory = null;
            }

            if (!OutVar.FirstActorAnimation.IsNullOrWhitespace())
            {
                AnimateActor(OutVar.FirstActorAnimation, DUI.FirstActorImage);
            }
            if (!OutVar.SecondActorAnimation.IsNullOrWhitespace())
            {
                AnimateActor(OutVar.SecondActorAnimation, DUI.SecondActorImage);
            }

            // Both animation names are cleared whether or not they parsed, so each applies to this
            // node only.
            OutVar.FirstActorAnimation = null;
            OutVar.SecondActorAnimation = null;

            // DISPLAY_TEXT shows entry 0 as fullscreen text and advances without a click. The text
            // shows for its length times TextCharWriteSpeedFast plus OutVar.IntroBalloonDuration.
            if (DialogueManager.I.CurrentLayout == TriggerType.DISPLAY_TEXT)
            {
                showingFullScreenNode = true;
                DUI.FullScreenText.enableWordWrapping = OutVar.EnableWordWrapping;
                
                if (!OutVar.TextColor.IsNullOrWhitespace())
                    DUI.FullScreenText.color = OL.TT.HexToColor(OutVar.TextColor);
                else
                    DUI.FullScreenText.color = Color.white;
                
                DUI.FullScreenText.text = LatestNodeParsedTexts[0].parsedText;
                var actorId = dialogueUI.LatestNode.GetActor().name;
                // The fullscreen line is also logged as a balloon without trigger when the speaker
                // is one of the two step actors. A narrator or another actor gets no balloon.
                if (actorId == FVMan.CurrentStoryStep.FirstActor.ActorID ||
                    actorId == FVMan.CurrentStoryStep.SecondActor.ActorID)
                {
                    InsertNewBaloon(dialogueUI.LatestNode.GetActor(), LatestNodeParsedTexts[0].parsedText, false, 0, 0);
                }

                DUI.DialogueIntroductionBackground.alpha = 0;

                // True when the step opened the overlay at full alpha. In that case the background
                // fades in slowly instead of re-fading the overlay.
                bool alreadyOpen = Mathf.Approximately(DUI.DialogueIntroduction.alpha, 1);
                
                if (!alreadyOpen)
                {
                    DUI.DialogueIntroduction.gameObject.SetActive(true);
                    DUI.DialogueIntroduction.DOFade(1, UI.FadeFast);
                }
                
                PlayNodeAudios();
                // The text is snapped to normal scale and grows to 1.2 over three seconds, and is
                // reset to 1 after the node ends.
                DUI.FullScreenText.transform.DOScale(new Vector3(1f, 1f,0.3f), 0);
                DUI.FullScreenText.transform.DOScale(new Vector3(1.2f, 1.2f,0.3f), 3);

                DUI.DialogueIntroductionBackground.DOFade(1, alreadyOpen ? UI.FadeSlow : UI.FadeFast)
                    .OnComplete(() =>
                    {
                        // For example, 120 characters at 0.02 seconds each plus an
                        // IntroBalloonDuration of 1.5 gives a wait of 3.9 seconds before the
                        // background fades and NextStep is called.
                        var textDelayTime = DUI.FullScreenText.text.Length * UI.TextCharWriteSpeedFast +
                                            OutVar.IntroBalloonDuration;
                        DOVirtual.DelayedCall(textDelayTime, () =>
                        {
                            DUI.DialogueIntroductionBackground.DOFade(0, UI.FadeMedium)
                                .OnComplete(() =>
                                {
                                    DialogueManager.I.NextStep();
                                    DUI.FullScreenText.transform.DOScale(new Vector3(1f, 1f,1), 0);
                                });
                        });
                    });
            }
            else
            {
                // Every other layout hides the fullscreen overlay and branches on the node type.
                // Node types other than Statement and Choice display nothing further.
                showingFullScreenNode = false;
                
                DUI.DialogueIntroduction.DOFade(0, UI.FadeSlow).OnComplete(() =>
                {
                    DUI.DialogueIntroduction.gameObject.SetActive(false);
                });
                
                switch (LatestNode.type)
                {
                    case DialogueNodeType.Statement:
                        // If a CHOICE state blocked this change, the method returns here and no
                        // balloon is drawn for the statement.
                        SetWhichClick(WhichClicksToListen.SIMPLE_NO_CLICK);
                        if (WhichClick()!=WhichClicksToListen.SIMPLE_NO_CLICK)
                            return;
                        
                        var actor = Actor.ByGuid(LatestNodeActorGuid);
                        var content = LatestNodeParsedTexts[0].parsedText;
                        bool useCallback = false;
                        // MORALE_ARROW and CONSEQUENCE hand the node to SpecialLayoutManager and
                        // reset the layout to GRAPH, so the special layout applies to this node
                        // only. Only the normal case lets the balloon re-enable simple clicks.
                        if (DialogueManager.I.CurrentLayout == TriggerType.MORALE_ARROW)
                        {
                            SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                            DialogueManager.I.CurrentLayout = TriggerType.GRAPH;
                            LatestLayoutValueNotChoiceNode = TriggerType.GRAPH;
                            
                            
                            SpecialLayoutManager.I.MetSpecialLayoutNode(SpecialLayoutManager.Layout.ZOOM_IN);
                            EventSystem.current.SetSelectedGameObject(DUI.MoraleSpecialLayout.gameObject);
                        } else if (DialogueManager.I.CurrentLayout == TriggerType.CONSEQUENCE)
                        {
                            // Moving from SIMPLE_NO_CLICK to CHOICE_NO_CLICK is allowed. The
                            // CHOICE guard in SetWhichClick then holds until CHOICE_CLICK is
                            // requested.
                            SetWhichClick(WhichClicksToListen.CHOICE_NO_CLICK);
                            DialogueManager.I.CurrentLayout = TriggerType.GRAPH;
                            LatestLayoutValueNotChoiceNode = TriggerType.GRAPH;
                             
                            SpecialLayoutManager.I.MetSpecialLayoutNode(SpecialLayoutManager.Layout.CHOICE);
                            EventSystem.current.SetSelectedGameObject(DUI.MoraleSpecialLayout.gameObject);
                        }
                        else
                        {
                            useCallback = true;
                        }
                        
                        // The last lambda is passed as callbackSooner, which InsertNewBaloon runs
                        // right after placing the balloon. Clicks therefore return before the
                        // fade-in, and only if nothing else changed the state.
                        InsertNewBaloon(actor, content,true,DUI.BeforeFadingInNewBalloon,DUI.AfterFadedInNewCallbackDelay,null,
                            () =>
                            {
                                if(useCallback)
                                if (WhichClick() == WhichClicksToListen.SIMPLE_NO_CLICK)
                                    SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                            });
                        break;

                    case DialogueNodeType.Choice:
                        SetWhichClick(WhichClicksToListen.CHOICE_NO_CLICK);
                        DUI.ChoicesContainer.alpha = 0f;
                        DUI.ChoicesContainer.gameObject.SetActive(true);
                        
                        // There are three button slots. Slots beyond the number of parsed texts
                        // are hidden, and any texts beyond three are not shown.
                        for (int i = 0; i < 3; i++)
                        {
                            if (i < LatestNodeParsedTexts.Count)
                            {
                                var choice = DUI.ChoiceNode[i];
                                var choiceContent = LatestNodeParsedTexts[i].parsedText;
                                // The label is the first TextMeshProUGUI found, including inactive
                                // children. First throws if the button has none.
                                choice.GetComponentsInChildren<TextMeshProUGUI>(true).First().text =
                                    choiceContent;
                                choice.gameObject.SetActive(true);
                                if (i == 0 && OnChoiceAppear!=null && FVManager.I().IsHDVersion)
                                    OnChoiceAppear(choice.transform);
                                
                                DOVirtual.DelayedCall(0.5f, () =>
                                {
                                    choice.gameObject.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 10);
                                });

                                var choiceButtonNavigation = choice.GetComponent<Button>().navigation;
                                // Slot 0 is selected. With two choices, slots 0 and 1 point at
                                // each other. With three, slot 0 goes left or up to slot 2 and
                                // slot 1 goes right or down to slot 2. Slot 2's navigation is left
                                // as configured.
                                switch (i)
                                {
                                    case 0:
                                        EventSystem.current.SetSelectedGameObject(choice.gameObject);
                                        if (LatestNodeParsedTexts.Count < 3)
                                        {
                                            choiceButtonNavigation.selectOnLeft = DUI.ChoiceNode[1];
                                            choiceButtonNavigation.selectOnUp = DUI.ChoiceNode[1];    
                                        }else
                                        {
                                            choiceButtonNavigation.selectOnLeft = DUI.ChoiceNode[2];
                                            choiceButtonNavigation.selectOnUp = DUI.ChoiceNode[2];
                                        }

                                        break;
                                    case 1:

                                        if (LatestNodeParsedTexts.Count < 3)
                                        {
                                            choiceButtonNavigation.selectOnRight = DUI.ChoiceNode[0];
                                            choiceButtonNavigation.selectOnDown = DUI.ChoiceNode[0];    
                                        }else
                                        {
                                            choiceButtonNavigation.selectOnRight = DUI.ChoiceNode[2];
                                            choiceButtonNavigation.selectOnDown = DUI.ChoiceNode[2];
                                        }

                                        break;
                                }

                                // Navigation is a struct, so the modified copy has to be assigned
                                // back to take effect.
                                choice.GetComponent<Button>().navigation = choiceButtonNavigation;

                            }
                            else
                            {
                                DUI.ChoiceNode[i].gameObject.SetActive(false);
                            }
                        }

                        shakeState = ShakeState.CHOICES;

                        // Choice clicks are accepted only after the container has fully faded in.
                        // At that point DisplayingNode is also cleared.
                        DUI.ChoicesContainer.DOFade(1, DUI.ChoiceFadeInTime).OnComplete(() =>
                        {
                            DisplayingNode = false;
                            SetWhichClick(WhichClicksToListen.CHOICE_CLICK);
                        });
                        break;
                    
                }
            }

            
        }
        
        /// <summary>
        /// The name must match a StoryStepConfig.ActorAnimation member, otherwise the error is
        /// logged and nothing changes. Idle sets the parameter but does not enable the Animator,
        /// while other values enable it.
        /// </summary>
        private void AnimateActor(string animationName,Image actorImage)
        {
            try
            {
                var animType = (StoryStepConfig.ActorAnimation)Enum.Parse(typeof(StoryStepConfig.ActorAnimation), animationName);
                var anim = actorImage.GetComponent<Animator>();    
                
                if (animType == StoryStepConfig.ActorAnimation.Idle)
                {
                    anim.SetInteger("AnimationTypeActor",(int) StoryStepConfig.ActorAnimation.Idle);
                }
                else
                {
                    anim.SetInteger("AnimationTypeActor",(int) animType);
                    anim.enabled = true;
                }
            }
            catch (Exception ex)
            {
                Delogger.LogError(ex, ex.Message);
            }
        }

        public void PlayNodeAudios()
        {
            // Names are trimmed and upper-cased before lookup, so " crowd " plays CROWD. In
            // production failures are logged, elsewhere they propagate. Each field is cleared
            // after use.
            if (!OutVar.AudioBG.IsNullOrWhitespace())
            {
                if (FVManager.I().Production)
                {
                    try
                    {
                        FVAudioManager.Crossfade(OutVar.AudioBG.Trim().ToUpper(), true);
                    }
                    catch (Exception ex)
                    {
                        Delogger.LogError(ex, ex.Message);
                    }
                }
                else
                    FVAudioManager.Crossfade(OutVar.AudioBG.Trim().ToUpper(), true);

                OutVar.AudioBG = null;
            }
                

            if (!OutVar.AudioFX.IsNullOrWhitespace())
            {
                if (FVManager.I().Production)
                {
                    try
                    {
                        FVAudioManager.Play(OutVar.AudioFX.Trim().ToUpper());
                    }
                    catch (Exception ex)
                    {
                        Delogger.LogError(ex, ex.Message);
                    }
                }
                else
                    FVAudioManager.Play(OutVar.AudioFX.Trim().ToUpper());

                OutVar.AudioFX = null;
            }
            
            if (!OutVar.AudioFXTwo.IsNullOrWhitespace())
            {
                if (FVManager.I().Production)
                {
                    try
                    {
                        FVAudioManager.Play(OutVar.AudioFXTwo.Trim().ToUpper());
                    }
                    catch (Exception ex)
                    {
                        Delogger.LogError(ex, ex.Message);
                    }
                }
                else
                    FVAudioManager.Play(OutVar.AudioFXTwo.Trim().ToUpper());
                
                OutVar.AudioFXTwo = null;
            }
        }

        public float GetBalloonDistance()
        {
            if (FVManager.I().IsHDVersion)
                return balloonHeightDistanceHD;
            return balloonHeightDistanceMobile;
        }

        public float GetBalloonScale()
        {
            if (FVManager.I().IsHDVersion)
                return ballonScaleHD;
            return ballonScaleMobile;
        }

        /// <summary>
        /// Returns 0 when there is no balloon yet. Otherwise it calls SetReadAndGetHeight on the
        /// current balloon. InsertNewBaloon calls this for that side effect and discards the
        /// height.
        /// </summary>
        protected float AddCurrentBalloonAndGetHeight()
        {
            if (FocusedNodeBalloon == null)
                return 0f;

            return FocusedNodeBalloon.SetReadAndGetHeight();
        }

        /// <summary>
        /// Each old balloon moves up by half the previous height, plus half the new height, plus
        /// the gap. For example, heights 100 and 60 with a gap of 20 give 50 + 30 + 20 = 100. With
        /// no previous balloon the new height is used for both halves.
        /// </summary>
        protected void MoveCurrentBalloonsUp()
        {
            float newBalloonSize =
                ((RectTransform) FocusedNodeBalloon.BackgroundImage.transform).sizeDelta.y;
            float previousBalloonSize = newBalloonSize;
            if (previousBalloon != null)
                previousBalloonSize = previousBalloon.sizeDelta.y;
            
            foreach (var oldBalloon in OldBalloons)
            {
                oldBalloon.MoveUp(previousBalloonSize/2 + newBalloonSize/2 + GetBalloonDistance());
            }
        }
        
        protected void ShakeActor()
        {
            // Does nothing when no actor spoke last or the GUID resolves to null.
            if (LatestNodeActorGuid.IsNullOrWhitespace())
                return;
            var lastTalkedActor = Actor.ByGuid(LatestNodeActorGuid);
            if (lastTalkedActor != null)
            {
                bool isLeft = IsLeft(lastTalkedActor);
                Image talked = isLeft ? DUI.FirstActorImage : DUI.SecondActorImage;
                var diff = 20;

                // The speaker's portrait dips 20 units and then returns. The second tween reads
                // the position after the first completes, so it ends where it started.
                talked.rectTransform.DOAnchorPosY(talked.rectTransform.anchoredPosition.y - diff, DUI.ShakeActorDuration).OnComplete(() =>
                {
                    talked.rectTransform.DOAnchorPosY(talked.rectTransform.anchoredPosition.y + diff, DUI.ShakeActorDuration);
                });
            }
        }
        
        protected bool IsLeft(Actor actor)
        {
            // A null actor counts as left and is logged, so callers still get a side.
            if (actor == null)
            {
                Delogger.Log("IsLeft", "actor null");
                return true;
            }

            // The left side belongs to the step's first actor, and every other actor is drawn on
            // the right.
            return actor.name == FVManager.I().CurrentStoryStep.FirstActor.ActorID;

        }
        
        /// <summary>
        /// Creates the new focused balloon and stacks the older ones above it. After
        /// beforeFadingInNewBalloon it fades the balloon in over the same duration, then clears
        /// DisplayingNode and runs callback. callbackSooner runs synchronously before any delay.
        /// </summary>
        protected void InsertNewBaloon(Actor actor, string content, bool addTrigger,float beforeFadingInNewBalloon,float afterFadedInNewCallbackDelay, Action callback = null,Action callbackSooner = null)
        {
            var isLeft = IsLeft(actor);

            AddCurrentBalloonAndGetHeight();
            
            FocusedNodeBalloon = Instantiate(DUI.BalloonPrefab, DUI.BalloonsContainer, false);
            // Multiplies the prefab's scale rather than setting it, so a prefab scale of 2 with a
            // balloon scale of 0.5 gives 1.
            FocusedNodeBalloon.transform.localScale *= GetBalloonScale();
            FocusedNodeBalloon.BalloonGroup.alpha = 0f;
            
            FocusedNodeBalloon.Setup(isLeft, true, actor.secondaryColor, content,addTrigger);
                
            FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + 2f;
            shakeState = ShakeState.BALLOON;
            // Uses the new balloon's size and the previousBalloon from the last insert. This has
            // to run before previousBalloon is reassigned below.
            MoveCurrentBalloonsUp();

            if (callbackSooner!=null)
                callbackSooner();
            
            DOVirtual.DelayedCall(beforeFadingInNewBalloon, () =>
            {
                // Captures this balloon as the one later feedback attaches to. The next insert
                // will read its size.
                previousBalloon = FocusedNodeBalloon.transform as RectTransform;
                var last = previousBalloon.GetComponent<Balloon>();

                FocusedNodeBalloon.BalloonGroup.transform.DOPunchScale(new Vector3(-0.3f,-0.3f), 0.3f, 6, 3f);
                FocusedNodeBalloon.BalloonGroup.DOFade(1, beforeFadingInNewBalloon).OnComplete(() =>
                {
                    FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                    DOVirtual.DelayedCall(0.4f, () =>
                    {

                        // Balloons inserted with addTrigger false leave DisplayingNode unchanged.
                        if (addTrigger)
                        {
                            DisplayingNode = false;
                        }

                        //skip a click if the story next node is a choice
                        if (LatestNode.type == DialogueNodeType.Statement &&
                            LatestNode.GetNextContentNode() != null &&
                            LatestNode.GetNextContentNode().type == DialogueNodeType.Choice &&
                            WhichClick() == WhichClicksToListen.SIMPLE_NO_CLICK)
                        {
                            DialogueManager.I.NextStep();
                        }
                    },true);
                    
                    // Feedback appears only when a callback is given. It shows each stat's change
                    // since the last shown value, for example Karma going from 2 to 5 adds +3 to
                    // this balloon, and then the recorded value is updated.
                    if (callback != null)
                    {
                        DOVirtual.DelayedCall(afterFadedInNewCallbackDelay, () =>
                            {
                                callback();
                                if (OutVar.Karma != latestKarmaValue)
                                {
                                    if (last!=null)
                                        last.AddFeedback(Balloon.EffectType.KARMA,
                                            OutVar.Karma - latestKarmaValue);
                                    latestKarmaValue = OutVar.Karma;
                                }

                                if (OutVar.Chaos != latestChaosValue)
                                {
                                    if (last!=null)
                                        last.AddFeedback(Balloon.EffectType.CHAOS,
                                            OutVar.Chaos - latestChaosValue);
                                    latestChaosValue = OutVar.Chaos;
                                }

                                if (OutVar.NPCRel != latestNPCRelValue)
                                {
                                    if (last!=null)
                                        last.AddFeedback(Balloon.EffectType.NPC,
                                            OutVar.NPCRel - latestNPCRelValue);
                                    latestNPCRelValue = OutVar.NPCRel;
                                }
                            },true
                        );
                    }
                    
                });
            },true);
        }

        private void FocusOnCloseIntroduction()
        {
            // Acts only on HD and only if a DialogueInput exists in the scene. Input is disabled
            // before focus moves to the intro.
            var input = FindObjectOfType<DialogueInput>();
            if (input != null&&FVManager.I().IsHDVersion)
            {
                InputManager.InputCollectRemapRaise.I.EnableInput(false);
                input.FocusOnIntroduction();
            }
        }
    }
}

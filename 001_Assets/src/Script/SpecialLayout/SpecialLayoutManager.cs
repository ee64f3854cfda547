/*
 * Runs the full-screen "special layout" dialogue scenes: a zoom scene that shows two consecutive
 * lines one after the other, and a choice scene that shows a question plus up to three answer
 * buttons. MetSpecialLayoutNode is the entry point. It records the current dialogue node, fades a
 * cover in, advances the dialogue one step, then hands both nodes to ShowZoomLayout or
 * ShowChoiceLayout, which chain fades and text reveals through callbacks. Update keeps nudging the
 * visible choice buttons on a timer while the choice scene is open. CloseSpecial and
 * CloseSpecialFromCode both end in DoCloseSpecial, which hides everything behind the cover and
 * restores the audio snapshot.
 */
using System;
using System.Collections.Generic;
using DG.Debugging;
using UnityEngine;
using UnityEngine.UI;
using DG.Outspoken;
using UnityEngine.Serialization;
using TMPro;
using System.Linq;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using InputManager;
using OL;
using static OL.TT;

namespace FootballDrama
{
    /// <summary>
    /// Works as a single-instance component reached through the static field I, so only the first
    /// instance in a scene keeps running.
    /// </summary>
    public class SpecialLayoutManager : MonoBehaviour
    {
        /// <summary>
        /// Starts at 4, so CHOICE is 5 and BALANCED is 6. MetSpecialLayoutNode switches on these
        /// values, and the BALANCED case does nothing.
        /// </summary>
        public enum Layout{ZOOM_IN = 4, CHOICE, BALANCED}
        
        /// <summary>
        /// Set true as soon as a special node is met. It is set back to false in DoCloseSpecial
        /// only once the cover is fully faded in, so it stays true while the close transition is
        /// still running.
        /// </summary>
        public bool SpecialLayoutActive = false;
        
        
        [Header("Global")]
        [DeEmptyAlert][SerializeField] private Transform SpecialLayout;
        /// <summary>
        /// Full-screen group whose alpha is faded in and out to hide each swap between layouts.
        /// </summary>
        [DeEmptyAlert][SerializeField] private CanvasGroup Cover;
        /// <summary>
        /// In portrait at an HD-range aspect ratio, Awake hides this outline and shows the two
        /// dividers instead.
        /// </summary>
        [DeEmptyAlert][SerializeField] private Image OutlineSpecialPanel;
        [DeEmptyAlert][SerializeField] private Image OutlineSpecialPanelDivider1;
        [DeEmptyAlert][SerializeField] private Image OutlineSpecialPanelDivider2;
        
        [Header("Layout Zoom")]
        [DeEmptyAlert][SerializeField] private Transform ZoomInLayout;
        [DeEmptyAlert][SerializeField] private Image ZoomBackground;
        [DeEmptyAlert][SerializeField] private Image ZoomLeftActor;
        [DeEmptyAlert][SerializeField] private Image ZoomLeftTail;
        [DeEmptyAlert][SerializeField] private Image ZoomRightActor;
        [DeEmptyAlert][SerializeField] private Image ZoomRigthTail;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI ZoomTextLeft;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI ZoomTextRight;
        /// <summary>
        /// Panel for the second line of the zoom scene. It stays at alpha 0 until the first line
        /// has been revealed.
        /// </summary>
        [DeEmptyAlert][SerializeField] private CanvasGroup LayoutZoomIn;
        [DeEmptyAlert][SerializeField] private Image ZoomInBackground;
        [DeEmptyAlert][SerializeField] private Image ZoomBackgroundCoverUpGradient;
        [DeEmptyAlert][SerializeField] private Image ZoomBackgroundCoverUpFill;
        [DeEmptyAlert][SerializeField] private Image ZoomInLeftActor;
        [DeEmptyAlert][SerializeField] private Image ZoomInRightActor;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI ZoomInText;
        
        [Header("Layout Choices")]
        [DeEmptyAlert][SerializeField] private Transform ChoiceLayout;
        [DeEmptyAlert][SerializeField] Image ChoiceQuestionBackground;
        [DeEmptyAlert][SerializeField] Image ChoiceQuestionLeftActor;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI ChoiceQuestionTextLeft;
        [DeEmptyAlert][SerializeField] Image ChoiceQuestionRightActor;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI ChoiceQuestionTextRight;
        [DeEmptyAlert][SerializeField] private Image ChoiceBackground;
        [DeEmptyAlert][SerializeField] Image ChoiceLeftActor;
        [DeEmptyAlert][SerializeField] Image ChoiceLeftTail;
        [DeEmptyAlert][SerializeField] Image ChoiceRightTail;
        /// <summary>
        /// Indexed directly at 0, 1 and 2 by ShowChoiceLayout, so it must hold at least three
        /// buttons.
        /// </summary>
        [DeEmptyAlert][SerializeField] private Button[] ChoiceNode;
        
        /// <summary>
        /// This component is responsible for interpreting Special Layout related nodes and hosting access to them
        /// </summary>

        bool closeEnabled;
        /// <summary>
        /// Singleton instance, assigned by the first Awake to run.
        /// </summary>
        public static SpecialLayoutManager I;
        private void Awake()
        {
            if (I == null)
            {
                I = this;
            }
            else
            {
                // Destroy takes effect after this frame, so the rest of Awake still runs on the
                // duplicate.
                Debug.Log("SpecialLayoutManager DUPLICATED!");
                Destroy(gameObject);
            }
            // Width over height, e.g. 1080/1920 = 0.5625 in portrait. The outline swap below
            // happens only when this ratio is at or below OuterCanvasesManager.HD_UPPER.
            float ratio = (float)Screen.width / Screen.height;
            bool isHdRatio = ratio <= OuterCanvasesManager.HD_UPPER;
            if (Screen.orientation == ScreenOrientation.Portrait&&isHdRatio)
            {
                OutlineSpecialPanel.gameObject.SetActive(false);
                OutlineSpecialPanelDivider1.gameObject.SetActive(true);
                OutlineSpecialPanelDivider2.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Holds the game time of the next allowed shake, not the time of the last one.
        /// </summary>
        protected float FocusedNodeLastTimeShaken = 0;
        
        private void Update()
        {
            // Shaking happens only while the choice scene is on screen.
            if (ChoiceLayout.gameObject.activeSelf)
            {
                // Checked once per frame. When game time passes the stored deadline, a new
                // deadline is set one BalloonShakeAfterTime later. For example, with a value of 5
                // and a current time of 10, the next shake happens at 15.
                if (global::OL.SimpleGameTimeManager.GameElapsedTime > FocusedNodeLastTimeShaken)
                {
                    FocusedNodeLastTimeShaken = global::OL.SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                    float totalDelay = 0;
                    // Each active button is shaken 0.4 s after the previous one. With three
                    // buttons the delays are 0, 0.4 and 0.8 s. Each punch lasts 0.2 s and loops
                    // twice, so one button finishes moving as the next one starts.
                    foreach (var child in ChoiceNode)
                    {
                        // Hidden buttons are skipped and add no delay, so the stagger stays even
                        // whatever the number of choices.
                        if (child.isActiveAndEnabled)
                        {
                            DOVirtual.DelayedCall(totalDelay, () =>
                            {
                                FVAudioManager.Play("SHAKE_3");
                                ((RectTransform)child.transform)
                                    .DOPunchAnchorPos(new Vector2(20,0), 0.2f).SetLoops(2);
                            });
                            totalDelay += 0.4f;
                        }
                    }
                }
            }
        }

        public delegate void SpecialDialogueEvent(Transform firstChoice);
        /// <summary>
        /// Raised by ShowChoiceLayout with the first answer button's transform, each time the
        /// choice scene builds its buttons.
        /// </summary>
        public SpecialLayoutManager.SpecialDialogueEvent OnChoiceAppear;
        
        /// <summary>
        /// The order matters here. The current node's actor and text are read before
        /// DialogueManager.I.NextStep is called, because after that call LatestNode and
        /// LatestNodeParsedTexts describe the following node.
        /// </summary>
        public void MetSpecialLayoutNode(Layout layout)
        {
            SpecialLayoutActive = true;
            DialogueUIManager.I.PlayNodeAudios();
            
            // Moves the session mixer to the special-layout snapshot over 0.5 s. DoCloseSpecial
            // moves it back to the starting snapshot.
            DeAudioManager.GetMixerGroup(DeAudioMixerGroups.Session).audioMixer.FindSnapshot("specialLayoutSnapshot").TransitionTo(0.5f);
            closeEnabled = false;
            GlobalUISettings UI = FVManager.I().UISettings;
            
            // Both sub-layouts start hidden and the cover starts transparent. Each case then fades
            // the cover in and enables only its own sub-layout once that fade's callback runs.
            ZoomInLayout.gameObject.SetActive(false);
            ChoiceLayout.gameObject.SetActive(false);
            SpecialLayout.gameObject.SetActive(true);
            Cover.alpha = 0;
            Cover.gameObject.SetActive(true);
            
            // Only the first parsed text of this node is used as the opening line.
            Actor first = Actor.ByGuid(DialogueUIManager.I.LatestNodeActorGuid);
            string firstText = DialogueUIManager.I.LatestNodeParsedTexts[0].parsedText;
            
            // The speaker is compared with this actor to decide placement. When they match, the
            // line goes on the left side, otherwise on the right.
            Actor Rocco = Actor.ByName("Rocco");
            switch (layout)
            {
                case Layout.ZOOM_IN:
                    FadeInCallback(Cover, UI.FadeFast, () => { ZoomInLayout.gameObject.SetActive(true); });
                    // After 0.5 s, whatever the cover fade's duration, the dialogue moves to the
                    // next node. That node's actor and first text become the second line of the
                    // zoom scene.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        DialogueManager.I.NextStep();
                        
                        Actor second = Actor.ByGuid(DialogueUIManager.I.LatestNode.actorGuid);
                        string secondText = DialogueUIManager.I.LatestNodeParsedTexts[0].parsedText;
                        ShowZoomLayout(first, first == Rocco, second, second == Rocco,FVManager.I().CurrentStoryStep.UseSecondaryImageOnSpecial,firstText,secondText);
                    });
                    break;
                case Layout.CHOICE:
                    // Pushes the first shake one full interval past the moment the choice scene
                    // opens, so Update does not shake buttons that are still fading in.
                    FocusedNodeLastTimeShaken = global::OL.SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                    FadeInCallback(Cover, UI.FadeFast, () => { ChoiceLayout.gameObject.SetActive(true); });
                    // After the step, every parsed text of the new node is passed on as an answer
                    // option.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        DialogueManager.I.NextStep();
                        Actor second = Actor.ByGuid(DialogueUIManager.I.LatestNode.actorGuid);
                        ShowChoiceLayout(first, first == Rocco,FVManager.I().CurrentStoryStep.UseSecondaryImageOnSpecial,firstText,DialogueUIManager.I.LatestNodeParsedTexts);
                    });
                    break;
                case Layout.BALANCED:
                    break;
                default:
                    break;
            }

        }

        

        /// <summary>
        /// Places the earlier speaker in the upper panel and the next speaker in the LayoutZoomIn
        /// panel. Each side's speech tail fills over 0.5 s. The sequence is: fade the cover out,
        /// reveal the first text, pause 1 s, fade the lower panel in, reveal the second text, then
        /// allow closing.
        /// </summary>
        private void ShowZoomLayout(Actor top, bool isFirstLeft, Actor bottom, bool isSecondLeft, bool useSecondaryImage,
            string firstText, string secondText)
        {
            if (FVManager.I().IsHDVersion)
            {
                // In the HD version, input stays off until a delayed call in the reveal chain
                // turns it back on.
                InputCollectRemapRaise.I.EnableInput(false);
            }
            GlobalUISettings UI = FVManager.I().UISettings;
            DialogueUIElements uiElements = DialogueUIElements.I;
            // Resets the panel, both texts and both tails, so that nothing left over from an
            // earlier scene shows before the animations run.
            LayoutZoomIn.alpha = 0;
            TextMeshProUGUI ZoomText;
            LayoutZoomIn.gameObject.SetActive(false);
            ZoomInText.text = "";
            ZoomLeftTail.fillAmount = 0;
            ZoomRigthTail.fillAmount = 0;
            ZoomTextLeft.text = "";
            ZoomTextRight.text = "";
            if (FVManager.I().IsHDVersion)
            {
                OutlineSpecialPanelDivider1.gameObject.SetActive(true);
            }
            if (isFirstLeft)
            {
                ZoomText = ZoomTextLeft;
                ZoomLeftActor.overrideSprite = uiElements.FirstActorImage.overrideSprite;
                ZoomLeftActor.gameObject.SetActive(true);
                ZoomRightActor.gameObject.SetActive(false);
                
                ZoomLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
            }
            else{
                ZoomText = ZoomTextRight;
                
                // The secondary image is the serious portrait, used only when the actor has more
                // than one portrait, in the HD version, and when such a portrait exists. Otherwise
                // the first portrait in the list is used, so that list must not be empty.
                if (useSecondaryImage)
                {
                    if(top.portraits.Count>1&&FVManager.I().IsHDVersion&& top.GetPortraitByMood (MoodType.SERIOUS)!=null)
                    {
                        ZoomRightActor.overrideSprite = top.GetPortraitByMood (MoodType.SERIOUS);
                    }
                    else
                    {
                        ZoomRightActor.overrideSprite =top.portraits[0].sprite;
                    }
                }
                else
                {
                    ZoomRightActor.overrideSprite = uiElements.SecondActorImage.overrideSprite;
                }
                ZoomRightActor.gameObject.SetActive(true);
                ZoomRigthTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
                ZoomLeftActor.gameObject.SetActive(false);
            }
            // Three of the upper-panel images take the first speaker's colour. The lower-panel
            // background takes the second speaker's colour.
            ZoomBackground.color = top.color;
            ZoomBackgroundCoverUpGradient.color = top.color;
            ZoomBackgroundCoverUpFill.color = top.color;
            ZoomInBackground.color = bottom.color;
            // Default framing is a 1.6 scale at Y -740. The happy-portrait branches below replace
            // this with a 0.6 scale at Y -24.
            ZoomInLeftActor.transform.SetLocalScale(1.6f);
            ZoomInRightActor.transform.SetLocalScale(1.6f);
            
            ZoomInLeftActor.rectTransform.SetAnchoredPosY(-740);
            ZoomInRightActor.rectTransform.SetAnchoredPosY(-740);
            if (isSecondLeft)
            {

                // A happy portrait, when present, takes priority over the default portrait for a
                // left-side second speaker.
                if (bottom.GetPortraitByMood(MoodType.HAPPY)!=null)
                {
                    ZoomInLeftActor.transform.SetLocalScale(0.6f);
                    ZoomInLeftActor.rectTransform.SetAnchoredPosY(-24);
                    ZoomInLeftActor.overrideSprite = bottom.GetPortraitByMood(MoodType.HAPPY);
                }
                else
                {
                    ZoomInLeftActor.overrideSprite = bottom.portraitSprite;
                }
                ZoomInLeftActor.gameObject.SetActive(true);
                ZoomLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
                ZoomInRightActor.gameObject.SetActive(false);

            }
            else
            {
                
                // For a right-side second speaker, the secondary-image setting is checked before
                // the happy portrait. So a happy portrait is used only when useSecondaryImage is
                // false.
                if (useSecondaryImage)
                {
                    if(bottom.portraits.Count>1&&FVManager.I().IsHDVersion&& bottom.GetPortraitByMood (MoodType.SERIOUS)!=null)
                    {
                        ZoomInRightActor.overrideSprite = bottom.GetPortraitByMood (MoodType.SERIOUS);
                    }
                    else
                    {
                        ZoomInRightActor.overrideSprite =bottom.portraits[0].sprite;
                    }
                }
                else if (bottom.GetPortraitByMood(MoodType.HAPPY)!=null)
                {
                    ZoomInRightActor.transform.SetLocalScale(0.6f);
                    ZoomInRightActor.rectTransform.SetAnchoredPosY(-24);
                    ZoomInRightActor.overrideSprite = bottom.GetPortraitByMood(MoodType.HAPPY);
                }
                else
                {
                    ZoomInRightActor.overrideSprite = bottom.portraitSprite;
                }
                ZoomInRightActor.gameObject.SetActive(true);
                ZoomRigthTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
                ZoomInLeftActor.gameObject.SetActive(false);
            }
            // Both reveals happen only after the cover has faded away, so the text never writes
            // out behind it.
            FadeOut(Cover, UI.FadeFast, () =>
            {
                RevealCharacters(new RevealCharactersConfig(ZoomText, firstText, UI.TextCharWriteSpeedSlow,
                    UI.TextCharInducedPause)
                {
                    AdditionalDelayOnCompletionCallback = 1f,
                    CallbackOnCompletionAfterPause = () =>
                    {
                        FadeConfiguration fadeConf = new FadeConfiguration(FadeConfiguration.FadeType.IN);
                        fadeConf.FadeInDuration = UI.FadeMedium;
                        
                        if (FVManager.I().IsHDVersion)
                        {
                            // Input comes back FadeMedium + 1 s after the first line finishes,
                            // which is one second after the lower panel has faded in.
                            DOVirtual.DelayedCall(fadeConf.FadeInDuration+1, () => { InputCollectRemapRaise.I.EnableInput(true);  });
                        }
                        fadeConf.MovingInEase = Ease.OutExpo;
                        fadeConf.Canvas = LayoutZoomIn;
                        fadeConf.Callback = () =>
                        {
                            RevealCharacters(new RevealCharactersConfig(ZoomInText, secondText, UI.TextCharWriteSpeedSlow,
                                UI.TextCharInducedPause)
                            {
                                CallbackOnCompletionAfterPause =()=> {
                                    closeEnabled = true;
                                    // Switches to simple-click listening only when no click is
                                    // being listened for, so an existing click mode is left as it
                                    // is.
                                    if (DialogueUIManager.I.WhichClick() == DialogueUIHelper.WhichClicksToListen
                                        .SIMPLE_NO_CLICK)
                                    {
                                        DialogueUIManager.I.SetWhichClick(DialogueUIHelper.WhichClicksToListen.SIMPLE_CLICK, false);
                                    }
                                }
                            });
                            // Plays the second node's audio as its text starts revealing. The
                            // first node's audio was played in MetSpecialLayoutNode.
                            DialogueUIManager.I.PlayNodeAudios();   
                        };
                        FadeInOut(fadeConf);
                    }
                });

            });
        }

        /// <summary>
        /// Builds the question panel from the earlier speaker, always shows the actor named Rocco's
        /// colour and portrait on the answer side, and fills up to three answer buttons from the
        /// next node's parsed texts.
        /// </summary>
        private void ShowChoiceLayout(Actor first, bool isFirstLeft, bool useSecondaryImage,
            string firstText, List<NodeContentInfo> latestNodeParsedTexts)
        {
            GlobalUISettings UI = FVManager.I().UISettings;

            ChoiceQuestionTextLeft.text = "";
            ChoiceQuestionTextRight.text = "";
            ChoiceLeftTail.fillAmount = 0;
            ChoiceRightTail.fillAmount = 0;
            // In the HD version, the actors' world X positions are stored before they are moved to
            // X -50. After 0.3 s each actor tweens back to its stored X over 1 s, which makes it
            // slide in.
            float origPos1 = ChoiceQuestionLeftActor.transform.position.x;
            float origPos2 = ChoiceQuestionRightActor.transform.position.x;
            if (FVManager.I().IsHDVersion)
            {
                ChoiceQuestionLeftActor.transform.SetX(-50);
                ChoiceQuestionRightActor.transform.SetX(-50);
            }

            ChoiceQuestionBackground.color = first.color;
            if (isFirstLeft)
            {
                ChoiceQuestionLeftActor.overrideSprite = first.portraitSprite;
                ChoiceQuestionLeftActor.gameObject.SetActive(true);
                ChoiceLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
                ChoiceQuestionRightActor.gameObject.SetActive(false);
                if (FVManager.I().IsHDVersion)
                {
                    DOVirtual.DelayedCall(0.3f, () =>
                    {
                        ChoiceQuestionLeftActor.transform.DOMoveX(origPos1, 1).SetEase(Ease.OutExpo);
                    });
                }
            }
            else
            {
                ChoiceQuestionRightActor.overrideSprite = first.portraitSprite;

                if (useSecondaryImage)
                {
                    if(first.portraits.Count>1&&FVManager.I().IsHDVersion&& first.GetPortraitByMood (MoodType.SERIOUS)!=null)
                    {
                        ChoiceQuestionRightActor.overrideSprite = first.GetPortraitByMood (MoodType.SERIOUS);
                    }
                    else
                    {
                        ChoiceQuestionRightActor.overrideSprite =first.portraits[0].sprite;
                    }
                }
                else
                {
                    ChoiceQuestionRightActor.overrideSprite = first.portraitSprite;
                }

                ChoiceQuestionRightActor.gameObject.SetActive(true);

                if (FVManager.I().IsHDVersion)
                {
                    DOVirtual.DelayedCall(0.3f, () =>
                    {
                        ChoiceQuestionRightActor.transform.DOMoveX(origPos2, 1).SetEase(Ease.OutExpo);
                    });
                }
                ChoiceRightTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);
                ChoiceQuestionLeftActor.gameObject.SetActive(false);
            }

            var rocco = Actor.ByName("Rocco");
            ChoiceBackground.color = rocco.color;
            ChoiceLeftActor.overrideSprite = rocco.portraitSprite;
            ChoiceLeftActor.gameObject.SetActive(true);

            // All three buttons are hidden first, so with two options the third button from an
            // earlier scene does not stay visible.
            for (int i = 0; i < 3; i++)
            {
                ChoiceNode[i].gameObject.SetActive(false);
                if (FVManager.I().IsHDVersion)
                {
                    InputCollectRemapRaise.I.EnableInput(false);
                }
            }
            // Options beyond the third are ignored. An empty list shows no buttons and never
            // raises OnChoiceAppear.
            for (int i = 0; i < latestNodeParsedTexts.Count && i < 3; i++)
            {
                Button nodeNew = ChoiceNode[i];
                // Writes into the first TextMeshProUGUI found under the button, inactive children
                // included, so the label is set even while the button is hidden.
                nodeNew.GetComponentsInChildren<TextMeshProUGUI>(true).First().text = latestNodeParsedTexts[i].parsedText;
                nodeNew.gameObject.SetActive(true);
                if (i == 0)
                {
                    Delogger.Log("A wild special choice appears", $"{i}");
                    if (OnChoiceAppear != null)
                    {
                        OnChoiceAppear(nodeNew.transform);
                    }
                }

                // Navigation is a struct, so it is edited as a copy and assigned back below. With
                // two options, buttons 0 and 1 point at each other. With three, both point at
                // button 2. Button 2 keeps whatever navigation it already has.
                var nav = nodeNew.GetComponent<Button>().navigation;
                switch (i)
                {
                    case 0:
                        if (latestNodeParsedTexts.Count < 3)
                        {
                            nav.selectOnLeft = ChoiceNode[1]; 
                            nav.selectOnUp = ChoiceNode[1];

                        }
                        else
                        {
                            nav.selectOnLeft = ChoiceNode[2]; 
                            nav.selectOnUp = ChoiceNode[2];
                        }
                        break;
                    case 1:
                        if (latestNodeParsedTexts.Count < 3)
                        {
                            nav.selectOnRight = ChoiceNode[0]; 
                            nav.selectOnDown = ChoiceNode[0];
                        }
                        else
                        {
                            nav.selectOnRight = ChoiceNode[2]; 
                            nav.selectOnDown = ChoiceNode[2];
                        }

                        break;
                    default:
                        break;
                }
                
                nodeNew.GetComponent<Button>().navigation = nav;
                // Starts invisible. Each button then fades in at 2 + 0.3·i seconds, so 2, 2.3 and
                // 2.6 s for three options, and gets a small scale punch 0.1 s after its fade
                // starts.
                nodeNew.GetComponent<CanvasGroup>().alpha = 0f;
                DOVirtual.DelayedCall(2 + i*0.3f, () =>
                {
                    FVAudioManager.Play("PRRR");
                    nodeNew.GetComponent<CanvasGroup>().DOFade(1, UI.FadeFast);
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        nodeNew.gameObject.transform.DOPunchScale(new Vector3( 0.2f, 0.2f), 0.2f);
                    });
                    if (FVManager.I().IsHDVersion)
                    {
                        // Each button's reveal schedules input back on 0.4 s later. The last
                        // button to appear therefore decides when input is finally re-enabled.
                        DOVirtual.DelayedCall(0.4f, () => { InputCollectRemapRaise.I.EnableInput(true);  });
                    }
                });
                
            }
            FadeOut(Cover, UI.FadeFast, () =>
            {
                // Only the question text is revealed here. It goes into the text box on the side
                // where the speaker is shown.
                RevealCharacters(new RevealCharactersConfig(isFirstLeft ? ChoiceQuestionTextLeft : ChoiceQuestionTextRight, firstText, UI.TextCharWriteSpeedSlow,
                    UI.TextCharInducedPause));
            });
        }
        
        
        /// <summary>
        /// Closes without advancing the dialogue and without checking closeEnabled. It does nothing
        /// if the special layout root is already inactive.
        /// </summary>
        public void CloseSpecialFromCode()
        {
            if(SpecialLayout.gameObject.activeSelf)
                DoCloseSpecial();
        }
        
        public void CloseSpecial()
        {
            // Ignores the call until the zoom scene has finished revealing its second line.
            if (closeEnabled == false)
            {
                return;
            }
                
            FVAudioManager.Play("POP");
            PlatformHapticManager.I.TriggerImpactMedium();
            // Cleared before NextStep so that a second tap during the close transition is ignored
            // and the dialogue advances only once.
            closeEnabled = false;
            DialogueManager.I.NextStep();
            DoCloseSpecial();
        }

        /// <summary>
        /// Fades the cover in, and in that fade's callback hides both sub-layouts and clears
        /// SpecialLayoutActive. It then fades the cover out and deactivates the root once that fade
        /// completes. The starting audio snapshot is restored over 0.5 s, at the same time as the
        /// cover fades out.
        /// </summary>
        private void DoCloseSpecial()
        {
            GlobalUISettings UI = FVManager.I().UISettings;
            FadeInCallback(Cover, UI.FadeFast, () =>
            {
                SpecialLayoutActive = false;
                ZoomInLayout.gameObject.SetActive(false);
                ChoiceLayout.gameObject.SetActive(false);
                
                FadeOut(Cover, UI.FadeFast, () => { SpecialLayout.gameObject.SetActive(false); });
                DeAudioManager.GetMixerGroup(DeAudioMixerGroups.Session).audioMixer.FindSnapshot("startingSnapshot").TransitionTo(0.5f);
            });
        }
    }
}

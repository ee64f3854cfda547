using OL;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama
{
    public static partial class Scenes
    {
        /// <summary>The Dialogues scene: the current story step's dialogue, its special layouts, settings and story state</summary>
        public static void Dialogues()
        {
            Transform canvas = Canvas("DialoguesCanvas");
            Component<EventSystem>(canvas, "EventSystem");
            DialogueUIElements dui = Component<DialogueUIElements>(canvas, "DialogueUIElements");
            DialogueUIManager ui = Component<DialogueUIManager>(canvas, "DialogueUIManager");
            Set(ui, "balloonHeightDistanceHD", 20f);
            Set(ui, "balloonHeightDistanceMobile", 16f);
            Set(ui, "ballonScaleHD", 1f);
            Set(ui, "ballonScaleMobile", 0.8f);
            Component<DialogueManager>(canvas, "DialogueManager");
            DialogueInput input = Component<DialogueInput>(canvas, "DialogueInput");

            // background, actors, balloons and choices
            dui.DialogueContainer = Image(canvas, "DialogueContainer");
            dui.FullScreenDialogue = Panel(canvas, "FullScreenDialogue", 0);
            dui.FullScreenDialogue.gameObject.SetActive(false);
            dui.DialogueActorsAndBalloons = Panel(dui.FullScreenDialogue.transform, "DialogueActorsAndBalloons", 0);
            Transform stage = dui.DialogueActorsAndBalloons.transform;
            dui.FirstActorImage = ActorImage(stage, "FirstActor");
            Image smoke = Image(dui.FirstActorImage.transform, "Smoke", 0);
            smoke.gameObject.tag = TT.SecondImage;
            dui.SecondActorImage = ActorImage(stage, "SecondActor");
            dui.FirstActorName = Text(stage, "FirstActorName");
            dui.SecondActorName = Text(stage, "SecondActorName");
            dui.BalloonsContainer = Child(stage, "Balloons");
            dui.ChoicesContainer = Panel(stage, "Choices", 0);
            dui.ChoicesContainer.gameObject.SetActive(false);
            dui.ChoiceNode = new Selectable[3];
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                dui.ChoiceNode[i] = Button(dui.ChoicesContainer.transform, "Choice" + i, "", () => DialogueUIManager.I.ChoiceClicked(index));
                dui.ChoiceNode[i].gameObject.SetActive(false);
            }
            dui.BalloonPrefab = BalloonPrefab();
            dui.InventoryRoot = Child(stage, "Inventory");
            foreach (string item in System.Enum.GetNames(typeof(CardsConfig.InventoryItem)))
            {
                Image(dui.InventoryRoot, item).gameObject.SetActive(false);
            }

            // full-screen text and popup image
            dui.DialogueIntroduction = Panel(canvas, "DialogueIntroduction", 0);
            dui.DialogueIntroduction.gameObject.SetActive(false);
            dui.DialogueIntroductionBackground = Panel(dui.DialogueIntroduction.transform, "Background", 0);
            dui.FullScreenText = Text(dui.DialogueIntroductionBackground.transform, "FullScreenText");
            dui.PopupImageContainer = Panel(canvas, "PopupImageContainer", 0);
            dui.PopupImageContainer.gameObject.AddComponent<Animator>();
            dui.PopupImage = Image(dui.PopupImageContainer.transform, "PopupImage", 0);

            // the step's introduction badge, and the cover for the fades
            dui.Introduction = Panel(canvas, "Introduction");
            dui.IntroductionCoverGroup = Panel(dui.Introduction.transform, "IntroductionCover", 0);
            Transform badge = dui.IntroductionCoverGroup.transform;
            dui.IntroductionImage = Image(badge, "IntroductionImage");
            dui.IntroductionTitle = Text(badge, "IntroductionTitle");
            dui.IntroductionShortDesc = Text(badge, "IntroductionShortDesc");
            input.CloseIntroduction = Button(badge, "CloseIntroduction", "", () => DialogueUIManager.I.CloseIntro()).transform;
            dui.Cover = Panel(canvas, "Cover", 0);

            dui.IntroFixedDisplay = 2f;
            dui.IntroFadeoutTime = 1f;
            dui.PixelsToSlideActorIn = 600f;
            dui.ShakeActorDuration = 0.2f;
            dui.BeforeFadingInNewBalloon = 0.3f;
            dui.AfterFadedInNewCallbackDelay = 0.3f;
            dui.BalloonShakeAfterTime = 4f;
            dui.ChoiceFadeInTime = 0.5f;

            SpecialLayout(canvas, dui);

            input.BtnCloseStoryState = AddStoryState(canvas).CloseButton;
            AddSettings(canvas, input.ReturnToDialogue);
            Set(input, "defaultSelected", input.CloseIntroduction);

            GoLive();
        }

        static Image ActorImage(Transform parent, string name)
        {
            Image actor = Image(parent, name);
            actor.gameObject.AddComponent<Animator>();
            return actor;
        }

        /// <summary>The balloon every line is copied from: kept out of the scene, under an inactive holder</summary>
        static Balloon BalloonPrefab()
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            Transform balloon = Child(holder.transform, "Balloon");
            balloon.gameObject.AddComponent<CanvasGroup>();
            balloon.gameObject.AddComponent<Button>();
            Text(Image(balloon, "Background").transform, "Text");
            Text(balloon, "Feedback");
            return balloon.gameObject.AddComponent<Balloon>();
        }

        static void SpecialLayout(Transform canvas, DialogueUIElements dui)
        {
            Transform holder = Child(canvas, "SpecialLayout");
            SpecialLayoutManager special = holder.gameObject.AddComponent<SpecialLayoutManager>();
            Transform layout = Child(holder, "Layout");
            layout.gameObject.SetActive(false);
            Set(special, "SpecialLayout", layout);
            Set(special, "Cover", Panel(layout, "Cover", 0));
            Set(special, "OutlineSpecialPanel", Image(layout, "OutlineSpecialPanel"));
            Set(special, "OutlineSpecialPanelDivider1", Image(layout, "OutlineSpecialPanelDivider1"));
            Set(special, "OutlineSpecialPanelDivider2", Image(layout, "OutlineSpecialPanelDivider2"));
            dui.MoraleSpecialLayout = Button(layout, "MoraleSpecialLayout", "", () => DialogueUIManager.I.GoOnClicked(dui.MoraleSpecialLayout.transform));

            Transform zoom = Child(layout, "ZoomInLayout");
            Set(special, "ZoomInLayout", zoom);
            foreach (string image in new[] { "ZoomBackground", "ZoomLeftActor", "ZoomLeftTail", "ZoomRightActor", "ZoomRigthTail", "ZoomInBackground",
                         "ZoomBackgroundCoverUpGradient", "ZoomBackgroundCoverUpFill" })
            {
                Set(special, image, Image(zoom, image));
            }
            Set(special, "ZoomTextLeft", Text(zoom, "ZoomTextLeft"));
            Set(special, "ZoomTextRight", Text(zoom, "ZoomTextRight"));
            CanvasGroup zoomIn = Panel(zoom, "LayoutZoomIn", 0);
            Set(special, "LayoutZoomIn", zoomIn);
            Set(special, "ZoomInLeftActor", Image(zoomIn.transform, "ZoomInLeftActor"));
            Set(special, "ZoomInRightActor", Image(zoomIn.transform, "ZoomInRightActor"));
            Set(special, "ZoomInText", Text(zoomIn.transform, "ZoomInText"));

            Transform choice = Child(layout, "ChoiceLayout");
            Set(special, "ChoiceLayout", choice);
            foreach (string image in new[] { "ChoiceQuestionBackground", "ChoiceQuestionLeftActor", "ChoiceQuestionRightActor", "ChoiceBackground",
                         "ChoiceLeftActor", "ChoiceLeftTail", "ChoiceRightTail" })
            {
                Set(special, image, Image(choice, image));
            }
            Set(special, "ChoiceQuestionTextLeft", Text(choice, "ChoiceQuestionTextLeft"));
            Set(special, "ChoiceQuestionTextRight", Text(choice, "ChoiceQuestionTextRight"));
            Transform choices = Child(choice, "Choices");
            Button[] buttons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                buttons[i] = Button(choices, "SpecialChoice" + i, "", () => DialogueUIManager.I.ChoiceClicked(index));
                buttons[i].gameObject.AddComponent<CanvasGroup>();
            }
            Set(special, "ChoiceNode", buttons);
        }
    }
}

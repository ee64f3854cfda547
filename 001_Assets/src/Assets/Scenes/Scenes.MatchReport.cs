/*
 * Builds the match scene and the emulator tester scene in code. Each method creates named child
 * objects under a world root and a canvas, adds the behaviours that run the match, and wires their
 * fields, button handlers and config assets. MatchReport is the entry point: it calls the Match*
 * helpers in turn and hands them the shared Managers, Prefabs, HUD and deck-panel transforms, plus
 * the one MatchReportInput that gathers the buttons and panels for input. Fields are set by direct
 * assignment, by Set with a member name, or by MatchFill, which only fills fields still empty, so
 * explicit wiring must come before the MatchFill call for the same behaviour. Both scene builds
 * end with GoLive.
 */
using System.Collections.Generic;
using System.Reflection;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama
{
    public static partial class Scenes
    {
        #region MatchReport

        public static void MatchReport()
        {
            // The scene has two roots: the world holds the pitch, the emulator and the ball, and
            // the canvas holds the HUD, the managers and the templates.
            Transform world = Root("MatchWorld");
            Transform canvas = Canvas("MatchCanvas");
            Transform prefabs = Child(canvas, "Prefabs");
            // Deactivating Prefabs first keeps every template built under it below (cards, deck
            // rows, training options, hints) inactive in the hierarchy.
            prefabs.gameObject.SetActive(false);
            Transform managers = Child(canvas, "Managers");
            Component<FVSceneManager>(canvas, "FVSceneManager");

            // TheMatch gets its three config assets here. Its Config is handed on to the UI
            // manager further down, so both behaviours share one config object.
            TheMatch match = Component<TheMatch>(managers, "TheMatch");
            match.Config = Asset<TheMatchConfig>("Configs/TheMatchConfig");
            match.Likelyhoods = Asset<EndogenousLikelyhoods>("Configs/EndogenousLikelyhoods");
            match.EventsConfig = Asset<MatchEventsConfig>("Configs/MatchEventsConfig");

            // the pitch and the emulator
            MatchPitch(world);
            // The emulator is added to a fresh EmulatorManager child of the world rather than
            // found. The tester scene builds its own emulator the same way, from the same
            // configuration path.
            EmulatorManagerForWorld emulator = Child(world, "EmulatorManager").gameObject.AddComponent<EmulatorManagerForWorld>();
            emulator.Config = Asset<EmulatorConfiguration>(EmulatorConfigurationPath);
            // MatchEmulatorWorld returns the EmulatorWorld transform it built, with its eight
            // actors and the ball, so the emulator holds that subtree.
            emulator.EmulatorWorld = MatchEmulatorWorld(world);
            emulator.EmulatorcameraFX = Component<Colorful.Glitch>(emulator.transform, "GlitchFX");
            // Shake timing and amplitudes are fixed values written straight into the emulator: 0.5
            // for the duration, 0.3 for each axis and 10 for the times.
            emulator.ShakeDuration = 0.5f;
            emulator.ShakeXAmplitude = 0.3f;
            emulator.ShakeYAmplitude = 0.3f;
            emulator.ShakeTimes = 10;
            emulator.Announcements = Child(emulator.transform, "Announcements");
            emulator.AnnouncementText = Component<TextMeshPro>(emulator.Announcements, "AnnouncementText");
            Transform goalLabel = Child(emulator.transform, "EffectGoalLabel");
            // EffectGoalLabel and its text are wired with Set before MatchFill(emulator) runs.
            // MatchFill skips fields that already hold an object, so it leaves these two alone.
            Set(emulator, "EffectGoalLabel", goalLabel);
            Set(emulator, "EffectGoalLabelText", Component<TextMeshPro>(goalLabel, "Text"));
            MatchFill(emulator);
            // EmulatorCamera is not assigned anywhere above. It comes from MatchFill, or from a
            // value the component already had, so this line must follow MatchFill(emulator).
            emulator.EmulatorCamera.gameObject.SetActive(false);
            WeatherManager weather = Component<WeatherManager>(world, "WeatherManager");
            // The Animator is put on a NightMode child of the weather object. The next line looks
            // that child up with Find and stores it under the same name.
            Component<Animator>(weather.transform, "NightMode");
            Set(weather, "NightMode", weather.transform.Find("NightMode"));
            MatchFill(weather);
            BallAnimationManager ball = Component<BallAnimationManager>(world, "BallAnimation");
            // The Animator and the event handler go on the ball animation's own object rather than
            // on children. The handler starts with an empty Fxs list.
            ball.BallAnimator = ball.gameObject.AddComponent<Animator>();
            Set(ball.gameObject.AddComponent<BallAnimationEventHandler>(), "Fxs", new List<Transform>());

            // the HUD
            MatchUIManager ui = Component<MatchUIManager>(managers, "MatchUIManager");
            // Shares the match's config object instead of loading the asset a second time.
            ui.Config = match.Config;
            // DeckPanel is a plain canvas child. Later it is the parent that MatchDeck,
            // MatchTraining and MatchSingleIntro build their panels under.
            ui.DeckPanel = Rect(Child(canvas, "DeckPanel"));
            // The match panel is created inactive, and its transform is the hud that all in-match
            // buttons and images hang from.
            ui.MatchPanel = Panel(canvas, "MatchPanel", 0);
            ui.MatchPanel.gameObject.SetActive(false);
            Transform hud = ui.MatchPanel.transform;
            ui.CalcCards = new List<Image>();
            // Five card slots, CalcCard0 to CalcCard4, kept in order in CalcCards.
            for (int i = 0; i < 5; i++)
                ui.CalcCards.Add(Image(hud, "CalcCard" + i));
            ui.CalcBadgeHasControl = Image(hud, "CalcBadgeHasControl");
            Component<ParticleSystem>(ui.CalcBadgeHasControl.transform, "Particles");
            ui.OpponentBadgeHasControl = Image(hud, "OpponentBadgeHasControl");
            Component<ParticleSystem>(ui.OpponentBadgeHasControl.transform, "Particles");
            ui.MatchInfoPanel = Panel(canvas, "MatchInfoPanel");
            Transform info = ui.MatchInfoPanel.transform;
            // The same string names both the child object and the UI manager member that Set
            // writes to, so renaming one side breaks the wiring.
            foreach (string text in new[] { "InfoTitle", "InfoTitleWeek", "AtWeek", "CoverCoachState", "InfoText", "InfoTextHDHome", "InfoTextHDVisitors" })
                Set(ui, text, Text(info, text));
            foreach (string image in new[] { "IntroHome", "IntroVisitors", "IntroHomePin", "IntroVisitorsPin" })
                Set(ui, image, Image(info, image));
            ui.CoverIntro = Panel(canvas, "CoverIntro", 0);
            ui.CoverTitleWeek = Text(ui.CoverIntro.transform, "CoverTitleWeek");
            ui.InfoOK = Panel(info, "InfoOK", 0);
            // The Start button under InfoOK calls the UI manager's CloseInfo, and its label
            // becomes InfoOKText.
            UIButtonDefault infoOk = Button(ui.InfoOK.transform, "Start", "", ui.CloseInfo);
            ui.InfoOKText = Label(infoOk);
            ui.EmulatorCover = Panel(hud, "EmulatorCover", 0);
            // The whole emulator cover acts as a button. Clicking it calls the static
            // MatchEventUIWriter.CloseEmulatorByHand.
            ui.EmulatorCover.gameObject.AddComponent<UIButtonDefault>().onClick.AddListener(MatchEventUIWriter.CloseEmulatorByHand);
            ui.EmulatorCover.gameObject.SetActive(false);
            // One object serves as both the commentary click target and its display. Its Image is
            // the commenting background, and its label is InfoPitchText.
            UIButtonDefault commentary = Button(hud, "Commentary", "", ui.EndType);
            ui.CommentingBackground = commentary.GetComponent<Image>();
            ui.InfoPitchText = Label(commentary);
            // Fills the UI manager's remaining engine-typed fields with children of the hud, not
            // of the manager's own object, because the under argument is passed.
            MatchFill(ui, hud);
            ui.CoverIntro.gameObject.SetActive(false);
            // SecondHalfWarning and BottomCommenters are not assigned above. They depend on
            // MatchFill(ui, hud) on the previous lines, which is why these deactivations come
            // after it.
            ui.SecondHalfWarning.gameObject.SetActive(false);
            ui.BottomCommenters.gameObject.SetActive(false);

            // the player's buttons
            MatchReportInput input = Component<MatchReportInput>(managers, "MatchReportInput");
            MatchUIButtonsManager buttons = Component<MatchUIButtonsManager>(managers, "MatchUIButtonsManager");
            // Control and Risk call TheMatch's PlayControl and PlayRisk directly. Their labels are
            // kept on the buttons manager.
            buttons.Control = Button(hud, "Control", "", match.PlayControl);
            buttons.ControlText = Label(buttons.Control);
            buttons.Risk = Button(hud, "Risk", "", match.PlayRisk);
            buttons.RiskText = Label(buttons.Risk);
            MatchActionDetailManager detail = Component<MatchActionDetailManager>(managers, "MatchActionDetailManager");
            detail.Panel = Panel(hud, "ActionDetail", 0);
            detail.Text = Text(detail.Panel.transform, "Text");
            // The Detail button toggles the action detail panel created just above it, through
            // OpenOrClose.
            buttons.Detail = Button(hud, "Detail", "?", detail.OpenOrClose);
            VoidTapCollector tap = Component<VoidTapCollector>(managers, "VoidTapCollector");
            // Two speed-up factors are written by member name: 3 normally and 6 for the
            // disabled-buttons case.
            Set(tap, "SpeedUpFactor", 3f);
            Set(tap, "SpeedUpFactorDisabledButtons", 6f);
            // Both the full VoidTap area and the SpeedUp button call the same tap.VoidTap handler.
            // Only SpeedUp is handed to the input behaviour.
            UIButtonDefault voidTap = Button(hud, "VoidTap", "", tap.VoidTap);
            Set(tap, "VoidTapImage", voidTap.GetComponent<Image>());
            input.SpeedUpBtnAction = Button(hud, "SpeedUp", ">>", tap.VoidTap);

            // team info
            TeamInfoManager teamInfo = Component<TeamInfoManager>(managers, "TeamInfoManager");
            CanvasGroup teamInfoPanel = Panel(canvas, "TeamInfoPanel", 0);
            Set(teamInfo, "TeamInfoPanel", teamInfoPanel);
            MatchFill(teamInfo, teamInfoPanel.transform);
            // Each team button is given two handlers: the input's PushBtnTeam and the matching
            // team-info opener, CalcInfo for the red button and OppInfo for the blue one.
            input.RedTeamBtnAction = Button(hud, "CalcInfo", "", input.PushBtnTeam, teamInfo.OpenCalcInfo);
            input.BlueTeamBtnAction = Button(hud, "OppInfo", "", input.PushBtnTeam, teamInfo.OpenOppInfo);
            // The close button passes the same two behaviours in the opposite order: team info
            // first, then the input.
            input.CloseTeamBtn = Button(teamInfoPanel.transform, "Close", "X", teamInfo.CloseTeamInfo, input.PushBtnCloseTeam);
            // The panel is hidden only after MatchFill has already built its children under it.
            teamInfoPanel.gameObject.SetActive(false);

            MatchMessageWriter message = Component<MatchMessageWriter>(managers, "MatchMessageWriter");
            message.MatchMessagePanel = Panel(canvas, "MatchMessage", 0);
            MatchFill(message, message.MatchMessagePanel.transform);
            // The half-time message's close button calls the UI manager's CloseMatchMessage. Only
            // its transform is kept on the input.
            input.CloseHalfTime = Button(message.MatchMessagePanel.transform, "Close", "", ui.CloseMatchMessage).transform;
            // The scene tester is added and filled, but nothing else in this scene refers to it.
            MatchFill(Component<MatchSceneTester>(managers, "MatchSceneTester"));

            // Order matters here. MatchPlayCard returns the HUD Card button as the buttons
            // manager's Special, and the later helpers need ui.DeckPanel, which was set above.
            buttons.Special = MatchPlayCard(managers, prefabs, hud, input);
            MatchCardEffect(managers, input);
            input.DeckBuilder = MatchDeck(managers, prefabs, ui.DeckPanel, input);
            MatchTraining(managers, prefabs, ui.DeckPanel, input);
            MatchSingleIntro(managers, ui.DeckPanel, input);
            MatchTutorial(managers);

            // the pad's map over the scene's buttons
            input.ControlBtnAction = buttons.Control;
            input.RiskBtnAction = buttons.Risk;
            input.DetailBtnAction = buttons.Detail;
            input.InfoDetail = detail.Panel.transform;
            // CardsBtn starts empty. Nothing in this method adds to it.
            input.CardsBtn = new List<Transform>();
            input.PunchLeft = Component<WhackCommentators>(managers, "PunchLeft");
            // MainCommenterImage and ColourCommenterImage are not assigned in this file, so each
            // punch target relies on MatchFill(ui, hud) having created its field.
            input.PunchLeft.Commentator = ui.MainCommenterImage.transform;
            input.PunchRight = Component<WhackCommentators>(managers, "PunchRight");
            input.PunchRight.Commentator = ui.ColourCommenterImage.transform;
            // These three hint objects are created under the inactive Prefabs object, so they
            // start hidden in the hierarchy.
            input.CloseCaptainHint = Child(prefabs, "CaptainHint");
            input.ExplainWonCard = Child(prefabs, "ExplainWonCard");
            input.CloseWonCard = Child(prefabs, "CloseWonCard");
            // The Control button is set as the input's defaultSelected member, reached by name.
            Set(input, "defaultSelected", buttons.Control.transform);

            // AddSettings is expected to build a direct child named OpenSettings that carries a
            // Button. Find only searches direct children, and GetComponent gives null when the
            // component is absent, so either mismatch leaves SettingsObj null.
            input.SettingsObj = AddSettings(canvas, input.ReturnToMatchContext, true).transform.Find("OpenSettings").GetComponent<Button>();
            GoLive();
        }

        /// <summary>
        /// Shared by MatchReport and EmulatorTester, so both scenes load the same emulator
        /// configuration asset.
        /// </summary>
        const string EmulatorConfigurationPath = "Emulator/EmulatorConfiguration";

        /// <summary>
        /// Builds the pitch under the world: the action focus with its two particle effects, two
        /// power badges, two stands, one marker per field zone and the possession colours.
        /// </summary>
        static void MatchPitch(Transform world)
        {
            PitchManager pitch = Component<PitchManager>(world, "PitchManager");
            pitch.ActionFocus = Child(pitch.transform, "ActionFocus");
            Component<ParticleSystem>(pitch.ActionFocus, "FX_SamePlaceSamePossession");
            Component<ParticleSystem>(pitch.ActionFocus, "FX_SamePlaceChangePossession");
            // Both badges are built the same way. Each one's Text, Score and Particles are
            // children of the badge transform that MatchPowerBadge returns.
            pitch.HomePowerBadge = MatchPowerBadge(pitch.transform, "HomePowerBadge");
            pitch.HomePowerText = Component<TextMeshPro>(pitch.HomePowerBadge, "Text");
            pitch.HomePowerScore = Component<TextMeshPro>(pitch.HomePowerBadge, "Score");
            pitch.HomePowerBadgeParticles = Component<ParticleSystem>(pitch.HomePowerBadge, "Particles");
            pitch.VisitorsPowerBadge = MatchPowerBadge(pitch.transform, "VisitorsPowerBadge");
            pitch.VisitorsPowerText = Component<TextMeshPro>(pitch.VisitorsPowerBadge, "Text");
            pitch.VisitorsPowerScore = Component<TextMeshPro>(pitch.VisitorsPowerBadge, "Score");
            pitch.VisitorsPowerBadgeParticles = Component<ParticleSystem>(pitch.VisitorsPowerBadge, "Particles");
            pitch.SouthStand = Component<Animator>(pitch.transform, "SouthStand");
            pitch.NorthStand = Component<Animator>(pitch.transform, "NorthStand");
            Transform zones = Child(pitch.transform, "Zones");
            pitch.FieldZoneConfig = new List<FieldZoneUICOnfig>();
            // One marker per value in PitchState.FieldZones. It is named after the zone and placed
            // at that zone's point scaled down by 5; for example, a point (10, 25) ends up at
            // world position (2, 5, 0).
            foreach (PitchState.FieldZone zone in PitchState.FieldZones)
            {
                Point at = PitchState.Position(zone);
                SpriteRenderer centre = Component<SpriteRenderer>(zones, zone.ToString());
                // Sets the world position, not the local position, so the result does not depend
                // on where the Zones parent sits.
                centre.transform.position = new Vector3(at.X / 5f, at.Y / 5f, 0f);
                // Each zone entry pairs the marker with four sprites, one for each combination of
                // south or north side and northward or southward direction. All four are children
                // of the marker.
                pitch.FieldZoneConfig.Add(new FieldZoneUICOnfig
                {
                    Zone = zone,
                    BallCenter = centre.transform,
                    SouthSpaceControlTowardsNorth = Component<SpriteRenderer>(centre.transform, "SouthTowardsNorth"),
                    NorthSpaceControlTowardsNorth = Component<SpriteRenderer>(centre.transform, "NorthTowardsNorth"),
                    SouthSpaceControlTowardsSouth = Component<SpriteRenderer>(centre.transform, "SouthTowardsSouth"),
                    NorthSpaceControlTowardsSouth = Component<SpriteRenderer>(centre.transform, "NorthTowardsSouth")
                });
            }
            // The chained assignment runs right to left and gives all four calc fields the same
            // red. Color is a struct, so each field holds its own copy.
            pitch.CalcPossessionColorForBallCircle = pitch.CalcColorForArea = pitch.CalcColorForStand = pitch.CalcPossessionColorForControl = new Color(0.8f, 0.2f, 0.2f);
            pitch.OpponentPossessionColorForBallCircle = pitch.OppColorForArea = pitch.OppColorForStand = pitch.OpponentPossessionColorForControl = new Color(0.2f, 0.3f, 0.8f);
            // Runs last, so it fills only the pitch fields still empty after the explicit wiring
            // above.
            MatchFill(pitch);
        }

        /// <summary>
        /// Returns the badge transform, not the Shine sprite, so the caller can hang the Text,
        /// Score and Particles children from it.
        /// </summary>
        static Transform MatchPowerBadge(Transform parent, string name)
        {
            Transform badge = Child(parent, name);
            Component<SpriteRenderer>(badge, "Shine").gameObject.tag = TT.FifthImage;
            return badge;
        }

        /// <summary>The emulator's little pitch: the actors the director configs name, and the ball</summary>
        static Transform MatchEmulatorWorld(Transform parent)
        {
            Transform world = Child(parent, "EmulatorWorld");
            // The order of this array matters. Indices 0 to 3 (Att1, Att2, Att3, GKS) are the
            // attacking side, and 4 to 7 (Def1, Def2, Def3, GKN) are the defending side.
            string[] names = { "Att1", "Att2", "Att3", "GKS", "Def1", "Def2", "Def3", "GKN" };
            for (int i = 0; i < names.Length; i++)
            {
                FieldActor actor = Component<FieldActor>(world, names[i]);
                actor.gameObject.AddComponent<SpriteRenderer>();
                actor.Name = names[i];
                actor.Attacking = i < 4;
                // The type comes from the name prefix: GKS and GKN become goalkeepers, and the
                // other six become players.
                actor.Type = names[i].StartsWith("GK") ? FieldActor.FieldActorTypeConst.GOALKEEPER : FieldActor.FieldActorTypeConst.PLAYER;
            }
            SpriteRenderer ballSprite = Component<SpriteRenderer>(world, "Ball");
            ballSprite.gameObject.tag = "Specific/BallPosition";
            Ball ball = ballSprite.gameObject.AddComponent<Ball>();
            // DefaultScale is set before it is copied into localScale, so the ball starts at
            // exactly its default size of 0.3 on every axis.
            ball.DefaultScale = Vector3.one * 0.3f;
            ball.transform.localScale = ball.DefaultScale;
            ball.Light = Component<SpriteRenderer>(ball.transform, "Light");
            return world;
        }

        /// <summary>
        /// Builds the played-card overlay under the managers: a special-cards roller with arrows,
        /// an info panel listing the card dimensions, and the drawn-card feedback. It returns the
        /// HUD Card button that opens it.
        /// </summary>
        static Button MatchPlayCard(Transform managers, Transform prefabs, Transform hud, MatchReportInput input)
        {
            PlayCard play = Component<PlayCard>(managers, "PlayCard");
            CanvasGroup container = Panel(managers, "CardsContainer", 0);
            play.CardsContainer = container;
            CanvasGroup special = Panel(container.transform, "SpecialCardsContainer");
            Set(play, "SpecialCardsContainer", special);
            UICardRoller roller = Component<UICardRoller>(special.transform, "Cards");
            Set(play, "UIManager", roller);
            Set(play, "CardPrefab", MatchCardPrefab(prefabs));
            // Close, Left and Right are stored on the input. The Info button is not, so only a
            // pointer can reach it.
            input.CloseCardBtn = Button(container.transform, "Close", "X", input.PushBtnCloseCard, play.CloseSpecialCards);
            input.LeftCardBtn = Button(container.transform, "Left", "<", roller.MoveLeft);
            input.RightCardBtn = Button(container.transform, "Right", ">", roller.MoveRight);
            Button(container.transform, "Info", "?", play.OpenOrCloseInfo);
            CanvasGroup infoPanel = Panel(container.transform, "InfoSymbolPanel", 0);
            Set(play, "InfoSymbolPanel", infoPanel);
            Set(play, "InfoTitle", Text(infoPanel.transform, "InfoTitle"));
            Transform rows = Child(infoPanel.transform, "InfoRows");
            // Adds one text row per name in CardDimensions. Each row is named after its dimension,
            // and the name is also passed as the row's text.
            foreach (string dimension in CardDimensions)
                Text(rows, dimension, dimension);
            Set(play, "InfoRows", Rect(rows));
            CanvasGroup drawn = Panel(container.transform, "DrawnFeedback", 0);
            drawn.gameObject.SetActive(false);
            Set(play, "DrawnFeedback", drawn);
            // The Confirm button calls ConfirmedCardFeedbackRead, and its transform is kept on the
            // input as ClosePlayedCard.
            input.ClosePlayedCard = Button(drawn.transform, "Confirm", "OK", play.ConfirmedCardFeedbackRead).transform;
            Set(play, "DrawnFeedbackText", Text(drawn.transform, "DrawnFeedbackText"));
            // Member names are built from the row word. For example, Success wires
            // DrawnSuccessImage to the child SuccessImage, and DrawnSuccessLabel to SuccessLabel.
            foreach (string drawnRow in new[] { "Success", "Failure", "Pending" })
            {
                Set(play, "Drawn" + drawnRow + "Image", Image(drawn.transform, drawnRow + "Image"));
                Set(play, "Drawn" + drawnRow + "Label", Text(drawn.transform, drawnRow + "Label"));
            }
            // Fills the card player's leftover fields with children of the cards container rather
            // than of the PlayCard object.
            MatchFill(play, container.transform);
            // This HUD button runs the input's PushBtnDeck and then PlayCard.ShowSpecialCards. The
            // same button is stored on the input and returned to the caller.
            input.CardBtnAction = Button(hud, "Card", "", input.PushBtnDeck, play.ShowSpecialCards);
            return input.CardBtnAction;
        }

        /// <summary>The card of the hand played in the match (PlayCard finds its parts by tag and by name)</summary>
        static RectTransform MatchCardPrefab(Transform prefabs)
        {
            Transform card = Child(prefabs, "Card");
            Text(card, "Description");
            // The tags set in this method are the markers by which the card's parts are told
            // apart, so a changed tag detaches the matching part.
            Image(card, "CardImage").gameObject.tag = "CardImage";
            Transform top = Child(card, "Top");
            UIButtonDefault background = Component<UIButtonDefault>(top, "Background");
            background.gameObject.AddComponent<Image>();
            background.gameObject.tag = "BackgroundImage";
            CanvasGroup explain = Panel(card, "Explain", 0);
            explain.gameObject.tag = TT.FourthImage;
            explain.gameObject.AddComponent<EventTrigger>();
            Text(explain.transform, "ExplainTitle");
            Text(explain.transform, "Explanation");
            Text(explain.transform, "DimensionsTitle");
            Transform row = Child(explain.transform, "ExplainRow");
            // Six symbol slots, Symbol0 to Symbol5. Each slot's Image, not the slot itself, gets
            // the TT.FifthImage tag.
            for (int i = 0; i < 6; i++)
                Image(Child(row, "Symbol" + i), "Image").gameObject.tag = TT.FifthImage;
            Transform bottom = Child(card, "Bottom");
            Transform playHolder = Child(bottom, "Play");
            playHolder.gameObject.tag = TT.FirstText;
            Button(playHolder, "Button", "").gameObject.tag = TT.SecondText;
            // Three stamp images, each with its own tag, all created inactive.
            string[] stamps = { TT.FirstImage, TT.SecondImage, TT.ThirdImage };
            for (int i = 0; i < stamps.Length; i++)
            {
                Image stamp = Image(card, "Stamp" + i);
                stamp.gameObject.tag = stamps[i];
                stamp.gameObject.SetActive(false);
            }
            return Rect(card);
        }

        /// <summary>
        /// Shared by the card info rows in MatchPlayCard and the stat rows in MatchCardEffect.
        /// Adding or removing a name changes both panels, and the string is also used as the child
        /// object's name.
        /// </summary>
        static readonly string[] CardDimensions =
        {
            "KarmaLevelDelta", "ChaosLevelDelta", "AthleticConditionDelta", "DominanceBonusIfSucceeds", "PassingSkillDelta",
            "TechnicalSkillDelta", "TacticalSkillDelta", "StaminaDelta", "AerialDelta", "AttackDelta", "MidfieldDelta", "DefenseDelta",
            "GoalkeepingDelta", "FreeKickPenaltyDelta", "TeamHarmonyDelta", "RobustnessLikelihoodDelta"
        };

        /// <summary>
        /// Builds the card-effect feedback. A FeedbackContainer canvas holds six effect rows with
        /// images, a closer and a cover, and a team-state panel with one stat row per card
        /// dimension.
        /// </summary>
        static void MatchCardEffect(Transform managers, MatchReportInput input)
        {
            PlayCardEffect effect = Component<PlayCardEffect>(managers, "PlayCardEffect");
            Canvas container = Component<Canvas>(managers, "FeedbackContainer");
            // The feedback canvas starts inactive, and everything below is built inside it.
            container.gameObject.SetActive(false);
            Set(effect, "FeedbackContainer", container);
            CanvasGroup root = Panel(container.transform, "FeedbackContainerRoot", 0);
            Set(effect, "FeedbackContainerRoot", root);
            Set(effect, "CardEffectsTitle", Text(root.transform, "CardEffectsTitle"));
            Set(effect, "CardEffectsLabel", Text(root.transform, "CardEffectsLabel"));
            Set(effect, "BallEffectContainer", Rect(Child(root.transform, "BallEffectContainer")));
            Set(effect, "PlayedEffectLabel", Panel(root.transform, "PlayedEffectLabel", 0));
            CanvasGroup[] rows = new CanvasGroup[6];
            RectTransform[] images = new RectTransform[6];
            // Index i pairs EffectRow i with EffectImage i. The rows and images arrays are filled
            // in step and both hold six entries.
            for (int i = 0; i < 6; i++)
            {
                // The effect row is a panel, but the EffectImage holder is a plain child whose
                // Rect is stored. The four tagged parts inside the holder mark its layers.
                rows[i] = Panel(root.transform, "EffectRow" + i, 0);
                rows[i].gameObject.AddComponent<Image>();
                Text(rows[i].transform, "Label").gameObject.tag = TT.FirstText;
                Text(rows[i].transform, "Value").gameObject.tag = TT.SecondText;
                Transform image = Child(root.transform, "EffectImage" + i);
                CanvasGroup outer = Panel(image, "Outer");
                outer.gameObject.AddComponent<Image>();
                outer.gameObject.tag = TT.FirstImage;
                Image(image, "Front").gameObject.tag = TT.SecondImage;
                Image(image, "Light").gameObject.tag = TT.ThirdImage;
                CanvasGroup anim = Panel(image, "Anim");
                anim.gameObject.AddComponent<Animator>();
                anim.gameObject.tag = TT.FourthImage;
                images[i] = Rect(image);
            }
            Set(effect, "PlayedEffectRows", rows);
            Set(effect, "PlayedEffectImages", images);
            UIButtonDefault closer = Button(root.transform, "Closer", "OK", effect.CloseFeedbackOnCard);
            Set(effect, "CloserButton", closer.transform);
            input.CloseCardEffect = closer.transform;
            // The cover image is the only part of this feedback that sits directly under the
            // container, outside the root panel.
            Set(effect, "Cover", Image(container.transform, "Cover", 0));

            CanvasGroup state = Panel(container.transform, "DimensionState", 0);
            Set(effect, "DimensionStateCanvas", state);
            Set(effect, "DimensionFeedbackTitle", Text(state.transform, "Title"));
            Set(effect, "DimensionFeedbackNote", Text(state.transform, "Note"));
            List<GameObject> statRows = new List<GameObject>();
            foreach (string dimension in CardDimensions)
            {
                Transform row = Child(state.transform, dimension);
                // Every stat row gets five images named after their tags with the first eight
                // characters, the length of Generic/, removed. A tag of the form Generic/X gives
                // the child name X, and Substring throws on any tag shorter than eight characters.
                string[] tags = { TT.FirstImage, TT.SecondImage, TT.ThirdImage, TT.FourthImage, TT.FifthImage };
                foreach (string tag in tags)
                    Image(row, tag.Substring("Generic/".Length)).gameObject.tag = tag;
                Text(row, "Label").gameObject.tag = TT.FirstText;
                // Statrow receives the row game objects in CardDimensions order.
                statRows.Add(row.gameObject);
            }
            Set(effect, "Statrow", statRows);
            Set(effect, "Home", Image(state.transform, "Home"));
            Set(effect, "HomeColor", Image(state.transform, "HomeColor"));
            Set(effect, "Away", Image(state.transform, "Away"));
            Set(effect, "AwayColor", Image(state.transform, "AwayColor"));
            // Positive effects use a green and negative effects a red, written by member name.
            Set(effect, "PositiveEffect", new Color(0.3f, 0.8f, 0.3f));
            Set(effect, "NegativeEffect", new Color(0.8f, 0.3f, 0.3f));
            // Closing the team-state panel calls CloseTeamsStateAfterCard. The close button's
            // transform is also given to the input.
            input.CloseTeamStats = Button(state.transform, "Close", "OK", effect.CloseTeamsStateAfterCard).transform;
        }

        /// <summary>
        /// Builds the deck builder under the deck panel: an intro, a scrolling picker of card rows,
        /// a card explanation, five picked-card rows with Cancel and Play, a message and a no-cards
        /// notice. It returns the builder for the input.
        /// </summary>
        static MatchDeckBuilder MatchDeck(Transform managers, Transform prefabs, Transform deckPanel, MatchReportInput input)
        {
            MatchDeckBuilder deck = Component<MatchDeckBuilder>(managers, "MatchDeckBuilder");
            // Three cards per picker row.
            deck.CardPerRow = 3;
            deck.IntroPanel = Panel(deckPanel, "DeckIntro", 0);
            deck.IntroPanelContents = Panel(deck.IntroPanel.transform, "Contents", 0);
            deck.IntroText = Text(deck.IntroPanelContents.transform, "IntroText");
            deck.IntroTextSub = Text(deck.IntroPanelContents.transform, "IntroTextSub");
            // The intro's OK runs CloseInfo and then StartDeckBuilding. The input keeps the same
            // transform so it can close the intro too.
            deck.IntroCloseButton = Button(deck.IntroPanelContents.transform, "Close", "OK", deck.CloseInfo, deck.StartDeckBuilding).transform;
            input.CloseDeckBuilderIntro = deck.IntroCloseButton;

            deck.PickerPanel = Rect(Child(deckPanel, "Picker"));
            deck.PickerPanel.gameObject.SetActive(false);
            deck.PickerTitle = Text(deck.PickerPanel, "PickerTitle");
            deck.PickerCardsAvailable = Text(deck.PickerPanel, "PickerCardsAvailable");
            deck.DoneBtn = Button(deck.PickerPanel, "Done", "", deck.DoOfferPlay);
            deck.PickerButtonOkText = Label(deck.DoneBtn);
            deck.DeckBuilderScroll = Component<ScrollRect>(deck.PickerPanel, "Scroll");
            deck.Viewport = Rect(Child(deck.DeckBuilderScroll.transform, "Viewport"));
            // The rows container of the picker's scroll view stacks its rows vertically through
            // the layout group.
            deck.DeckRowsContainer = Rect(Child(deck.Viewport, "Rows"));
            deck.DeckRowsContainer.gameObject.AddComponent<VerticalLayoutGroup>();
            deck.DeckBuilderRowPrefab = Rect(Child(prefabs, "DeckRow"));

            // The deck card template lives under the inactive Prefabs. It carries its own Image
            // and Button, plus Focus and Selected overlays that start hidden.
            Transform card = Child(prefabs, "DeckCard");
            card.gameObject.AddComponent<Image>();
            card.gameObject.AddComponent<Button>();
            Text(card, "Description");
            Image(card, "CardImage").gameObject.tag = "CardImage";
            Component<UIButtonDefault>(card, "Explain").gameObject.tag = TT.SecondImage;
            Image focus = Image(card, "Focus");
            focus.gameObject.tag = TT.ThirdImage;
            focus.gameObject.SetActive(false);
            Image selected = Image(card, "Selected");
            selected.gameObject.tag = "Specific/CardSelected";
            selected.gameObject.SetActive(false);
            deck.DeckBuilderCardPrefab = Rect(card);

            CanvasGroup explain = Panel(deckPanel, "Explain", 0);
            explain.gameObject.SetActive(false);
            Set(deck, "Explain", explain);
            Image(explain.transform, "SmallCard").gameObject.tag = TT.FirstImage;
            Set(deck, "ExplainTitle", Text(explain.transform, "ExplainTitle"));
            Set(deck, "Explanation", Text(explain.transform, "Explanation"));
            Set(deck, "DimensionsTitle", Text(explain.transform, "DimensionsTitle"));
            CanvasGroup[] symbols = new CanvasGroup[6];
            // Six explanation symbol slots, the same count as on the played card. Each slot's
            // inner Image carries the tag.
            for (int i = 0; i < 6; i++)
            {
                symbols[i] = Panel(explain.transform, "Symbol" + i);
                Image(symbols[i].transform, "Image").gameObject.tag = TT.SecondImage;
            }
            Set(deck, "ExplainSymbols", symbols);
            Button(explain.transform, "Close", "X", deck.CloseExplanation);
            input.ExplainCardPanel = explain.transform;

            deck.PickedPanel = Panel(deckPanel, "Picked", 0);
            deck.Title = Text(deck.PickedPanel.transform, "Title");
            deck.CardRows = new RectTransform[5];
            Transform pickedRows = Child(deckPanel, "PickedRows");
            // Five picked-card rows under PickedRows. The tag on the Thumb line goes to the Thumb
            // holder, the Image's parent, not to the Image itself.
            for (int i = 0; i < 5; i++)
            {
                Transform row = Child(pickedRows, "Row" + i);
                CanvasGroup line = Panel(row, "Line", 0);
                line.gameObject.tag = "CardLayoutLine";
                Text(line.transform, "Name");
                Image(Child(line.transform, "Thumb"), "Image").transform.parent.gameObject.tag = "CardLayoutLineImage";
                deck.CardRows[i] = Rect(row);
            }
            deck.ButtonsContainer = Panel(deck.PickedPanel.transform, "Buttons", 0);
            deck.Cancel = Button(deck.ButtonsContainer.transform, "Cancel", "", deck.ClosePicked);
            deck.Play = Button(deck.ButtonsContainer.transform, "Play", "", deck.DoPlay);
            deck.MessagePanel = Panel(deckPanel, "Message", 0);
            deck.MessageText = Text(deck.MessagePanel.transform, "Text");
            deck.NoCardsFeedbackPanel = Panel(deck.PickedPanel.transform, "NoCards", 0);
            deck.NoCardsFeedbackText = Text(deck.NoCardsFeedbackPanel.transform, "Text");
            return deck;
        }

        /// <summary>
        /// Builds the training step under the deck panel. It has an intro, a choice roller of
        /// training options built from a template, a cover, and a feedback panel that ends the
        /// training when clicked.
        /// </summary>
        static void MatchTraining(Transform managers, Transform prefabs, Transform deckPanel, MatchReportInput input)
        {
            TrainingManager training = Component<TrainingManager>(managers, "TrainingManager");
            training.TrainingPanel = Rect(Child(deckPanel, "Training"));
            training.TrainingPanel.gameObject.SetActive(false);
            Transform panel = training.TrainingPanel;
            training.Intro = Panel(panel, "Intro");
            training.IntroText = Text(training.Intro.transform, "IntroText");
            training.IntroAthleticCondition = Text(training.Intro.transform, "AthleticCondition");
            // The intro's OK calls CloseInfo. Its transform is shared with the input as
            // CloseInfoPanel.
            training.CloseBtn = Button(training.Intro.transform, "Close", "OK", training.CloseInfo).transform;
            input.CloseInfoPanel = training.CloseBtn;
            training.ChoicesPanel = Rect(Child(panel, "Choices"));
            training.Title = Text(training.ChoicesPanel, "Title");
            training.UIManager = Component<UICardRoller>(training.ChoicesPanel, "Cards");
            // Two UICardRoller components exist: Cards is the manager handed to the input, and
            // CardsFrame is stored as TrainingPanelRoot and starts inactive.
            training.TrainingPanelRoot = Component<UICardRoller>(training.ChoicesPanel, "CardsFrame");
            training.TrainingPanelRoot.gameObject.SetActive(false);
            input.CardRoller = training.UIManager;

            // The training option template sits under the inactive Prefabs and has the same tagged
            // CardImage and BackgroundImage markers as the cards.
            Transform option = Child(prefabs, "TrainingType");
            Text(option, "Description");
            Image(option, "CardImage").gameObject.tag = "CardImage";
            Image(option, "Background").gameObject.tag = "BackgroundImage";
            Button(Child(option, "Bottom"), "Button", "");
            training.TrainingTypePrefab = Rect(option);

            training.Cover = Panel(panel, "Cover", 0);
            training.FeedbackPanel = Panel(panel, "Feedback", 0);
            training.FeedbackPanel.gameObject.SetActive(false);
            Transform feedback = training.FeedbackPanel.transform;
            training.ResultingTrainingObject = Rect(Child(feedback, "Result"));
            training.ResultingBackgroundTrainingImage = Image(training.ResultingTrainingObject, "Background");
            training.ResultingTrainingImage = Image(training.ResultingTrainingObject, "Image");
            training.TrainingDescription = Text(feedback, "Description");
            training.Balloon = Panel(feedback, "Balloon", 0);
            training.CoachThought = Text(training.Balloon.transform, "CoachThought");
            // The whole feedback panel is clickable and calls EndTraining.
            feedback.gameObject.AddComponent<UIButtonDefault>().onClick.AddListener(training.EndTraining);
        }

        /// <summary>
        /// Builds the single-match intro under a SingleMatch holder that starts inactive. It has
        /// five rows of card image and label, and a Play button.
        /// </summary>
        static void MatchSingleIntro(Transform managers, Transform deckPanel, MatchReportInput input)
        {
            SingleMatchIntro single = Component<SingleMatchIntro>(managers, "SingleMatchIntro");
            Transform holder = Child(deckPanel, "SingleMatch");
            holder.gameObject.SetActive(false);
            CanvasGroup panel = Panel(holder, "Panel", 0);
            Set(single, "SingleMatchPanel", panel);
            Set(single, "Title", Text(panel.transform, "Title"));
            List<Image> images = new List<Image>();
            List<TextMeshProUGUI> labels = new List<TextMeshProUGUI>();
            Transform[] rows = new Transform[5];
            // Index i is kept aligned across CardImages, CardLabels and CardsRows, all for Row i.
            for (int i = 0; i < 5; i++)
            {
                CanvasGroup row = Panel(panel.transform, "Row" + i, 0);
                images.Add(Image(row.transform, "Image"));
                labels.Add(Text(row.transform, "Label"));
                rows[i] = row.transform;
            }
            Set(single, "CardImages", images);
            Set(single, "CardLabels", labels);
            Set(single, "CardsRows", rows);
            CanvasGroup buttons = Panel(panel.transform, "Buttons", 0);
            Set(single, "Buttons", buttons);
            UIButtonDefault play = Button(buttons.transform, "Play", "", single.Play);
            Set(single, "OkButton", Label(play));
            // Play's transform goes to the input as CloseSingleMatch. Its label is wired as the
            // intro's OkButton.
            input.CloseSingleMatch = play.transform;
        }

        /// <summary>
        /// Builds the tutorial overlay under the managers: a clickable root with a title and a next
        /// button, ten text panels, and two dismissible tip containers, Late and Vuvuzelas.
        /// </summary>
        static void MatchTutorial(Transform managers)
        {
            TutorialController tutorial = Component<TutorialController>(managers, "TutorialController");
            Transform holder = Child(managers, "Tutorial");
            Transform root = Panel(holder, "TutorialRoot").transform;
            // Clicking anywhere on the root and clicking the Button panel both call NextOrClose.
            root.gameObject.AddComponent<UIButtonDefault>().onClick.AddListener(tutorial.NextOrClose);
            Set(tutorial, "Root", root.GetComponent<CanvasGroup>());
            Set(tutorial, "Title", Text(root, "Title"));
            CanvasGroup button = Panel(root, "Button");
            UIButtonDefault next = button.gameObject.AddComponent<UIButtonDefault>();
            next.onClick.AddListener(tutorial.NextOrClose);
            Set(tutorial, "Button", button);
            Set(tutorial, "ButtonText", Text(button.transform, "Label"));
            List<TutorialController.ConfiguredPanel> panels = new List<TutorialController.ConfiguredPanel>();
            // Panels are numbered from 1 to 10, and each text is given the string TUT_ plus its
            // number, so Panel3's text gets TUT_3.
            for (int i = 1; i <= 10; i++)
            {
                CanvasGroup panel = Panel(root, "Panel" + i);
                panels.Add(new TutorialController.ConfiguredPanel
                {
                    Panel = panel,
                    TextsToTranslate = new List<TextMeshProUGUI> { Text(panel.transform, "Text", "TUT_" + i) },
                    ToBeFilled = Image(panel.transform, "Fill")
                });
            }
            Set(tutorial, "Panels", panels);
            // Member names are built from the tip word. For example, Late wires LateContainer,
            // LateContainerContents and LateContainerCat. Only Late gets LateCardsText and only
            // Vuvuzelas gets VuvuzelasText.
            foreach (string tip in new[] { "Late", "Vuvuzelas" })
            {
                CanvasGroup container = Panel(managers, tip + "Container", 0);
                container.gameObject.SetActive(false);
                Set(tutorial, tip + "Container", container);
                Set(tutorial, tip + "ContainerContents", Panel(container.transform, "Contents", 0));
                Set(tutorial, tip + "ContainerCat", Image(container.transform, "Cat"));
                // The cast gives the two method groups a common delegate type, so the conditional
                // can choose the close handler.
                container.gameObject.AddComponent<UIButtonDefault>().onClick.AddListener(tip == "Late" ? (UnityEngine.Events.UnityAction) tutorial.CloseLateFeedback : tutorial.CloseVuvuzelasFeedback);
                if (tip == "Late")
                    Set(tutorial, "LateCardsText", Text(container.transform, "LateCardsText"));
                else
                    Set(tutorial, "VuvuzelasText", Text(container.transform, "VuvuzelasText"));
            }
            // Fills only the tutorial fields left empty above, putting them under the Tutorial
            // holder.
            MatchFill(tutorial, holder);
        }

        #endregion

        #region EmulatorTester

        /// <summary>The director configs' tester: the emulator's pitch and a panel with a button per config, GOAL/DKP switches and TEST</summary>
        public static void EmulatorTester()
        {
            // The tester gets its own world and canvas, and it reuses MatchEmulatorWorld and the
            // shared emulator configuration path from the match scene.
            Transform world = Root("EmulatorTesterWorld");
            Transform canvas = Canvas("EmulatorTesterCanvas");
            // A MatchReportInput is added to the canvas, but the tester does not wire any of its
            // fields.
            Component<MatchReportInput>(canvas, "MatchReportInput");
            EmulatorManagerWithTester tester = Child(world, "EmulatorManager").gameObject.AddComponent<EmulatorManagerWithTester>();
            tester.Config = Asset<EmulatorConfiguration>(EmulatorConfigurationPath);
            // The returned world transform is discarded here, unlike in MatchReport, which hands
            // it to its emulator.
            MatchEmulatorWorld(world);
            Transform panel = Child(canvas, "DebugPanel");
            // The debug panel starts hidden, and the DEBUG button calls OpenCloseDebug on the
            // tester.
            panel.gameObject.SetActive(false);
            tester.DebugPanel = Rect(panel);
            tester.ConfigButtonPanel = Rect(Child(canvas, "Configs"));
            Transform prefabs = Child(canvas, "Prefabs");
            prefabs.gameObject.SetActive(false);
            // The config button template is built under the inactive Prefabs, so it stays hidden
            // in the hierarchy.
            tester.ConfigButtonPrefab = Button(prefabs, "ConfigButton", "");
            // Success and Keep keep only their labels on the tester. Their clicks call SetSuccess
            // and SetPossession.
            tester.SuccessButtonText = Label(Button(panel, "Success", "", tester.SetSuccess));
            tester.KeepButtonText = Label(Button(panel, "Keep", "", tester.SetPossession));
            Button(panel, "Test", "TEST", tester.TestCurrent);
            Button(canvas, "Debug", "DEBUG", tester.OpenCloseDebug);
            GoLive();
        }

        #endregion

        #region Helpers for the match

        /// <summary>
        /// Returns the RectTransform component of the given transform, or null if it has none.
        /// </summary>
        static RectTransform Rect(Transform t)
        {
            return t.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Gives every engine component a behaviour references and that is still empty its own child object, named after
        /// the field: the scene's plain texts, images, panels and effects.
        /// </summary>
        static void MatchFill(Component owner, Transform under = null)
        {
            // Walks from the runtime type up through its base types and stops before
            // MonoBehaviour. Together with DeclaredOnly, this visits each declared field exactly
            // once, including private fields of base classes.
            for (System.Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string space = field.FieldType.Namespace ?? "";
                    // Only public fields or fields marked SerializeField are considered.
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                    // Only engine components qualify: the field type must derive from Component
                    // and its namespace must start with UnityEngine or be TMPro. A type with no
                    // namespace becomes an empty string above, so it fails this check.
                    if (!typeof(Component).IsAssignableFrom(field.FieldType) || !(space.StartsWith("UnityEngine") || space == "TMPro")) continue;
                    // The UnityEngine.Object comparison treats a destroyed object as empty, so
                    // such a field is filled again. Any live value is left untouched.
                    if (field.GetValue(owner) as Object != null) continue;
                    Transform child = Child(under != null ? under : owner.transform, field.Name);
                    // A Transform or RectTransform field receives the new child's transform
                    // itself. Any other field receives a freshly added component of exactly the
                    // field's type.
                    field.SetValue(owner, typeof(Transform).IsAssignableFrom(field.FieldType) ? child : child.gameObject.AddComponent(field.FieldType));
                }
            }
        }

        #endregion
    }
}

/*
 * Runs the training step: an intro showing the team's athletic condition, a shuffled pick of
 * training cards, feedback for the chosen card, and the hand-off back to the match flow. Calls go
 * ShowInfoAndtrainingOptions, then CloseInfo, which leads into ShowOptions. A card button then
 * calls ApplyTraining, and EndTraining finishes only once the feedback text has fully revealed.
 * latestTrainingUsed and closeTrainingEnabled carry the chosen card and the close gate between
 * these steps. On the HD version, input is switched off during transitions, and a
 * MatchReportInput, if present, receives the card buttons and focus targets.
 */
using System;
using System.Collections.Generic;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using DG.Tweening;
using FootballDrama;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;


namespace FootballDrama
{
	public class TrainingManager : MonoBehaviour
	{
		[DeHeader("Intro", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[DeEmptyAlert]
		public CanvasGroup Intro;
		[DeEmptyAlert]
		public TextMeshProUGUI IntroText;
		[DeEmptyAlert]
		public TextMeshProUGUI IntroAthleticCondition;
		[DeEmptyAlert]
		public Transform CloseBtn;
		
		[DeHeader("Pick", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		public RectTransform TrainingPanel;
		public UICardRoller TrainingPanelRoot;
		public TextMeshProUGUI Title;
		public RectTransform ChoicesPanel;
		public RectTransform TrainingTypePrefab;
		public UICardRoller UIManager;

		
		public Sprite BeerBackground;
		public CanvasGroup Cover;

		
		[DeHeader("Feedback", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		public CanvasGroup FeedbackPanel;
		public CanvasGroup Balloon;
		public Image ResultingTrainingImage;
		public Image ResultingBackgroundTrainingImage;
		public RectTransform ResultingTrainingObject;
		public Sprite BackgroundTrainingDefault;
		public Sprite BackgroundTrainingBeer;
		public TextMeshProUGUI TrainingDescription;
		public TextMeshProUGUI CoachThought;


		/// <summary>
		/// Set by ApplyTraining and replayed as the card effect by EndTraining.
		/// </summary>
		CardType latestTrainingUsed;

		/// <summary>
		/// Reset when the intro opens and set only after the coach's thought has finished
		/// revealing, so EndTraining does nothing while the feedback is still animating.
		/// </summary>
		bool closeTrainingEnabled;
		
		public static TrainingManager I;

		private void Awake()
		{
			if (I == null)
			{
				I = this;
			}
			else
			{
				Debug.Log("TrainingManager DUPLICATED!");
				Destroy(this.gameObject);
			}	

			cardTypeList = new List<string>();
		}


		public void ShowInfoAndtrainingOptions()
		{
			closeTrainingEnabled = false;
			MatchUIManager.I.PanelTransitionIn();
			TrainingPanel.gameObject.SetActive(true);
			Intro.alpha = 1;
			IntroText.text = "";
			// Shrinks the result card ahead of time, so ApplyTraining's scale to 0.95 and back to
			// 0.9 plays as a grow-in.
			ResultingTrainingObject.transform.DOScale(0.75f, 0.15f);
			string txt = "";
			var RS = TheMatch.I.RS;
			string content = I18n.T("LAST_TRAINING");
			// Zero or below reads as bad and the 1 to 2 band as medium. Every other value,
			// including anything above 2, reads as good.
			if (RS.Calc.MatchStatePersistent.AthleticCondition <= 0)
			{
				txt = I18n.T("ATHLETIC_CONDITIONS_BAD");
			}
			else if (OL.TT.Betweenf(RS.Calc.MatchStatePersistent.AthleticCondition, 1f, 2f, true))
			{
				txt = I18n.T("ATHLETIC_CONDITIONS_MEDIUM");
			}
			else
			{
				txt = I18n.T("ATHLETIC_CONDITIONS_GOOD");
			}

			IntroAthleticCondition.text = txt;
			OL.TT.RevealCharacters(new TT.RevealCharactersConfig(IntroText, content,
				FVManager.I().UISettings.TextCharWriteSpeedFast, 0));
		}

		public void CloseInfo()
		{
			if (FVManager.I().IsHDVersion)
			{
				DG.Debugging.Delogger.Log("INPUT", "false");
				InputManager.InputCollectRemapRaise.I.EnableInput(false);
			}
			MatchUIManager.I.PanelTransitionOut();
			
			// Waits FadeMedium for the panel transition before fading the intro out. ShowOptions
			// is passed as the fade's callback.
			DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, (() =>
				{
					TT.FadeOut(Intro, 0, ShowOptions);
				})
			);
			
			if (FVManager.I().IsHDVersion)
			{
				// Input stays off for 1.5 seconds after closing, covering the delayed fade.
				DOVirtual.DelayedCall(1.5f, (() =>
				{
					InputManager.InputCollectRemapRaise.I.EnableInput(true);
					DG.Debugging.Delogger.Log("INPUT", "true");
				}));
			}

		}
		
		void ShowOptions()
		{
			MatchUIManager.I.PanelTransitionIn();
			Title.text = I18n.T("PICK_TRAINING");
			int count = 0;
			var types = CardType.GetAllCardsOfCategory(CardType.CardCategory.TRAINING);
			// Shuffling changes the card order on each visit. cardTypeList appends the type names
			// in that shown order.
			TT.Shuffle(types);
			foreach (var trainingType in types)
			{
				var go = Instantiate(TrainingTypePrefab, UIManager.transform);

				// The prefab is expected to contain a Bottom child holding a Button. That
				// transform is registered for HD navigation.
				var btnT = go.transform.Find("Bottom").Find("Button");
				AddCardBtn(btnT);
				
				var img = OL.TT.FindGameObjectChildWithTag(go.gameObject, "CardImage");
				img.GetComponent<Image>().overrideSprite = trainingType.Image();
				
				if (trainingType.Type == "TRAIN_BEER")
				{
					var bkgrDescriber = OL.TT.FindGameObjectChildWithTag(go.gameObject, "BackgroundImage");
					bkgrDescriber.GetComponent<Image>().overrideSprite = BeerBackground;
				}

				var but = go.GetComponentInChildren<Button>();
				go.GetComponentInChildren<TextMeshProUGUI>().text = trainingType.Description();
				but.GetComponentInChildren<TextMeshProUGUI>().text = I18n.T("DO_THIS");
				cardTypeList.Add(trainingType.Type);
				// Each foreach iteration has its own trainingType, so every button applies the
				// card it shows.
				but.onClick.AddListener(
					() =>
					{
						TrainingManager.I.ApplyTraining(trainingType.Type);
					}
				);
						
				count++;
			}

			MatchUIManager.I.PanelTransitionIn();
			DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, (() =>
				{
					TrainingPanelRoot.gameObject.SetActive(true);
				})
			);
			// count is the number of instantiated cards. The root itself only becomes visible
			// after the FadeMedium delay above.
			UIManager.Setup(count, false);

		}
		
		


		public List<string> cardTypeList;

		public void ApplyTraining(string name)
		{
			if (FVManager.I().IsHDVersion)
			{
				DG.Debugging.Delogger.Log("INPUT", "false");
				InputManager.InputCollectRemapRaise.I.EnableInput(false);
			}
			var UI = FVManager.I().UISettings;
			ChoicesPanel.gameObject.SetActive(false);
			// name must be a key of CardType.CardTypes. The card's effect is applied to the local
			// match state right away, before any feedback shows.
			latestTrainingUsed = CardType.CardTypes[name];
			TheMatch.I.RS.CalcLocalMatchState.SuccessfullyApplyCard(latestTrainingUsed);

			var feedbackSprite = TheMatch.I.EventsConfig.GetSpriteForTrainingCard(name);
			ResultingTrainingImage.overrideSprite = feedbackSprite;
			if (name == "TRAIN_BEER")
				ResultingBackgroundTrainingImage.overrideSprite = BackgroundTrainingBeer;
			else
				ResultingBackgroundTrainingImage.overrideSprite = BackgroundTrainingDefault;
			
			// The texts and the balloon are cleared so the reveals below start from empty instead
			// of showing the previous training.
			TrainingDescription.text = "";
			CoachThought.text = "";

			Balloon.alpha = 0;

			ResultingTrainingObject.transform.DOScale(0.95f, 0.4f).SetEase(Ease.OutExpo).OnComplete(
				() =>
				{

					ResultingTrainingObject.transform.DOScale(0.9f, 0.3f);
					if (FVManager.I().IsHDVersion)
					{
						DOVirtual.DelayedCall(0.5f, (() =>
						{
							InputManager.InputCollectRemapRaise.I.EnableInput(true);
							DG.Debugging.Delogger.Log("INPUT", "true");
						}));
					}
					

				});
			
			// The feedback chain runs in order: fade in the panel, reveal the quoted description,
			// pop the balloon and reveal the coach's thought, and only then allow closing.
			OL.TT.FadeInCallback(FeedbackPanel, UI.FadeMedium, () =>
			{
				
				DG.Debugging.Delogger.Log("INPUT", "focus on feedback panel");
				
				ChangeInputSceneFocus(0.4f, FeedbackPanel.transform);

				TT.RevealCharacters(new TT.RevealCharactersConfig(TrainingDescription, "\"" + latestTrainingUsed.Description() + "\"",
					UI.TextCharWriteSpeedFast, 0)
				{
					CallbackOnCompletionAfterPause = () =>
					{
						Balloon.DOFade(1, UI.FadeFast);
						Balloon.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 4, 0.2f);

						TT.RevealCharacters(new TT.RevealCharactersConfig(CoachThought,
							latestTrainingUsed.SuccessDescription(),
							UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
						{
							CallbackOnCompletionAfterPause = () =>
							{
								closeTrainingEnabled = true;
								Balloon.transform.DOPunchScale(new Vector3(0.15f, 0.15f), 0.2f, 4, 0.2f).SetEase(Ease.OutExpo);
							}
						});
					}
				});
			});
		}
		

		public void EndTraining()
		{
			if (!closeTrainingEnabled)
				return;
			TrainingPanel.gameObject.SetActive(false);
			
			FocusOnCloseCardEffect();
			
			FVManager.I().Audios.GetAudioByName("CLICK").Play();
			PlatformHapticManager.I.TriggerImpactLight();

			// Training.End runs only after the card effect feedback completes.
			PlayCardEffect.I.FeedbackOnCard(latestTrainingUsed, () =>
			{
				TheMatch.I.Training.End();
			}, I18n.T("TRAINING_EFFECT"));
			
		}
		
		/// <summary>
		/// These helpers act only on the HD version. They look up MatchReportInput on each call and
		/// do nothing if none exists.
		/// </summary>
		void ChangeInputSceneFocus(float timeToWait, Transform target)
		{
			if (FVManager.I().IsHDVersion)
			{
				var matchReportInput = FindObjectOfType<MatchReportInput>();
				if (matchReportInput)
				{
					matchReportInput.FocusOnUIElement(timeToWait, target);
				}
			}
		}

		void AddCardBtn(Transform btn)
		{
			if (FVManager.I().IsHDVersion)
			{
				var matchReportInput = FindObjectOfType<MatchReportInput>();
				if (matchReportInput)
				{
					matchReportInput.CardsBtn.Add(btn);
				}
			}
		}
		
		void FocusOnCloseCardEffect()
		{
			if (FVManager.I().IsHDVersion)
			{
				var matchReportInput = FindObjectOfType<MatchReportInput>();
				if (matchReportInput)
				{
					matchReportInput.FocusOnCloseCardEffect();
				}
			}
		}
	}
}

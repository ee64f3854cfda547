using UnityEngine;
using TMPro;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Debugging;
using Rewired.UI.ControlMapper;

namespace FootballDrama{
	public class TutorialController : MonoBehaviour {
		[SerializeField][DeEmptyAlert(true)] public CanvasGroup LargeCovering;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup LargeCoveringBorder;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup Root;
		[SerializeField][DeEmptyAlert(true)] TextMeshProUGUI Title;
		[SerializeField][DeEmptyAlert(true)] TextMeshProUGUI ButtonText;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup Button;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup StartEndMask;
		[SerializeField][DeEmptyAlert(true)] public Image StartEndToBeFilled1;
		[SerializeField][DeEmptyAlert(true)] public Image StartEndToBeFilled2;

		/// <summary>
		/// One tutorial page. TextsToTranslate hold localisation keys in their text, which
		/// NextOrClose swaps for translated strings when the page is shown, and ToBeFilled is the
		/// image whose fill is animated in.
		/// </summary>
		[System.Serializable] public class ConfiguredPanel{
			public CanvasGroup Panel;
			public List<TextMeshProUGUI> TextsToTranslate;
			public Image ToBeFilled;
		}
		[SerializeField] List<ConfiguredPanel> Panels;
		/// <summary>
		/// Step counter for NextOrClose: values below Panels.Count index the next page,
		/// Panels.Count means the "play now" screen is next, and anything above that means the next
		/// call closes.
		/// </summary>
		int atPanel;

		GlobalUISettings UI;

		[SerializeField][DeEmptyAlert(true)] TextMeshProUGUI HomeText;
		[SerializeField][DeEmptyAlert(true)] TextMeshProUGUI AwayText;

		[SerializeField][DeEmptyAlert(true)] CanvasGroup LateContainer;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup LateContainerContents;
		[SerializeField][DeEmptyAlert(true)] Image LateContainerCat;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup LateCards;
		[SerializeField][DeEmptyAlert(true)] TextMeshProUGUI LateCardsText;

		[SerializeField][DeEmptyAlert(true)] CanvasGroup VuvuzelasContainer;
		[SerializeField][DeEmptyAlert(true)] CanvasGroup VuvuzelasContainerContents;
		[SerializeField][DeEmptyAlert(true)]	Image VuvuzelasContainerCat;
		[SerializeField][DeEmptyAlert(true)]	TextMeshProUGUI VuvuzelasText;

		public static TutorialController I;
		/// <summary>
		/// A second instance destroys its whole GameObject, so the first one stays in I.
		/// </summary>
		void Awake(){
			if (I == null){
				I = this;
				Setup();
			}else{
				Debug.Log("TutorialController DUPLICATED!");
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Puts every overlay back to its hidden start state. Panels are left active but fully
		/// transparent, so showing one only needs an alpha change.
		/// </summary>
		void Setup(){
			atPanel = 0;
			Root.alpha = 0f;
			Root.gameObject.SetActive(false);
			StartEndMask.gameObject.SetActive(false);

			LargeCovering.gameObject.SetActive(false);
			LargeCovering.alpha = 1f;
			LargeCoveringBorder.gameObject.SetActive(false);

			LateContainer.gameObject.SetActive(false);
			LateContainerContents.alpha = 0f;

			StartEndToBeFilled1.fillAmount = 0f;
			StartEndToBeFilled2.fillAmount = 0f;

			foreach (ConfiguredPanel p in Panels){
				p.Panel.alpha = 0f;
				p.Panel.gameObject.SetActive(true);
			}
		}


		/// <summary>
		/// Blocks re-entry while a step is running. Both paging branches clear it, but the closing
		/// branch does not, so later calls do nothing until SetupAndNext clears it.
		/// </summary>
		bool clicked;
		/// <summary>
		/// Never reset by Setup, so the home and away labels are swapped at most once for each
		/// instance.
		/// </summary>
		bool labelsSwapped;
		/// <summary>
		/// Restarts the tutorial from its first page, including a replay after it was closed.
		/// </summary>
		public void SetupAndNext(){
			clicked = false;
			Setup();
			NextOrClose();
		}

		[DeMethodButton("TEST")]
		public void NextOrClose(){
			UI = FVManager.I().UISettings;
			if (clicked){return;}
			clicked = true;
			FVManager.I().Audios.GetAudioByName("CLICK").Play();

			LargeCovering.gameObject.SetActive(true);
			LargeCoveringBorder.gameObject.SetActive(true);

			// When the computed side is not the home side, the two labels trade texts so each
			// label matches the side it describes.
			if (atPanel == 0 && !TheMatch.I.RS.IsCalcHome && !labelsSwapped) {
				labelsSwapped = true;
				var t = AwayText.text;
				AwayText.text = HomeText.text;
				HomeText.text = t;
			}
			// Only the first step, while Root is still inactive, fades the overlay in and starts
			// the drone sound.
			if (!Root.gameObject.activeSelf){
				OL.TT.FadeIn(Root, UI.FadeFast);
				FVAudioManager.FadeIn("META_SPACE_DRONE_01");
			}

			if (atPanel < Panels.Count){
				if (atPanel == 0){
					Title.text = OL.I18n.T("TUT_TITLE");
					if (FVManager.I().IsHDVersion) {
						MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
						mrInput.SwitchToTutorial(Root.transform);
						DG.Debugging.Delogger.Log("INPUT", "switch to tutorial", null);
					}
				}else{
					Title.text = "";
				}
				ButtonText.text = OL.I18n.T("GOT_IT");

				Button.alpha = 0f;
				// The button stays disabled until its fade-in finishes (see the OnComplete below),
				// so a click during the fade cannot skip a page.
				Button.GetComponent<UIButtonDefault>().enabled = false;

				foreach (TextMeshProUGUI t in Panels[atPanel].TextsToTranslate){
					t.text = OL.I18n.T(t.text);
				}

				if (atPanel > 0){
					Panels[atPanel-1].Panel.alpha = 0f;
				}
				Image toBeFilled = Panels[atPanel].ToBeFilled;
				toBeFilled.fillAmount = 0f;
				toBeFilled.DOFillAmount(1f, 0.5f);

				Panels[atPanel].Panel.alpha = 1f;

				Button.gameObject.SetActive(true);
				Button.DOFade(1f, 0.3f).OnComplete(()=>{Button.GetComponent<UIButtonDefault>().enabled = true;});

				// This page has no button, so the sequence advances only when NextOrClose is
				// called from somewhere else.
				if (Panels[atPanel].Panel.name == "ExplainCardsDetail"){
					Button.gameObject.SetActive(false);
				}

				atPanel += 1;
				// Index 9 is never shown. For example, after page 8 is shown atPanel goes straight
				// to 10, and with ten panels that is Panels.Count, so the next call opens the
				// "play now" screen.
				if (atPanel == 9){
					atPanel = 10;
				}
				clicked = false;
			} else if (atPanel == Panels.Count) {
				// The last page is hidden and the same button is reused with the "play now" text,
				// with the start/end mask and its two fill images around it.
				Panels[atPanel-1].Panel.alpha = 0f;
				Button.gameObject.SetActive(true);
				StartEndMask.gameObject.SetActive(true);
				ButtonText.text = OL.I18n.T("TUTORIAL_NOW_PLAY");
				Button.GetComponent<UIButtonDefault>().enabled = true;
				// A zero-length move snaps the button to y = -40 at once. Its completion then
				// makes the button visible and starts both fills, so they begin only after the
				// button is in place.
				Button.transform.DOLocalMove(new Vector3(0, -40, 0), 0f).OnComplete(()=>{
					Button.alpha = 1f;
					StartEndToBeFilled1.DOFillAmount(1f, 0.5f);
					StartEndToBeFilled2.DOFillAmount(1f, 0.5f);
				});

				// Pulses the button to 1.3 times its size and back, each half lasting FadeMedium.
				Button.transform.DOScale(Vector3.one * 1.3f, UI.FadeMedium).OnComplete(()=>{
					Button.transform.DOScale(Vector3.one, UI.FadeMedium);
				});
				atPanel += 1;
				clicked = false;
			}else{
				// The match is resumed from the Root fade-out callback, once the overlay is gone.
				// The button is snapped back up to y = 680 for the next run.
				FVState.ShowTutorials = FVState.TutorialState.SHOWN_NOW;
				OL.TT.FadeOut(Root, UI.FadeMedium, ()=>{
					Button.transform.DOLocalMove(new Vector3(0,680, 0), 0f);
					FVAudioManager.FadeOut("META_SPACE_DRONE_01", null);

					// The power badges are shown only the first time a match leaves the tutorial.
					// In that case BeginMatch runs after 2 seconds while the badge animation keeps
					// going; a replay just waits 0.2 seconds.
					if (!TheMatch.I.RS.ShownPowerBalance){
						TheMatch.I.RS.ShownPowerBalance = true;

						ShowPower();
						DOVirtual.DelayedCall(2f, ()=>{
							BeginMatch();
						});
					}else{
						DG.Debugging.Delogger.Log("TUTORIAL", "Return to play from tutorial replay!");
						DOVirtual.DelayedCall(0.2f, ()=>{
							BeginMatch();
						});
					}

					SettingsManager.I.TurnOnSettingsButton();
					TeamInfoManager.I.Disabled = false;

				});
				OL.TT.FadeOut(LargeCovering, UI.FadeMedium, ()=>{
					LargeCovering.gameObject.SetActive(false);
				});

				OL.TT.FadeOut(LargeCoveringBorder, UI.FadeMedium, ()=>{
					LargeCoveringBorder.gameObject.SetActive(false);
				});

			}

		}


		/// <summary>
		/// Slides the cat in from 7 units to the right of its scene position. The container fades
		/// in first, then the contents fade in while the cat moves back to its original x.
		/// </summary>
		public void ShowLateFeedback(){
			if (FVManager.I().IsHDVersion) {
				MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
				mrInput.SwitchToTutorial(LateContainer.transform);
			}
			float origPos = LateContainerCat.transform.position.x;
			Vector3 start = new Vector3(7f, 0f, 0f);
			LateContainerCat.transform.position += start;

			LateCardsText.text = OL.I18n.T("TUT_CARDS_LATER");
			LateContainer.gameObject.SetActive(true);

			LateContainer.DOFade(1f, 0.5f).OnComplete(()=>{
				LateContainerContents.DOFade(1f, 0.3f);
				LateContainerCat.transform.DOMoveX(origPos, 0.5f);
			});
		}
		/// <summary>
		/// The cat leaves toward world x = 7, an absolute position rather than the offset used when
		/// it came in. Match input is handed back only after LargeCovering has faded out.
		/// </summary>
		public void CloseLateFeedback(){
			UI = FVManager.I().UISettings;
			LateContainerCat.transform.DOMoveX(7f, 0.5f);
			LateContainerContents.DOFade(0f, UI.FadeFast).OnComplete(()=>{
				LateContainer.DOFade(0f, 0.3f);
				LateContainer.gameObject.SetActive(false);
			});

			OL.TT.FadeOut(LargeCovering, UI.FadeMedium, ()=>{
				LargeCovering.gameObject.SetActive(false);

				if (FVManager.I().IsHDVersion) {
					MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
					mrInput.SwitchToMatchInput();
				}

			});

			FVAudioManager.FadeOut("META_SPACE_DRONE_01", null);
		}


		/// <summary>
		/// Same slide-in as the late-cards notice, but this one also fades in the large covering
		/// and its border, with the last argument of 2 passed to OL.TT.FadeIn.
		/// </summary>
		public void ShowVuvuzelasFeedback(){
			if (FVManager.I().IsHDVersion) {
				MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
				mrInput.SwitchToTutorial(VuvuzelasContainer.transform);
			}

			float origPos = VuvuzelasContainerCat.transform.position.x;
			Vector3 start = new Vector3(7f, 0f, 0f);
			VuvuzelasContainerCat.transform.position += start;

			VuvuzelasText.text = OL.I18n.T("TUT_VUVUZELAS");
			VuvuzelasContainer.gameObject.SetActive(true);

			OL.TT.FadeIn(LargeCovering, 0f, false, 2f);
			OL.TT.FadeIn(LargeCoveringBorder, 0f, false, 2f);

			VuvuzelasContainer.DOFade(1f, 0.5f).OnComplete(()=>{
				VuvuzelasContainerContents.DOFade(1f, 0.3f);
				VuvuzelasContainerCat.transform.DOMoveX(origPos, 0.5f);
			});

		}
		/// <summary>
		/// Hands input back to the match only after the contents have faded and the container
		/// fade-out has started. The covering and border fade out at the same time over FadeFast.
		/// </summary>
		public void CloseVuvuzelasFeedback(){
			UI = FVManager.I().UISettings;
			VuvuzelasContainerCat.transform.DOMoveX(7f, 0.5f);
			VuvuzelasContainerContents.DOFade(0f, UI.FadeFast).OnComplete(()=>{
				OL.TT.FadeOut(VuvuzelasContainer, 0.3f, null);

				if (FVManager.I().IsHDVersion) {
					MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
					mrInput.SwitchToMatchInput();
				}
			});

			OL.TT.FadeOut(LargeCovering, UI.FadeFast, null);
			OL.TT.FadeOut(LargeCoveringBorder, UI.FadeFast, null);
		}



		[DeMethodButton("ShowPower")]
		public void ShowPower(){
			MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
			FVAudioManager.Play("REFEREE_WHISTLE_LONG", false);

			TheMatchRunningState RS = TheMatch.I.RS;
			UI = FVManager.I().UISettings;

			TextMeshPro HPBT = PitchManager.I.HomePowerText;
			TextMeshPro HPBS = PitchManager.I.HomePowerScore;
			Transform HPB = PitchManager.I.HomePowerBadge;
			ParticleSystem HPBP = PitchManager.I.HomePowerBadgeParticles;

			TextMeshPro VPBT = PitchManager.I.VisitorsPowerText;
			TextMeshPro VPBS = PitchManager.I.VisitorsPowerScore;
			Transform VPB = PitchManager.I.VisitorsPowerBadge;
			ParticleSystem VPBP = PitchManager.I.VisitorsPowerBadgeParticles;


			HPB.gameObject.SetActive(false);
			VPB.gameObject.SetActive(false);

			HPBT.text = OL.I18n.T("MATCH_POWER");
			VPBT.text = OL.I18n.T("MATCH_POWER");
			// The tint is applied to the child found with the FifthImage tag, which must have a
			// SpriteRenderer.
			GameObject SPH = OL.TT.FindGameObjectChildWithTag(HPB.gameObject, OL.TT.FifthImage);
			GameObject SPV = OL.TT.FindGameObjectChildWithTag(VPB.gameObject, OL.TT.FifthImage);
			SpriteRenderer SH = SPH.GetComponent<SpriteRenderer>();
			SpriteRenderer SV = SPV.GetComponent<SpriteRenderer>();


			// Colours follow the computed side, not the home/away slot: the computed side's score
			// is always pale reddish and the opponent's always blueish, whichever badge shows
			// them.
			if (RS.IsCalcHome){
				HPBS.text = RS.CalcLocalMatchState.TotalScore().ToString();
				var col = HPBP.colorOverLifetime;
				col.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
				SH.color = UI.PaleReddish;
				SH.DOFade(0.75f, 0.2f);

				VPBS.text = RS.OppLocalMatchState.TotalScore().ToString();
				col = VPBP.colorOverLifetime;
				col.color =  new ParticleSystem.MinMaxGradient(UI.Blueish);
				SV.color = UI.Blueish;
				SV.DOFade(0.75f, 0.2f);
			}else{
				HPBS.text = RS.OppLocalMatchState.TotalScore().ToString();
				var col = HPBP.colorOverLifetime;
				col.color = new ParticleSystem.MinMaxGradient(UI.Blueish);
				SH.color = UI.Blueish;
				SH.DOFade(0.75f, 0.2f);

				VPBS.text = RS.CalcLocalMatchState.TotalScore().ToString();
				col = VPBP.colorOverLifetime;
				col.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
				SV.color = UI.PaleReddish;
				SV.DOFade(0.75f, 0.2f);
			}

			Vector3 small = new Vector3(0.1f, 0.1f, 1f);
			HPB.localScale = small;
			HPB.gameObject.SetActive(true);

			HPB.DOScale(1f, UI.FadeSlow).SetEase(Ease.InOutBack).OnComplete(()=>{
				DOVirtual.DelayedCall(2f, ()=>{
					HPB.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(()=>{
						HPB.gameObject.SetActive(false);
					});

					VPB.localScale = small;
					VPB.gameObject.SetActive(true);
					VPB.DOScale(1f, UI.FadeSlow).SetEase(Ease.InOutBack).OnComplete(()=>{
						DOVirtual.DelayedCall(2f, ()=>{
							VPB.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(()=>{
								VPB.gameObject.SetActive(false);

								if (FVManager.I().IsHDVersion) {
									InputManager.InputCollectRemapRaise.I.SlowDownInput(2f);
								}

								// At night the night-mode animation plays first, and the buttons
								// come back after a 1 second delay.
								if (RS.IsNight()){
									WeatherManager.I.PlayNightModeAnim(1f);
									DOVirtual.DelayedCall(1f, ()=>{
										MatchUIButtonsManager.I.DoRestore(TheMatch.I.RS); //show controls ball on field or not
									});
								}else{
									MatchUIButtonsManager.I.DoRestore(TheMatch.I.RS); //show controls ball on field or not
								}

							});
						});
					});
				});
			});
		}

		/// <summary>
		/// Only the HD version needs work here: input is taken back from the tutorial overlay.
		/// </summary>
		void BeginMatch(){
			if (FVManager.I().IsHDVersion) {
				MatchReportInput mrInput = FindObjectOfType<MatchReportInput>();
				mrInput.SwitchToMatchInput();
			}
		}
	}
}

/*
 * Shows a popup with one team's match statistics. OpenTeamInfo decides whether the requested side
 * is the Calc club or the opponent and reads that side's state and configuration from
 * TheMatch.I.RS. It builds coloured rich-text lines, fades the panel in and then types the text
 * out. The HD version splits the text over three columns plus a cards box. A shared
 * openingOrClosing flag blocks overlapping open and close calls, and Disabled, set true in Awake,
 * must be cleared elsewhere before the popup can open.
 */
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using DG.Tweening;
using OL;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
	public class TeamInfoManager : MonoBehaviour
	{
		public static TeamInfoManager I = null;

		[DeEmptyAlert]
		[SerializeField] CanvasGroup TeamInfoPanel;

		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI Stadium;
		[DeEmptyAlert]
		[SerializeField] Image TeamLogo;
		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI Team;
		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI Manager;
		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI Info;

		[Header("Info text for HD version")]
		[SerializeField] TextMeshProUGUI InfoMiddle;
		[SerializeField] TextMeshProUGUI InfoRight;
		[SerializeField] TextMeshProUGUI HDCardsText;

		public bool Disabled = false;
		/// <summary>
		/// Set when an open or close begins. It is cleared 0.5 s after the fade-in completes, or
		/// when the fade-out ends.
		/// </summary>
		bool openingOrClosing = false;

		void Awake()
		{
			if (I == null)
			{
				I = this;
				Disabled = true;
			}
			else
			{
				Debug.Log("TeamInfoManager DUPLICATED!");
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Translates "Calc's side" into a home flag; OpenOppInfo passes the opposite flag.
		/// </summary>
		public void OpenCalcInfo()
		{
			TheMatchRunningState R = TheMatch.I.RS;
			OpenTeamInfo(R.IsCalcHome);
		}

		public void OpenOppInfo()
		{
			TheMatchRunningState R = TheMatch.I.RS;
			OpenTeamInfo(!R.IsCalcHome);
		}

		public void OpenTeamInfo(bool isHome)
		{
			// Opening is ignored while the match controls are not interactable, while Disabled is
			// set, or while another open or close is still running.
			if (!MatchUIButtonsManager.I.Control.interactable)
				return;

			if (Disabled)
				return;

			if (openingOrClosing)
				return;

			openingOrClosing = true;

			PlatformHapticManager.I.TriggerImpactMedium();
			PlatformHapticManager.I.TriggerImpactLight();

			FVManager.I().Audios.GetAudioByName("CLICK").Play();

			// The matching ThreeDObjectsInInnerSpace call is in CloseTeamInfo.
			SettingsManager.I.ThreeDObjectsInOuterSpace();

			GlobalUISettings UIS = FVManager.I().UISettings;

			TheMatchRunningState R = TheMatch.I.RS;

			Stadium.text = R.CurrentMatch.Home().Stadium;

			// Builds a TextMeshPro colour tag from a hex colour plus an FF alpha; every label is
			// wrapped between labelStart and labelEnd.
			string labelStart = "<color=#" + "E0D07D" + "FF" + ">";
			string labelEnd = "</color>";
			string spacing = "  ";

			// Defaults to the opponent and is replaced with Calc when the requested side equals
			// Calc's side. For example, isHome false with IsCalcHome false selects Calc.
			ClubInstance club = R.CurrentMatch.Opponent();
			TeamMatchState state;
			float totalPower;
			float averageMalus;

			// Falls back to the translated FORMATION_TRAINING text if that side has not adopted a
			// formation yet.
			string formString = I18n.T("FORMATION_TRAINING");
			string pressure;
			string focus;
			string surprise;
			if ((isHome && R.IsCalcHome) || (!isHome && !R.IsCalcHome))
			{
				club = ClubInstance.Calc;
				state = R.CalcLocalMatchState;
				totalPower = R.LastComputedTotalPowerCalc;
				averageMalus = R.CalcConfig.AverageMalus();
				if (R.LastAdoptedFormationCalc != null)
				{
					formString = "<color=#" + FVManager.I().UISettings.PaleReddish.ToHex() + ">" + I18n.T(R.LastAdoptedFormationCalc.Type) + labelEnd;
				}
				// Turns the fractional level into a truncated whole percentage, so 0.756 shows as
				// 75.
				pressure = ((int)(R.CalcConfig.Pressure.CurrentLevelPerc * 100f)).ToString();
				focus = ((int)(R.CalcConfig.Focus.CurrentLevelPerc * 100f)).ToString();
				surprise = ((int)(R.CalcConfig.Surprise.CurrentLevelPerc * 100f)).ToString();
			}
			else
			{
				state = R.OppLocalMatchState;
				totalPower = R.LastComputedTotalPowerOpp;
				averageMalus = R.OppConfig.AverageMalus();
				if (R.LastAdoptedFormationOpp != null)
				{
					formString = "<color=#" + FVManager.I().UISettings.PaleBlueish.ToHex() + ">" + I18n.T(R.LastAdoptedFormationOpp.Type) + labelEnd;
				}
				pressure = ((int)(R.OppConfig.Pressure.CurrentLevelPerc * 100f)).ToString();
				focus = ((int)(R.OppConfig.Focus.CurrentLevelPerc * 100f)).ToString();
				surprise = ((int)(R.OppConfig.Surprise.CurrentLevelPerc * 100f)).ToString();
			}
			TeamLogo.overrideSprite = club.GetConfig().Logo;

			Team.text = club.DisplayName + "\n" + "\"" + club.Nickname + "\"";
			Manager.text = (labelStart + I18n.T("MANAGER") + labelEnd + "\n" + club.Trainer) ?? "";


			string txt = "";
			txt += labelStart + I18n.T("MATCH_POWER_EXT") + labelEnd + spacing + totalPower + "\n";
			// When possession is NaN, the possession line is left out.
			float possession = R.ComputePossession(isHome);
			if (!float.IsNaN(possession))
			{
				txt += labelStart + I18n.T("MATCH_POSSESSION_EXT") + labelEnd + spacing + (int)possession + "%" + "\n";
			}

			// Strain is the absolute average malus as a truncated percentage, so -0.237 shows as
			// 23%.
			int strainPercent = (int)System.Math.Truncate(Mathf.Abs(averageMalus) * 100);
			string strain = strainPercent.ToString("0") + "%";

			txt += labelStart + I18n.T("MATCH_STRAIN_EXT") + labelEnd + spacing + strain + "\n";

			txt += labelStart + I18n.T("MATCH_LAST_FORMATION") + labelEnd + spacing + formString;

			// HD layout: Info keeps power, possession, strain and formation, InfoMiddle holds
			// karma and chaos, InfoRight holds the three levels, and HDCardsText holds the card
			// counts.
			if (FVManager.I().IsHDVersion)
			{
				txt += "\n";

				OL.TT.RevealCharactersConfig rcc = new OL.TT.RevealCharactersConfig(Info, txt, UIS.TextCharWriteSpeedFast);
				rcc.AdditionalDelayOnCompletionCallback = 0f;

				//central column
				string txtM = "";
				txtM += "\n" + labelStart + I18n.T("KARMA") + labelEnd + spacing + state.Karma + "\n";
				TeamMatchState calcMatchStatePersistent = ClubInstance.Calc.MatchStatePersistent;
				Delogger.Log("calcMatchStatePersistent ", calcMatchStatePersistent.Karma);
				txtM += labelStart + I18n.T("CHAOS") + labelEnd + spacing + state.Chaos;

				OL.TT.RevealCharactersConfig rccMiddle = new OL.TT.RevealCharactersConfig(InfoMiddle, txtM, UIS.TextCharWriteSpeedFast);
				rccMiddle.AdditionalDelayOnCompletionCallback = 0f;

				//right column
				string txtR = "";
				txtR += "\n" + labelStart + I18n.T("MATCH_PRESSURE_EXT") + labelEnd + spacing + pressure + "%\n";
				txtR += labelStart + I18n.T("MATCH_FOCUS_EXT") + labelEnd + spacing + focus + "%\n";
				txtR += labelStart + I18n.T("MATCH_SURPRISE_EXT") + labelEnd + spacing + surprise + "%";

				OL.TT.RevealCharactersConfig rccRight = new OL.TT.RevealCharactersConfig(InfoRight, txtR, UIS.TextCharWriteSpeedFast);
				rccRight.AdditionalDelayOnCompletionCallback = 0f;

				// The text fields are emptied before the fade so earlier text is not visible. The
				// reveal configs already hold the full strings.
				Info.text = "";
				InfoMiddle.text = "";
				InfoRight.text = "";

				string txtCards = "";

				//YELLOW CARDS
				if (state.YellowCarded > 0)
					txtCards += labelStart + I18n.T("YELLOW_CARDS") + labelEnd + spacing + state.YellowCarded + "\n";

				//RED CARDS
				if (state.RedCarded > 0)
					txtCards += labelStart + I18n.T("RED_CARDS") + labelEnd + spacing + state.RedCarded;

				HDCardsText.text = txtCards;
				
				OL.TT.FadeInCallback(TeamInfoPanel, 0.2f, () =>
				{
					// The unlock is delayed 0.5 s and tagged with the same id that CloseTeamInfo
					// kills. Character reveal starts only after the panel has faded in.
					TweenSettingsExtensions.SetId(DOVirtual.DelayedCall(0.5f, () =>
					{
						openingOrClosing = false;
					}), "TeamInfoPanelText");

					OL.TT.RevealCharacters(rcc);
					OL.TT.RevealCharacters(rccMiddle);
					OL.TT.RevealCharacters(rccRight);
				});
			}
			else
			{
				// Non-HD layout puts every line in Info, with blank lines between the groups.
				txt += "\n" + labelStart + I18n.T("KARMA") + labelEnd + spacing + state.Karma + "\n";
				TeamMatchState calcMatchStatePersistent = ClubInstance.Calc.MatchStatePersistent;
				Delogger.Log("calcMatchStatePersistent ", calcMatchStatePersistent.Karma);
				txt += labelStart + I18n.T("CHAOS") + labelEnd + spacing + state.Chaos + "\n";

				txt += "\n" + labelStart + I18n.T("MATCH_PRESSURE_EXT") + labelEnd + spacing + pressure + "%\n";
				txt += labelStart + I18n.T("MATCH_FOCUS_EXT") + labelEnd + spacing + focus + "%\n";
				txt += labelStart + I18n.T("MATCH_SURPRISE_EXT") + labelEnd + spacing + surprise + "%";

				//YELLOW CARDS
				if (state.YellowCarded > 0)
					txt += "\n\n" + labelStart + I18n.T("YELLOW_CARDS") + labelEnd + spacing + state.YellowCarded + "\n";

				//RED CARDS
				if (state.RedCarded > 0)
					txt += "\n\n" + labelStart + I18n.T("RED_CARDS") + labelEnd + spacing + state.RedCarded + "\n";

				OL.TT.RevealCharactersConfig rcc = new OL.TT.RevealCharactersConfig(Info, txt, UIS.TextCharWriteSpeedFast);
				rcc.AdditionalDelayOnCompletionCallback = 0f;

				Info.text = "";
				OL.TT.FadeInCallback(TeamInfoPanel, 0.2f, () =>
				{
					TweenSettingsExtensions.SetId(DOVirtual.DelayedCall(0.5f, () =>
					{
						openingOrClosing = false;
					}), "TeamInfoPanelText");

					OL.TT.RevealCharacters(rcc);
				});
			}
		}

		

		public void CloseTeamInfo()
		{
			// A close is ignored while an open is still animating, and a second close is ignored
			// while the first fades out.
			if (openingOrClosing)
				return;
			openingOrClosing = true;

			DOTween.Kill("TeamInfoPanelText", false);
			PlatformHapticManager.I.TriggerImpactMedium();

			GlobalUISettings UIS = FVManager.I().UISettings;

			OL.TT.FadeOut(TeamInfoPanel, UIS.FadeFast, () =>
			{
				openingOrClosing = false;
			});

			SettingsManager.I.ThreeDObjectsInInnerSpace();
		}

		
	}
}

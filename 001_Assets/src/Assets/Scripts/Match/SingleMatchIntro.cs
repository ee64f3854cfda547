/*
 * Shows a single-match explanation panel listing the player's cards, and starts the match when the
 * player confirms. Show fills one row per card in Rocco's inventory and fades the rows in 0.2 s
 * apart, each with a sound. It then fades in the buttons and, on the HD version, moves focus to
 * the close control. Play runs once: it transitions the match UI out, and after 0.5 s hides the
 * panel, ends TheMatch.I.BuildDeck and transitions back in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OL;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using System;
using System.Linq;

namespace FootballDrama
{
	public class SingleMatchIntro : MonoBehaviour
	{
		public static SingleMatchIntro I = null;

		[DeEmptyAlert]
		[SerializeField] CanvasGroup SingleMatchPanel;

		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI Title;
		[DeEmptyAlert]
		[SerializeField] TextMeshProUGUI OkButton;
		[SerializeField] List<Image> CardImages;
		[SerializeField] List<TextMeshProUGUI> CardLabels;

		[DeEmptyAlert]
		[SerializeField] Transform[] CardsRows;
		[DeEmptyAlert]
		[SerializeField] CanvasGroup Buttons;

		bool playClicked = false;

		void Awake()
		{
			if (I == null)
			{
				I = this;
				SingleMatchPanel.alpha = 0f;
			}
			else
			{
				Debug.Log("SingleMatchIntro DUPLICATED!");
				Destroy(gameObject);
			}
		}

		public void Show()
		{
			FVManager fv = FVManager.I();

			Title.text = I18n.T("SINGLE_MATCH_EXPLAIN");
			OkButton.text = I18n.T("SINGLE_MATCH_EXPLAIN_OK");

			SingleMatchPanel.transform.parent.gameObject.SetActive(true);
			TT.FadeInCallback(SingleMatchPanel, 0.3f, null);
			Buttons.alpha = 0f;

			int i = 0;
			// Rows follow the dictionary's key order and stop once i reaches CardLabels.Count.
			// CardsRows and CardImages are indexed by the same i, so they need at least that many
			// entries. A card with no thumbnail keeps whatever sprite the image had before.
			foreach (string key in fv.Rocco.CardInventory.Keys)
			{
				if (CardLabels.Count <= i)
				{
					break;
				}
				Transform cardRow = CardsRows[i];
				CardType card = CardType.CardTypes[key];
				CardLabels[i].text = card.Description();
				Sprite thumb = card.Thumb();
				if (thumb != null)
				{
					CardImages[i].overrideSprite = thumb;
				}
				cardRow.GetComponent<CanvasGroup>().alpha = 0f;
				DOVirtual.DelayedCall(i * 0.2f, () =>
				{
					cardRow.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
					FVAudioManager.Play("PRRR", false);
				});
				i++;
			}
			// The delay uses CardsRows.Length, not the number of cards shown. With 5 rows and 2
			// cards, the buttons still wait 1.0 s.
			DOVirtual.DelayedCall(CardsRows.Length * 0.2f, () =>
			{
				Buttons.DOFade(1f, 0.5f);
				FVAudioManager.Play("PRRR", false);

				FocusOnCloseSingleMatch();
			});
		}

		public void Play()
		{
			// playClicked is never reset, so Play acts once for the life of this instance.
			if (playClicked)
				return;
			playClicked = true;

			MatchUIManager.I.PanelTransitionOut();

			DOVirtual.DelayedCall(0.5f, () =>
			{
				SingleMatchPanel.transform.parent.gameObject.SetActive(false);
				TheMatch.I.BuildDeck.End();

				MatchUIManager.I.PanelTransitionIn();
			});
		}


		void FocusOnCloseSingleMatch()
		{
			if (FVManager.I().IsHDVersion)
				FindObjectOfType<MatchReportInput>().FocusOnCloseSingleMatch();
		}
	}
}

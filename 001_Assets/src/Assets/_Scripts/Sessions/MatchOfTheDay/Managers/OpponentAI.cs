/*
 * Chooses the opposition's defence, manoeuvre and attack types during a match. Defend and
 * Manoeuvre share one test, Exhausted. It compares the size of the opposition config's average
 * malus against a risk boundary picked by win state and scaled by 1.25. Past that limit they
 * return the cautious option (MARK, CONTROL), otherwise the aggressive one (TACKLE, RISK). Attack
 * does not read the running state.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using FootballDrama;
using DG.DeExtensions;
using DG.Debugging;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using Rewired.UI.ControlMapper;
using Rewired;
using UnityEngine.Rendering.PostProcessing;
using DG.DeAudio;
using JetBrains.Annotations;
using Lean.Localization;
using Microsoft.ClearScript;
using Shapes2D;
using DG.DeInspektor.Attributes;
using TMPro;
using OL;

namespace FootballDrama {
	public static class OpponentAI {

		public static TheMatch.TypeOfDefence Defend(TheMatchRunningState RS) {
			if (Exhausted(RS)) return TheMatch.TypeOfDefence.MARK;
			return TheMatch.TypeOfDefence.TACKLE;
		}

		public static TheMatch.TypeOfManoeuvre Manoeuvre(TheMatchRunningState RS) {
			if (Exhausted(RS)) return TheMatch.TypeOfManoeuvre.CONTROL;
			return TheMatch.TypeOfManoeuvre.RISK;
		}

		public static TheMatch.TypeOfAttack Attack(TheMatchRunningState RS) {
			// TEAM when TT.BoolRND() returns true, otherwise HERO.
			if (TT.BoolRND()) {
				return TheMatch.TypeOfAttack.TEAM;
			}
			else {
				return TheMatch.TypeOfAttack.HERO;
			}
		}

		/// <summary>
		/// Example: a boundary of 4 gives a limit of 5, so an average malus of -6 (magnitude 6)
		/// counts as exhausted.
		/// </summary>
		private static bool Exhausted(TheMatchRunningState RS) {
			ClubInstanceConfig oppConfig = RS.Opposition.GetConfig();
			float currentRiskBoundary = 0f;

			// Each case reads the boundary named for the opposite outcome, e.g. CALC_LOSING reads
			// RiskBoundaryWhenWinning. A state not listed leaves the boundary at 0, so any nonzero
			// malus counts as exhausted.
			switch (RS.CurrentWinState) {
				case TheMatchRunningState.WinState.CALC_LOSING:
					currentRiskBoundary = oppConfig.RiskBoundaryWhenWinning;
					break;

				case TheMatchRunningState.WinState.CALC_DISADVANTAGE:
					currentRiskBoundary = oppConfig.RiskBoundaryWhenAdvantage;
					break;

				case TheMatchRunningState.WinState.DRAW:
					currentRiskBoundary = oppConfig.RiskBoundaryWhenDraw;
					break;

				case TheMatchRunningState.WinState.CALC_ADVANTAGE:
					currentRiskBoundary = oppConfig.RiskBoundaryWhenDisadvantage;
					break;

				case TheMatchRunningState.WinState.CALC_WINNING:
					currentRiskBoundary = oppConfig.RiskBoundaryWhenLoosing;
					break;
			}

			float averageMalus = Mathf.Abs(oppConfig.AverageMalus());
			float range = currentRiskBoundary * 1.25f;

			return averageMalus > range;
		}
	}
}

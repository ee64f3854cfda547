using System;
using System.Collections.Generic;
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
	public class PitchManager : MonoBehaviour {

		[SerializeField] [DeEmptyAlert] private Transform Stadium = null;
		[SerializeField] [DeEmptyAlert] private Transform Commenters = null;
		[SerializeField] [DeEmptyAlert] private SpriteRenderer covering = null;
		[DeHeader("Pitch UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] [DeEmptyAlert] public TextMeshPro HomePowerText = null;
		[DeEmptyAlert] public TextMeshPro HomePowerScore = null;
		[DeEmptyAlert] public Transform HomePowerBadge = null;
		[DeEmptyAlert] public ParticleSystem HomePowerBadgeParticles = null;
		[DeEmptyAlert] public TextMeshPro VisitorsPowerText = null;
		[DeEmptyAlert] public TextMeshPro VisitorsPowerScore = null;
		[DeEmptyAlert] public Transform VisitorsPowerBadge = null;
		[DeEmptyAlert] public ParticleSystem VisitorsPowerBadgeParticles = null;
		[DeEmptyAlert] public SpriteRenderer LiveBackground = null;
		[DeEmptyAlert] public TextMeshPro LiveBackgroundText = null;
		[DeEmptyAlert] public Transform PanelEventsContainer = null;
		[DeEmptyAlert] public Transform ActionSymbols = null;
		[DeEmptyAlert] public Transform ActionFocus = null;
		[DeEmptyAlert] public SpriteRenderer BallCircle = null;
		[DeEmptyAlert] public SpriteRenderer SouthControlArea = null;
		[DeEmptyAlert] public SpriteRenderer NorthControlArea = null;
		public List<FieldZoneUICOnfig> FieldZoneConfig;
		[DeEmptyAlert] public SpriteRenderer SouthGoalOwner = null;
		[DeEmptyAlert] public SpriteRenderer NorthGoalOwner = null;
		[DeEmptyAlert] public SpriteRenderer SouthGoalOwnerEmulator = null;
		[DeEmptyAlert] public SpriteRenderer NorthGoalOwnerEmulator = null;
		[DeEmptyAlert] public Animator SouthStand = null;
		[DeEmptyAlert] public TextMeshPro SouthStandChoir = null;
		[DeEmptyAlert] public Animator NorthStand = null;
		[DeEmptyAlert] public TextMeshPro NorthStandChoir = null;
		public Color CalcPossessionColorForControl;
		public Color CalcPossessionColorForBallCircle;
		public Color CalcColorForArea;
		public Color CalcColorForStand;
		public Color OpponentPossessionColorForControl;
		public Color OpponentPossessionColorForBallCircle;
		public Color OppColorForArea;
		public Color OppColorForStand;
		public Color FreeField;
		[DeHeader("Tech areas", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] [DeEmptyAlert] [SerializeField] private SpriteRenderer TechAreaSouth;
		[DeEmptyAlert] [SerializeField] private TextMeshPro TechAreaSouthText;
		[DeEmptyAlert] [SerializeField] private SpriteRenderer TechAreaNorth;
		[DeEmptyAlert] [SerializeField] private TextMeshPro TechAreaNorthText;
		/// <summary>
		/// These four transforms have their x positions rewritten in SetupColors to swap the score
		/// columns when Calc is away.
		/// </summary>
		[DeHeader("Use only for HD version", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] [DeEmptyAlert] [SerializeField] private RectTransform LeftSide;
		[SerializeField] private RectTransform LeftSideScore;
		[DeEmptyAlert] [SerializeField] private RectTransform RightSide;
		[SerializeField] private RectTransform RightSideScore;
		
		/// <summary>
		/// Direction the action focus currently faces, kept so a rotation runs only when the
		/// attacking direction flips.
		/// </summary>
		private bool controlIsAttackingNorth;
		/// <summary>
		/// Zone and possession of the previous UpdateFields call, compared with the next call to
		/// pick the ball animation.
		/// </summary>
		private PitchState.FieldZone latestMovedToPosition;
		private bool latestCalcHasPossession;
		/// <summary>
		/// Scale of ActionFocus at start-up, restored whenever the focus leaves a wing zone.
		/// </summary>
		private Vector3 originalLocalScale;

		public static PitchManager I;

		void Awake () {
			// The first instance becomes the shared I; any later one destroys its own GameObject
			// so only one keeps acting on the pitch.
			if (I == null) {
				I = this;
				controlIsAttackingNorth = true;
				originalLocalScale = ActionFocus.localScale;
			}
			else {
				Debug.Log("PitchManager duplicated instance");
				Destroy (gameObject);
			}
		}

		public void Setup(TheMatchRunningState RS) {
			EmulatorManagerForWorld.I.EmulatorOrientedNorth = true;
			EmulatorManagerForWorld.I.EmulatorAttackerIsRed = true;
			Stadium.gameObject.SetActive(false);
			Commenters.gameObject.SetActive(false);
			HomePowerBadge.gameObject.SetActive(false);
			VisitorsPowerBadge.gameObject.SetActive(false);
			// Starting zone used as the "previous" position for the first UpdateFields call.
			latestMovedToPosition = PitchState.FieldZone.SOUTH_CENTRE;
			SetupColors(RS);
		}

		public void ActivateStadium(TheMatchRunningState RS) {
			covering.SetAlpha(0f);
			// Weather is created only when the stadium goes from inactive to active, so repeated
			// calls do not rebuild it; commenters are switched on every time.
			if (Stadium.gameObject.activeSelf == false) {
				if (FVManager.I().Production) {
					FVManager.I().ForceNightMode = false;
				}
				WeatherManager.I.CreateWeather(RS.MatchWeather, RS.IsNight());
				
				Stadium.gameObject.SetActive(true);
			}
			Commenters.gameObject.SetActive(true);
		}

		public void CoverStadium() {
			covering.SetAlpha(0f);
			covering.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// The callback runs only after the 0.1 s fade completes and the covering has been switched
		/// off.
		/// </summary>
		public void UncoverStadium(TheMatchRunningState RS, System.Action callback = null) {
			ActivateStadium(RS);
			covering.DOFade(0f, 0.1f)
				.OnComplete(() => {
					covering.gameObject.SetActive(false);
					callback?.Invoke();
				});
		}

		public void HideStadium() {
			Stadium.gameObject.SetActive(false);
			Commenters.gameObject.SetActive(false);
		}

		private void SetupColors(TheMatchRunningState RS) {
			// The home team's colours go on the south stand, the away team's on the north stand.
			if (RS.IsCalcHome) {
				ChangeColors(SouthStand, CalcColorForArea, CalcColorForStand, SouthStandChoir);
				ChangeColors(NorthStand, OppColorForArea, OppColorForStand, NorthStandChoir);
			}
			else {
				ChangeColors(SouthStand, OppColorForArea, OppColorForStand, SouthStandChoir);
				ChangeColors(NorthStand, CalcColorForArea, CalcColorForStand, NorthStandChoir);
				// For the HD layout with Calc away in the first half, each x is multiplied by a
				// config factor; the sides use a negative factor, which mirrors them across x = 0.
				// SwitchSides calls this again, but the block is skipped outside FIRST_HALF.
				if (FVManager.I().IsHDVersion && RS.CurrentPeriod == TheMatchRunningState.Period.FIRST_HALF) {
					var leftSidePosition = LeftSide.position;
					leftSidePosition.x *= -TheMatch.I.Config.TeamSwitchColumnX();
					LeftSide.position = leftSidePosition;
					
					var leftScorePosition = LeftSideScore.position;
					leftScorePosition.x *= TheMatch.I.Config.TeamSwitchColumnOffsetX();
					LeftSideScore.position = leftScorePosition;
					
					var rightSidePosition = RightSide.position;
					rightSidePosition.x *= -TheMatch.I.Config.TeamSwitchColumnX();
					RightSide.position = rightSidePosition;

					var rightScorePosition = RightSideScore.position;
					rightScorePosition.x *= TheMatch.I.Config.TeamSwitchColumnOffsetX();
					RightSideScore.position = rightScorePosition;
				}
			}
			
			UpdateTechAreas(RS.IsCalcHome);

			// Calc defends the south goal when home in the first half or away in the second; in
			// the other two combinations the sides are swapped.
			if (RS.IsCalcHome == RS.IsFirstHalf()) {
				SouthGoalOwner.color = TheMatch.I.Config.CalcesterColor;
				NorthGoalOwner.color = TheMatch.I.Config.OppositionColor;
				SouthControlArea.color = CalcColorForArea;
				NorthControlArea.color = OppColorForArea;
			}
			else {
				SouthGoalOwner.color = TheMatch.I.Config.OppositionColor;
				NorthGoalOwner.color = TheMatch.I.Config.CalcesterColor;
				SouthControlArea.color = OppColorForArea;
				NorthControlArea.color = CalcColorForArea;
			}
		}

		private void ChangeColors(Animator stand, Color targetColorArea, Color targetColorStand, TMPro.TextMeshPro choir) {
			// Tints every tagged child sprite of the stand. The choir text gets its colour but is
			// left fully transparent.
			foreach (var img in TT.FindGameObjectsChildrenWithTag(stand.gameObject, TT.FirstImage)) {
				img.GetComponent<SpriteRenderer>().color = targetColorArea;
			}
			choir.color = targetColorStand;
			choir.SetAlpha(0f);
		}

		public void UpdateFields(bool calcHasPossession, bool calcIsGoingNorth, PitchState.FieldZone position, System.Action callback = null) {

			// The stadium pulses to 98% scale for 0.15 s and back over 0.2 s; all the pitch
			// updates run only after that pulse completes.
			Vector3 stadiumScale = Stadium.transform.localScale;
			
			Stadium.transform.DOScale(stadiumScale * 0.98f, 0.15f).OnComplete(() => {
				
				Stadium.transform.DOScale(stadiumScale, 0.2f).OnComplete(() => {
					UpdateTechAreas(TheMatch.I.RS.IsCalcHome);

					float shortAnim = 0.3f;
					float longAnim = 0.8f;
					float waitForComments = 0.8f;
					var ballCircleColor = calcHasPossession ? CalcPossessionColorForBallCircle : OpponentPossessionColorForBallCircle;

					// True when the team in possession is heading north. Example: Calc has the
					// ball and is going north gives true; the opponent has the ball while Calc
					// goes north gives false.
					bool isAttackingNorth = calcHasPossession == calcIsGoingNorth;
					if (isAttackingNorth != controlIsAttackingNorth) {
						// The rotating flag blocks a second flip while one is animating. In that
						// case only a warning is logged and controlIsAttackingNorth keeps its old
						// value.
						if (!rotating) {
							rotating = true;
							controlIsAttackingNorth = isAttackingNorth;
							// The +180 value is overwritten at once; the focus snaps to 90 degrees
							// for north and -90 for south.
							Vector3 targetEuler = ActionFocus.transform.localEulerAngles + new Vector3(0, 0, 180);
							if (controlIsAttackingNorth) {
								targetEuler = new Vector3(0, 0, 90);
							}
							else {
								targetEuler = new Vector3(0, 0, -90);
							}
							ActionFocus.transform.DOLocalRotate(targetEuler, shortAnim, RotateMode.Fast).OnComplete(() => {
								rotating = false;
							});
						}
						else {
							Delogger.Log("WARN", "DOUBLE ROTATION CALL");
						}
					}

					// Returns null when no config matches the zone, and the code below then
					// dereferences it.
					FieldZoneUICOnfig current = GetUIConfigForZone(position);

					bool isInWing = false;
					// Control areas move to preset positions and scales for the zone, picked by
					// attacking direction; a wing counts only on the side being attacked.
					if (isAttackingNorth) {
						isInWing = position == PitchState.FieldZone.NORTH_EAST || position == PitchState.FieldZone.NORTH_WEST;
						SouthControlArea.transform.DOMove(current.SouthSpaceControlTowardsNorth.transform.position, longAnim);
						SouthControlArea.transform.DOScale(current.SouthSpaceControlTowardsNorth.transform.localScale, longAnim);
						NorthControlArea.transform.DOMove(current.NorthSpaceControlTowardsNorth.transform.position, longAnim);
						NorthControlArea.transform.DOScale(current.NorthSpaceControlTowardsNorth.transform.localScale, longAnim);
					}
					else {
						isInWing = position == PitchState.FieldZone.SOUTH_EAST || position == PitchState.FieldZone.SOUTH_WEST;
						SouthControlArea.transform.DOMove(current.SouthSpaceControlTowardsSouth.transform.position, longAnim);
						SouthControlArea.transform.DOScale(current.SouthSpaceControlTowardsSouth.transform.localScale, longAnim);
						NorthControlArea.transform.DOMove(current.NorthSpaceControlTowardsSouth.transform.position, longAnim);
						NorthControlArea.transform.DOScale(current.NorthSpaceControlTowardsSouth.transform.localScale, longAnim);
					}

					// Same zone as last time: the ball does not travel. With the same possession
					// the ball circle flashes transparent and back; with a change of possession
					// the focus is moved over the short duration.
					if (latestMovedToPosition == position) {
						if (latestCalcHasPossession == calcHasPossession) {
							// dont move ball
							var samePossessionColors = TT.Search(ActionFocus, "FX_SamePlaceSamePossession", true).GetComponent<ParticleSystem>().GetComponentInChildren<ParticleSystem>().colorOverLifetime;
							samePossessionColors.color = new ParticleSystem.MinMaxGradient(ballCircleColor);
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_SAME_PLACE_SAME_POSSESSION);
							
							BallCircle.DOColor(new Color(1f,1f,1f,0f), shortAnim).OnComplete(() => {
								BallCircle.DOColor(ballCircleColor, shortAnim);
							});
						}
						else {
							var changePossessionColors = TT.Search(ActionFocus, "FX_SamePlaceChangePossession", true).GetComponent<ParticleSystem>().GetComponentInChildren<ParticleSystem>().colorOverLifetime;
							changePossessionColors.color = new ParticleSystem.MinMaxGradient(ballCircleColor);
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_SAME_PLACE_CHANGE_POSSESSION);
							BallCircle.DOColor(ballCircleColor, longAnim);
							MoveActionFocus(current, isAttackingNorth, shortAnim);
						}
					}
					else {
						BallCircle.DOColor(ballCircleColor, longAnim);

						// Rows are compared by Y to tell whether play went backwards. && binds
						// tighter than ||, so: attacking north and the row fell (e.g. Y 2 to 1),
						// or attacking south and the row rose.
						int latestY = PitchState.Position(latestMovedToPosition).Y;
						int currentY = PitchState.Position(position).Y;

						bool isBackInX = isAttackingNorth && currentY < latestY || !isAttackingNorth && currentY > latestY;

						// Animate Ball and Action
						float badge_rotation = 0f;
						bool is_rotating = true;
						// Corner zones tilt the focus ±45 degrees from its current angle; every
						// other zone snaps it to ±90 according to controlIsAttackingNorth.
						if (position == PitchState.FieldZone.NORTH_EAST || position == PitchState.FieldZone.SOUTH_WEST) {
							badge_rotation = -45f;
							is_rotating = false;
						}
						else if (position == PitchState.FieldZone.NORTH_WEST || position == PitchState.FieldZone.SOUTH_EAST) {
							badge_rotation = 45f;
							is_rotating = false;
						}

						// Checked in priority order: backward move, then wing, then centre zone,
						// then forward. A backward move into a wing still plays TO_BACK_X.
						if (isBackInX) {
							// team moved to a back field zone
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_BACK_X);
						}
						else if (isInWing) {
							// team moved to a wing zone
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_WING);
						}
						else if (position == PitchState.FieldZone.NORTH_CENTRE || position == PitchState.FieldZone.SOUTH_CENTRE) {
							// are in the goal area! that means that team are very close to score
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_DANGER);
						}
						else {
							// team moved to a front field zone
							BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.TO_FORWARD_X);
						}

						// Stored only in this branch, since in the same-zone branch it already
						// equals position.
						latestMovedToPosition = position;
						float currentCamZ = ActionFocus.transform.localRotation.eulerAngles.z;

						if (is_rotating == false) {
							ActionFocus.DOLocalRotate(new Vector3(0, 0, currentCamZ + badge_rotation), shortAnim, RotateMode.Fast);
						}
						else {
							Vector3 targetEuler = ActionFocus.transform.localEulerAngles + new Vector3(0, 0, 180);
							if (controlIsAttackingNorth) {
								targetEuler = new Vector3(0, 0, 90);
							}
							else {
								targetEuler = new Vector3(0, 0, -90);
							}
							// This path also clears the rotating flag when its tween completes.
							ActionFocus.transform.DOLocalRotate(targetEuler, shortAnim, RotateMode.Fast).OnComplete(() => {
								rotating = false;
							});
						}
						MoveActionFocus(current, isAttackingNorth, longAnim);
					}
					
					// Possession is stored in both branches so the next call can detect a change
					// of possession in the same zone.
					latestCalcHasPossession = calcHasPossession;
					// Wing zones shrink the focus to 70% over the short duration; elsewhere the
					// original scale is restored instantly.
					if (isInWing) {
						ActionFocus.DOScale(originalLocalScale * 0.7f, shortAnim);
					}
					else {
						ActionFocus.localScale = originalLocalScale;
					}

					// The callback fires 0.8 s after this block starts; it does not wait for the
					// tweens above to finish.
					DOVirtual.DelayedCall(waitForComments, () => {
						callback?.Invoke();
					});
				});
			});
		}

		/// <summary>
		/// Reads the running state from TheMatch.I rather than from a parameter. The south tech
		/// area belongs to the home team, matching the stand colours.
		/// </summary>
		private void UpdateTechAreas(bool calcIsHome) {
			TheMatchRunningState RS = TheMatch.I.RS;
			
			if (calcIsHome) {
				UpdateTechAreaText(RS.LastAdoptedFormationCalc, TechAreaSouth, TechAreaSouthText, RS.CalcLocalMatchState);
				UpdateTechAreaText(RS.LastAdoptedFormationOpp, TechAreaNorth, TechAreaNorthText, RS.OppLocalMatchState);
				TechAreaSouth.color = CalcColorForArea;
				TechAreaSouthText.color = CalcColorForStand;
				TechAreaNorth.color = OppColorForArea;
				TechAreaNorthText.color = OppColorForStand;
			}
			else {
				UpdateTechAreaText(RS.LastAdoptedFormationCalc, TechAreaNorth, TechAreaNorthText, RS.CalcLocalMatchState);
				UpdateTechAreaText(RS.LastAdoptedFormationOpp, TechAreaSouth, TechAreaSouthText, RS.OppLocalMatchState);
				TechAreaSouth.color = OppColorForArea;
				TechAreaSouthText.color = OppColorForStand;
				TechAreaNorth.color = CalcColorForArea;
				TechAreaNorthText.color = CalcColorForStand;
			}
		}

		private void UpdateTechAreaText([CanBeNull] CardType lastFormation, SpriteRenderer TechArea, TextMeshPro TechAreatext, TeamMatchState localMatchState) {
			// A last adopted formation takes precedence and shows its localized type. Otherwise
			// the label compares Karma with Chaos, and equal values show "LIMBO".
			if (lastFormation != null) {
				TechAreatext.text = I18n.T(lastFormation.Type);
				return;
			}

			if (localMatchState.Karma > localMatchState.Chaos) {
				TechAreatext.text = "KARMA";
			} else if (localMatchState.Karma < localMatchState.Chaos) {
				TechAreatext.text = "KAOS";
			}
			else {
				TechAreatext.text = "LIMBO";
			}
		}
		
		private void MoveActionFocus(FieldZoneUICOnfig current, bool towardsNorthInPossession, float duration, System.Action callback = null) {

			Vector3 pos = current.BallCenter.transform.position;
			// The focus sits half the BallCenter sprite's width to the right when the team in
			// possession heads north, and to the left otherwise. Example: width 2 gives an offset
			// of +1 or -1.
			float width = current.BallCenter.GetComponent<SpriteRenderer>().bounds.size.x;
			float xOffset = (towardsNorthInPossession ? 0.5f : -0.5f) * width;
			pos += new Vector3(xOffset, 0f, 0f);
			
			// The crowd sound starts 0.2 s into the move and fades in over half the move's
			// duration.
			DOVirtual.DelayedCall(0.2f, () => {
				DeAudioManager.FadeIn(FVManager.I().Audios.GetAudioByGroup("MATCH_CROWD_SHORT"), duration / 2, true);
			});
			
			ActionFocus.DOMove(pos, duration).OnComplete(() => {
				callback?.Invoke();
			});
		}

		public FieldZoneUICOnfig GetUIConfigForZone(PitchState.FieldZone zone) {
			FieldZoneUICOnfig result = null;
			// Scans the whole list, so if several entries share a zone the last one wins; null
			// when none match.
			foreach (var c in FieldZoneConfig) {
				if (c.Zone == zone)
					result = c;
			}

			return result;
		}

		/// <summary>
		/// Reapplies stands, tech areas, goal owners and control areas from the current running
		/// state.
		/// </summary>
		public void SwitchSides(TheMatchRunningState RS) {
			SetupColors(RS);
		}
		
		#region Rotation
		
		/// <summary>
		/// Shared by both rotation paths in UpdateFields; it is set only by the direction-flip path
		/// and cleared when either path's rotation completes.
		/// </summary>
		private bool rotating;
	
		#endregion
	}
}

/*
 * Reacts to taps on empty space by playing a vuvuzela sound, flashing an image and speeding up
 * game time for a while. Time.timeScale and DOTween.timeScale are both set to a factor that
 * depends on whether the match control buttons are interactable. A delayed call resets them, and
 * each new tap restarts that delay. RestoreScale is static and also runs on destroy, so time
 * returns to normal speed when this object goes away.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.DeInspektor.Attributes;
using TMPro;

namespace FootballDrama {
	public class VoidTapCollector : MonoBehaviour {
		[SerializeField][DeEmptyAlert(true)]
		private Image VoidTapImage;

		[SerializeField] float SpeedUpFactor;
		[SerializeField] float SpeedUpFactorDisabledButtons;

		Tween delayedCall;
		Tween fader;
		bool fadingDown;
		bool speedingUp;
		float lastSpedUpOn;

		public static VoidTapCollector I;
		void Awake(){
			if (I == null){
				I = this;
			}else{
				Debug.Log("VoidTapCollector DUPLICATED!");
				Destroy(gameObject);
			}
		}

		void Update(){
			if (FVManager.I().AutoSpeedUp){
				// With AutoSpeedUp on, a new speed-up is started whenever none is running and more
				// than 2 seconds of Time.time have passed since the last automatic one.
				if (!speedingUp && Time.time - lastSpedUpOn > 2f){
					lastSpedUpOn = Time.time;
					SpeedUp();
				}
			}
		}

		public void VoidTap(){
			if (EmulatorManagerForWorld.I.EmulatorCamera.gameObject.activeSelf){
				return;
			}
			if (MatchMessageWriter.I.MatchMessagePanel.gameObject.activeSelf){
				return;
			}

			FVAudioManager.Play("VUVUZELA", false);

			// A new flash goes to 0.3 alpha over 0.1 × factor, then back to 0 over factor. A tap
			// during the first half restarts that half instead of stacking a second flash.
			if (!fadingDown || !fader.IsActive()){
				fadingDown = true;
				fader = VoidTapImage.DOFade(0.3f, 0.1f * GetCurrentSpeedUpFactor()).OnComplete(()=>{
					VoidTapImage.DOFade(0f, GetCurrentSpeedUpFactor()).OnComplete(()=>{
						fadingDown = false;
					});
				});
			}else{
				if (fader != null){
					fader.Restart();
				}
			}
			SpeedUp();
		}

		private float GetCurrentSpeedUpFactor()
		{
			return
				MatchUIButtonsManager.I.Control.interactable 
				? SpeedUpFactor 
				: SpeedUpFactorDisabledButtons;
		}

		public void SpeedUp(){
			if (EmulatorManagerForWorld.I.EmulatorCamera.gameObject.activeSelf){
				return;
			}
			if (MatchMessageWriter.I.MatchMessagePanel.gameObject.activeSelf){
				return;
			}

			if (!speedingUp){
				speedingUp = true;
				Time.timeScale = GetCurrentSpeedUpFactor();
				DOTween.timeScale = GetCurrentSpeedUpFactor();
				// The reset delay grows with the factor: for example, a factor of 3 gives 2 × 3 =
				// 6. Another SpeedUp call while sped up restarts this delay rather than changing
				// the scale again.
				delayedCall = DOVirtual.DelayedCall(2f * GetCurrentSpeedUpFactor(), ()=>{RestoreScale();});
			}else{
				if (delayedCall != null){
					delayedCall.Restart();
				}
			}
		}

		public static void RestoreScale(){
			Time.timeScale = 1f;
			DOTween.timeScale = 1f;
			if (I != null){I.speedingUp = false;}
		}

		void OnDestroy(){
			RestoreScale();
		}
	}
}

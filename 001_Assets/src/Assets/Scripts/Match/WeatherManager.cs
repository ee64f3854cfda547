/*
 * Turns the pitch's weather and night effects on and off. CreateWeather first switches every
 * effect off, then enables the objects for the given weather. It also shows the night overlay with
 * its animator disabled. PlayNightModeAnim later enables that animator and restarts the night
 * animation after a delay. Awake clears all effects too, so the scene starts with none active.
 */
using DG.DeInspektor.Attributes;
using DG.DeExtensions;
using DG.DeAudio;
using DG.Debugging;
using UnityEngine;
using DG.Tweening;
using OL;

namespace FootballDrama
{
	public class WeatherManager : MonoBehaviour
	{
		public static WeatherManager I;


		[DeEmptyAlert]
		[SerializeField] ParticleSystem SnowParticles;
		[DeEmptyAlert]
		[SerializeField] SpriteRenderer SnowCover;
		[DeEmptyAlert]
		[SerializeField] Animator FogEffect;
		[DeEmptyAlert]
		[SerializeField] ParticleSystem RainParticles;
		[DeEmptyAlert]
		[SerializeField] Animator RainRipples;
		[DeEmptyAlert]
		[SerializeField] SpriteRenderer RainCover;
		[DeEmptyAlert]
		[SerializeField] SpriteRenderer RainCoverBold;
		[DeEmptyAlert]
		[SerializeField] Transform NightMode;


		void Awake()
		{
			if (I == null)
			{
				I = this;
			}
			else
			{
				Debug.Log("WeatherManager DUPLICATED!");
				Destroy(gameObject);
				// Returning here keeps a duplicate from touching the effect objects that belong to
				// the surviving instance.
				return;
			}
			TurnOffAllSpecialWeather();
		}


		public void CreateWeather(TheMatchRunningState.Weather currentWeather, bool isNight)
		{

			TurnOffAllSpecialWeather();

			// Weather values without a case leave every effect off.
			switch (currentWeather)
			{
				case TheMatchRunningState.Weather.FOGGY:

					FogEffect.gameObject.SetActive(true);
					break;
				case TheMatchRunningState.Weather.RAINY:

					// main is a module handle on the particle system, so setting maxParticles
					// through the local copy changes the system itself. Rain caps at 200 particles
					// and storm at 1500.
					var mainCR = RainParticles.main;
					mainCR.maxParticles = 200;

					RainParticles.gameObject.SetActive(true);

					RainRipples.gameObject.SetActive(true);

					RainCover.gameObject.SetActive(true);
					break;
				case TheMatchRunningState.Weather.STORM:

					var mainST = RainParticles.main;
					mainST.maxParticles = 1500;

					RainParticles.gameObject.SetActive(true);

					RainRipples.gameObject.SetActive(true);

					RainCover.gameObject.SetActive(true);

					RainCoverBold.SetAlpha(0f);
					RainCoverBold.gameObject.SetActive(true);
					// The bold cover starts invisible and fades between 0 and 1 alpha over 5 s,
					// back and forth with no end. The loop runs until TurnOffAllSpecialWeather
					// kills tweens on this renderer.
					RainCoverBold.DOFade(1f, 5f).SetLoops(-1, LoopType.Yoyo);
					break;
				case TheMatchRunningState.Weather.SNOWING:
					SnowParticles.gameObject.SetActive(true);

					SnowCover.gameObject.SetActive(true);
					break;
			}

			if (isNight)
			{
				NightMode.gameObject.SetActive(true);
				NightMode.GetComponent<Animator>().enabled = false;
			}
			else
			{
				NightMode.gameObject.SetActive(false);
			}
		}

		bool playingNight;
		public void PlayNightModeAnim(float delayTime)
		{
			// playingNight ignores repeat calls until the delayed restart has run.
			if (playingNight)
				return;

			playingNight = true;

			NightMode.GetComponent<Animator>().enabled = true;

			DOVirtual.DelayedCall(delayTime, () =>
			{
				// Normalized time 0 restarts the NightMode state from its beginning, and layer -1
				// lets the animator find that state on any layer.
				NightMode.GetComponent<Animator>().Play("NightMode", -1, 0f);
				playingNight = false;
			});
		}


		void TurnOffAllSpecialWeather()
		{
			SnowParticles.gameObject.SetActive(false);

			SnowCover.gameObject.SetActive(false);

			FogEffect.gameObject.SetActive(false);

			RainParticles.gameObject.SetActive(false);

			RainRipples.gameObject.SetActive(false);

			RainCover.gameObject.SetActive(false);
			RainCoverBold.gameObject.SetActive(false);
			// Killing the pulse before the next CreateWeather keeps storm loops from stacking on
			// the same renderer.
			DOTween.Kill(RainCoverBold);

			NightMode.gameObject.SetActive(false);
		}
	}
}

namespace FootballDrama {
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	#pragma warning disable 618
	using Steamworks;
	using DG.Debugging;
	using DG.DeInspektor.Attributes;
	using DG.Tweening;
	using UnityEngine;

	/// <summary>
	/// Pairs a Steam achievement API name with its unlocked flag, which
	/// SteamUserStats.GetAchievement writes through an out argument.
	/// </summary>
	public class Achievement {
		public string AchievementID;
		public bool Achieved;

		public Achievement (string achievementID) {
			this.AchievementID = achievementID;
			this.Achieved = false;
		}
	}

	public class AchievementManager : MonoBehaviour {
		/// <summary>
		/// Most recently requested id; it becomes the selected part of the address and the popup
		/// candidate.
		/// </summary>
		private static string latestAchievement = null;
		private static string AchievementsURL = "https://www.studio.example/achievements/footballDrama/";
		private static List<string> Achieved = new List<string>();

		/// <summary>
		/// Every API name queried from Steam; a failed query for one is only logged.
		/// </summary>
		private Achievement[] Achievements = {
			new Achievement("MyFirstGoal"),
			new Achievement("TheirFirstGoal"),
			new Achievement("WonFirstMatch"),
			new Achievement("TheCat"),
			new Achievement("ThePresident"),
			new Achievement("HandShake"),
			new Achievement("Journalists"),

			new Achievement("Splatter"),
			new Achievement("WhatIsFootball"),
			new Achievement("WonTheChampionship"),

			new Achievement("Pasolini"),
			new Achievement("IChing"),
			new Achievement("EnrollingTed"),
		};
		private CGameID m_GameID;
		protected Callback<UserAchievementStored_t> m_UserAchievementStored;
		public static AchievementManager I;

		/// <summary>
		/// Keeps the first instance in I; any later one destroys its whole GameObject.
		/// </summary>
		void Awake() {
			if (I == null) {
				I = this;
			} else {
				Destroy(gameObject);
			}
		}

		// Use this for initialization
		void Start() {
			Setup();
		}
		private void Setup() {
			StartCoroutine(DoSetup());
		}
		private IEnumerator DoSetup() {
			Delogger.Log("DoSetup", "Start");
			yield return new WaitForSeconds(0.01f);
			try {
				// Without Steam nothing is read and LatestAchievementURL is not set; exceptions
				// are logged, not rethrown.
				if(SteamManager.Initialized) {
					Delogger.Log("SteamManager", "initialized");
					m_GameID = new CGameID(SteamUtils.GetAppID());
					m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
					CheckAchievements();
					// Unless an unlock was already requested, latestAchievement is null here, so
					// no selected part is added and no popup plays.
					OuterCanvasesManager.LatestAchievementURL = BuildAndDrawAchievement();
				}
				else {
					Delogger.Log("SteamManager", "NOT initialized!");
				}
			}
			catch (System.Exception exception) {
				Delogger.Log("DoSetup", exception);
			}
		}
		private void CheckAchievements() {

			foreach (var achievement in Achievements) {
				var success = SteamUserStats.GetAchievement(achievement.AchievementID.ToString(), out achievement.Achieved);

				if (success) {
					string name = SteamUserStats.GetAchievementDisplayAttribute(achievement.AchievementID, "name");
					string desc = SteamUserStats.GetAchievementDisplayAttribute(achievement.AchievementID, "desc");

					if (achievement.Achieved) {
						//Unlock the achievment
						Achieved.Add(achievement.AchievementID);
						Delogger.Log("CheckAchievements", string.Format("Achievement ID: {0} Name: {1} Unlocked: {2}", achievement.AchievementID, name, achievement.Achieved));
					}
				}
				else {
					Delogger.Log("SteamManager", "SteamUserStats.GetAchievement failed for Achievement " + achievement.AchievementID + "\nIs it registered in the Steam Partner site?");
				}
			}
		}
		/// <summary>
		/// Re-queries Steam for each achievement, refreshing the flags, and returns the unlocked
		/// ids in array order.
		/// </summary>
		private List<string> GetAchievementIds() {
			var list = new List<string>();
			foreach (var achievement in this.Achievements) {
				SteamUserStats.GetAchievement(achievement.AchievementID.ToString(), out achievement.Achieved);
				if (achievement.Achieved) {
					list.Add(achievement.AchievementID);
				}
			}
			return list;
		}

		public void UnlockAchievement(string achievementId) {
			if(Achieved != null && !Achieved.Contains(achievementId)){
				StartCoroutine(DoUnlockAchievement(achievementId));
			}
		}
		private IEnumerator DoUnlockAchievement(string achievementId) {
			Delogger.Log("DoUnlockAchievement", "START " + achievementId);
			// Set before the wait so BuildAndDrawAchievement treats this id as selected.
			latestAchievement = achievementId;
			yield return new WaitForSeconds(0.01f);
			try {
				SteamUserStats.SetAchievement(achievementId);
				// Completion arrives later through OnAchievementStored.
				SteamUserStats.StoreStats();
				OuterCanvasesManager.LatestAchievementURL = BuildAndDrawAchievement();
			}
			catch (System.Exception exception) {
				Delogger.Log("DoUnlockAchievement", exception);
			}
		}
		private string BuildAndDrawAchievement() {
			// With MyFirstGoal and HandShake unlocked and HandShake requested, the query part
			// becomes ?active=MyFirstGoal,HandShake&selected=HandShake.
			var active = string.Join(",", GetAchievementIds());
			string achievementUrl = AchievementsURL + "?active=" + active 
				+ (string.IsNullOrEmpty(latestAchievement) ? "" : "&selected=" + latestAchievement);


			// Plays only for an id not yet in Achieved; adding it afterwards keeps a later rebuild
			// from replaying it.
			if (!string.IsNullOrEmpty(latestAchievement) && Achieved != null && !Achieved.Contains(latestAchievement)) {
				// PLAY FEEDBACK ANIMATION
				OuterCanvasesManager.I.InDepthContainer.gameObject.SetActive(true);
				var name = SteamUserStats.GetAchievementDisplayAttribute(latestAchievement, "name");
				var desc = SteamUserStats.GetAchievementDisplayAttribute(latestAchievement, "desc");
				var thumb = OuterCanvasesManager.I.AchievementConfig.GetSpriteForAchievement (latestAchievement);
				OuterCanvasesManager.I.InDepthTitle.text = name;
				OuterCanvasesManager.I.InDepthDesc.text = desc;
				OuterCanvasesManager.I.InDepthImage.overrideSprite = thumb;
				// FEEDBACK FX
				OuterCanvasesManager.I.ImageFX.Play();
				// Punches the thumbnail scale by 0.3 on x and y over 2 seconds, 2 vibrations, 0.6
				// elasticity.
				OuterCanvasesManager.I.InDepthImage.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 2f, 2, 0.6f);
				Achieved.Add(latestAchievement);
			}
			return achievementUrl;
		}


		public void OnAchievementStored(UserAchievementStored_t pCallback) {
			//Ensure that the only achievments this applies to are for this game!
			if ((ulong)this.m_GameID == pCallback.m_nGameID) {
				// Zero max progress is logged as an unlock, anything else as progress.
				if (pCallback.m_nMaxProgress == 0) {
					Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
				}
				else {
					Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
				}
			}
		}

		#region DEBUG
		[DeMethodButton("ResetAchievements", 0)]
		public void ResetAchievements() {
			// Passing true also resets achievements; Achieved is cleared only on success, so ids
			// can be unlocked and shown again.
			var success = SteamUserStats.ResetAllStats(true);
			if (success) {
				Achieved.Clear();
			}
		}
		#endregion
	}
}

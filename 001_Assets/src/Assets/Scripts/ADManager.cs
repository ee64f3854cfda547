/*
 * Unity component exposing three public ad calls, Video, ShowBanner and InsVideo; each only logs
 * its own name through Delogger under the ADManager tag.
 */
using DG.Debugging;
using UnityEngine;

namespace FootballDrama {
	
	public class ADManager : MonoBehaviour {
		void Start() {
		}

		public void Video() {
			Delogger.Log("ADManager", "Video");
		}
		// -----------------------------------------------------------
		public void ShowBanner() {
			Delogger.Log("ADManager", "ShowBanner");
		}
		public void InsVideo() {
			Delogger.Log("ADManager", "InsVideo");
		}
	}
}

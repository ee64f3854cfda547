/*
 * A scene component whose Unity Start and Update hooks are empty, so it adds no per-frame
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using Rewired.UI;
using InputManager;

namespace FootballDrama
{
	public class IntroSceneController : MonoBehaviour
	{
		private EventSystem system;

		void Start()
		{
		}

		void Update()
		{
		}
	}
}

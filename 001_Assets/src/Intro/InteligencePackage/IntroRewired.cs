/*
 * Empty component: Start and Update both do nothing.
 */
using FootballDrama;
using InputManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class IntroRewired : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

/*
 * A MonoBehaviour exposing three labelled methods (state cloning, card scores, standing quality)
 * as DeMethodButton inspector buttons.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{
    public class ChampionshipTester : MonoBehaviour
    {
        [DeMethodButton("Test Cloning")]
        public void TestStateCloning()
        {
        }

        [DeMethodButton("Card scores")]
        public void TestCardScores()
        {
        }

        [DeMethodButton("Standing Quality")]
        public void TestStandingQualityManager()
        {
        }
    }
}

using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class BallAnimationManager : MonoBehaviour
    {
        public enum AnimationState
        {
            /// <summary>
            /// The values map to integers in declaration order, from NONE = 0 to
            /// TO_SAME_PLACE_SAME_POSSESSION = 12. Reordering them changes the numbers the animator
            /// receives.
            /// </summary>
            NONE,  
            TO_WING,
            TO_DANGER,
            BACK_TO_WING,
            TO_BACK_X,
            TO_SAME_PLACE_CHANGE_POSSESSION,
            PICK_SHOT,
            PICK_SIDE_ATTACK,
            PICK_FREE_KICK,
            PICK_PENALTY,
            CHOOSE_MANOUVRE,
            TO_FORWARD_X,
            TO_SAME_PLACE_SAME_POSSESSION
        }

        [DeEmptyAlert(true)] 
        [SerializeField]
        public Animator BallAnimator;
        
        public static BallAnimationManager I;

        private void Awake()
        {
            if (I == null)
            {
                I = this;
            }
            else
            {
                Debug.Log("BallAnimationManager duplicated instance");
                Destroy(gameObject);
            }
        }

        public void SetAnimationTo(AnimationState newState)
        {
            // For example, PICK_SHOT sets the parameter to 6.
            BallAnimator.SetInteger("GamePlayState", (int)newState);
        }
    }
}

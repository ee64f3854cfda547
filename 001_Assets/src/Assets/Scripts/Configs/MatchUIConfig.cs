using UnityEngine;
using DG.DeInspektor.Attributes;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

namespace FootballDrama
{
    public class MatchUIConfig : MonoBehaviour
    {
        [DeHeader("Global UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 
        [DeEmptyAlert]
        public RectTransform DeckPanel;

        [DeEmptyAlert]
        public CanvasGroup MatchPanel;

        [DeEmptyAlert]
        public CanvasGroup MatchInfoPanel;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoTitle;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoTitleWeek;

        [DeEmptyAlert]
        public TextMeshProUGUI CoverTitleWeek;

        [DeEmptyAlert]
        public CanvasGroup CoverIntro;

        [DeEmptyAlert]
        public TextMeshProUGUI AtWeek;

        [DeEmptyAlert]
        public TextMeshProUGUI CoverCoachState;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoText;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoTextHDHome;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoTextHDVisitors;

        [DeEmptyAlert]
        public CanvasGroup InfoOK;

        [DeEmptyAlert]
        public TextMeshProUGUI InfoOKText;

        [DeEmptyAlert]
        public Image IntroHome;

        [DeEmptyAlert]
        public Image IntroVisitors;
        
        [DeEmptyAlert]
        public Image IntroHomePin;
        
        [DeEmptyAlert]
        public Image IntroVisitorsPin;

        [DeEmptyAlert]
        public CanvasGroup OpenClosePanel;

        [DeHeader("Opponent", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 
        [DeEmptyAlert]
        public CanvasGroup OpponentPanel;

        [DeEmptyAlert]
        public TextMeshProUGUI OpponentTeam;

        [DeEmptyAlert]
        public Image OpponentBadge;

        [DeEmptyAlert]
        public Image OpponentBadgeHasControl;

        [DeEmptyAlert]
        public TextMeshProUGUI PressureFeedbackOpponent;

        [DeEmptyAlert]
        public Image PressureLevelOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI FocusFeedbackOpponent;

        [DeEmptyAlert]
        public Image FocusLevelOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI SurpriseFeedbackOpponent;

        [DeEmptyAlert]
        public Image SurpriseLevelOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackStrainLabelOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackStrainOpponent;

        [DeEmptyAlert]
        public Image FlashFeedbackStrainBackgroundOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackPowerLabelOpponent;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackPowerOpponent;

        [DeEmptyAlert]
        public Image FlashFeedbackPowerBackgroundOpponent;

        [DeHeader("Info", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 
        [DeEmptyAlert]
        public TextMeshProUGUI TopScore;

        public TextMeshProUGUI TopCodeCalc;
        public TextMeshProUGUI TopScoreCalc;
        public TextMeshProUGUI TopCodeOth;
        public TextMeshProUGUI TopScoreOth;
        public TextMeshProUGUI TopScoreSeparator;
        
        [DeEmptyAlert]
        public TextMeshProUGUI TopTime;
        
        [DeEmptyAlert]
        public TextMeshProUGUI InfoPitchText;
        
        [DeEmptyAlert]
        public Image CommentersInfoTip1;
        
        [DeEmptyAlert]
        public Image CommentersInfoTip2;
        
        [DeEmptyAlert]
        public Image CommentingCover;
        
        [DeEmptyAlert]
        public Image CommentingBackground;
        
        [DeEmptyAlert]
        public TextMeshProUGUI SecondHalfWarning;

        [DeHeader("Calcester", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 
        [DeEmptyAlert]
        public CanvasGroup CalcPanel;
        
        [DeEmptyAlert]
        public TextMeshProUGUI CalcTeam;

        [DeEmptyAlert]
        public Image CalcBadge;

        [DeEmptyAlert]
        public Image CalcBadgeHasControl;

        [DeEmptyAlert]
        public TextMeshProUGUI PressureFeedbackCalc;

        [DeEmptyAlert]
        public Image PressureLevelCalc;

        [DeEmptyAlert]
        public TextMeshProUGUI FocusFeedbackCalc;

        [DeEmptyAlert]
        public Image FocusLevelCalc;

        [DeEmptyAlert]
        public TextMeshProUGUI SurpriseFeedbackCalc;

        [DeEmptyAlert]
        public Image SurpriseLevelCalc;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackStrainLabelCalc;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackStrainCalc;

        [DeEmptyAlert]
        public Image FlashFeedbackStrainBackgroundCalc;
        
        [DeEmptyAlert]
        public Image FlashFeedbackStrainBackgroundCalcGlow;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackPowerLabelCalc;

        [DeEmptyAlert]
        public TextMeshProUGUI FlashFeedbackPowerCalc;

        [DeEmptyAlert]
        public Image FlashFeedbackPowerBackgroundCalc;

        [DeEmptyAlert]
        public Sprite CardPlayed;
        
        [DeEmptyAlert]
        public Sprite CardFailed;
        
        [DeEmptyAlert]
        public Sprite CardSuccessfull;
        
        [DeEmptyAlert]
        public List<Image> CalcCards;
        
        [DeHeader("Match top message", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 

        [DeEmptyAlert]
        public SpriteRenderer MainCommenterImage;
       
        [DeEmptyAlert]
        public Animator MainCommenterAnimator;
       
        [DeEmptyAlert]
        public SpriteRenderer ColourCommenterImage;
       
        [DeEmptyAlert]
        public Animator ColourCommenterAnimator;
        
        [DeHeader("Commentator message", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 

        [DeEmptyAlert]
        public SpriteRenderer CommentatorMessagePanel;
        
        [DeEmptyAlert]
        public TextMeshPro CommentatorMessage;

        [DeHeader("Match bottom message", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)] 
        [DeEmptyAlert]
        public Transform BottomCommenters;

        [DeEmptyAlert] 
        public Animator BottomMainCommenterAnimator;

        [DeEmptyAlert]
        public CanvasGroup EmulatorCover;
    }
}

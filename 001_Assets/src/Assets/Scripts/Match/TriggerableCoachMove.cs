namespace FootballDrama
{
    /// <summary>A card the coach played: its effect is decided when it comes due, a few minutes after the order.</summary>
    public class TriggerableCoachMove
    {
        public const int MinutesToTrigger = 5;

        public int GaveOrderAtMinute;
        public CardType Card;
        public bool IsHome;

        public bool IsDue(TheMatchRunningState RS)
        {
            return RS.PlayMinute() - GaveOrderAtMinute >= MinutesToTrigger || RS.PlayMinute() < GaveOrderAtMinute;
        }
    }
}

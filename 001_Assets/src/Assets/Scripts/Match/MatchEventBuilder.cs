using DG.Debugging;

namespace FootballDrama
{
    public static class MatchEventBuilder
    {
        /// <summary>Stamps the event with the minute of play and puts it in the current action's display queue.</summary>
        public static void MakeEventHappenAndAddToDisplayQueue(MatchEvent me, TheMatchRunningState RS)
        {
            me.HappenedAtMinute = RS.PlayMinute();
            RS.CreateATeamsActionIfNeeded().MatchEvents.Add(me);
            Delogger.Log("MATCH_EVENT", me.HappenedAtMinute + "' " + me.HomeScore + "-" + me.VisitorsScore + " " + me.GetContent());
        }
    }
}

/*
 * Holds per-team action flags with a list of match events, and builds match log entries.
 * AddMatchLog fills a new MatchLog from its four arguments and enqueues it on TheMatch.I.RS.Logs,
 * so entries stay in call order; printed is left at its default of false.
 */
using System.Collections.Generic;

namespace FootballDrama
{
	public class ATeamsAction
	{
	    public bool ActiveOpening = false;
	    public bool SomethingSpecialHappening = false;
	    public List<MatchEvent> MatchEvents = new List<MatchEvent>();
	}

	public class MatchLog
	{
	    public bool IsMainCommenter;

	    public int MinuteOfPlay;

	    public bool IsCalcControl;

	    public string Content;

	    public bool printed;


	    public static void AddMatchLog(bool isMainCommenter, int minuteOfPlay, bool isCalcControl, string content)
	    {
	        MatchLog newLog = new MatchLog();
	        newLog.IsMainCommenter = isMainCommenter;
	        newLog.MinuteOfPlay = minuteOfPlay;
	        newLog.IsCalcControl = isCalcControl;
	        newLog.Content = content;
	        TheMatch.I.RS.Logs.Enqueue(newLog);
	    }
	}
}

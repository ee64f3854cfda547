/*
 * Builds and tracks a double round-robin season centred on Calchester_Assembled. Setup10Teams or
 * SetupRandom produce the schedule through GenerateFixtures, with one inner list per week and one
 * home/visitors array per match. The week methods read that schedule back from
 * FVManager.I().AllFixtures. Results live in the shared grid FVManager.I().PlayedMatches, indexed
 * by week and slot: AddToChampionshipWeek rebuilds it whole, FillUpThisWeekMatches fills only the
 * current week, and CurrentStandings ranks whatever non-null cells exist. The static
 * lastAtWeekSeen ties FillUpThisWeekMatches to one week and is reset by Setup10Teams.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Debugging;
using OL;

namespace FootballDrama
{
    public static class ChampionshipGenerator
    {
        /// <summary>
        /// Moves the week by add (a negative add goes back) and rebuilds the whole grid up to it.
        /// Earlier results, including a real match stored by FillUpThisWeekMatches, are rolled
        /// again rather than kept.
        /// </summary>
        public static void AddToChampionshipWeek(int add)
        {
            var fvm = FVManager.I();
            var newWeek = fvm.AtChampionshipWeek + add;
            fvm.PlayedMatches = GeneratePlayedMatches(newWeek, fvm.AllFixtures);
            fvm.AtChampionshipWeek = newWeek;
        }

        /// <summary>
        /// Takes ten clubs after TT.Shuffle and puts Calchester_Assembled in tenth place when it is
        /// missing; GetRange(0, 10) throws if the enum has fewer than ten values. Unlike
        /// Setup10Teams, it leaves LeagueTeams and lastAtWeekSeen untouched.
        /// </summary>
        public static List<List<ClubInstance.ClubName[]>> SetupRandom()
        {
            var listTeamConfig = System.Enum.GetValues(typeof(ClubInstance.ClubName)).Cast<ClubInstance.ClubName>().ToList();
            TT.Shuffle(listTeamConfig);
            var subTeamConfig = listTeamConfig.GetRange(0, 10);
            if (!subTeamConfig.Contains(ClubInstance.ClubName.Calchester_Assembled))
            {
                subTeamConfig = listTeamConfig.GetRange(0, 9);
                subTeamConfig.Add(ClubInstance.ClubName.Calchester_Assembled);
            }
            return GenerateFixtures(subTeamConfig);
        }

        public static List<List<ClubInstance.ClubName[]>> Setup10Teams()
        {
            // Resetting to -1 lets FillUpThisWeekMatches run again for the new season; LeagueTeams
            // also feeds the zeroed table that CurrentStandings shows before any match.
            lastAtWeekSeen = -1;
            FVManager.I().LeagueTeams = new List<ClubInstance.ClubName>();
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Calchester_Assembled);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Barcina_Carthaginiensis);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Chickens_from_the_Galaxy);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Pediludium_Senectutis);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.FC_Bollywood); 
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Paris_Ta_Gueule_PTG);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.London_Pensioners);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Blunted_Weapons);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Abu_Dhabi_Reserve);
            FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Volscinone_FC);
            TT.Shuffle(FVManager.I().LeagueTeams); 
            
            return GenerateFixtures(FVManager.I().LeagueTeams);
        }

        public static List<List<ClubInstance.ClubName[]>> GenerateFixtures(List<ClubInstance.ClubName> listTeamConfig)
        {
            // Works on a copy so the caller's list keeps its order, then puts Calchester_Assembled
            // at index 0 as the fixed team of the circle method. If it was absent, Remove does
            // nothing and Insert adds it, so the league grows by one.
            var listTeamConfigShuffled = new List<ClubInstance.ClubName>(listTeamConfig);
            TT.Shuffle(listTeamConfigShuffled);
            listTeamConfigShuffled.Remove(ClubInstance.ClubName.Calchester_Assembled);
            listTeamConfigShuffled.Insert(0, ClubInstance.ClubName.Calchester_Assembled);
            var listGiornate = new List<List<ClubInstance.ClubName[]>>();
            int totalOpponents = listTeamConfigShuffled.Count - 1;
            int midPoint = listTeamConfigShuffled.Count / 2;
            // The ring holds every team except index 0. With ten teams it is indices 5..9 followed
            // by 4, 3, 2, 1, nine slots in all; totalOpponents gives 9 rounds and midPoint gives 5
            // matches per round.
            var ring = new List<ClubInstance.ClubName>();
            ring.AddRange(listTeamConfigShuffled.Skip(midPoint).Take(midPoint));
            ring.AddRange(listTeamConfigShuffled.Skip(1).Take(midPoint - 1).ToArray().Reverse());
            int ringSize = ring.Count;
            for (int round = 0; round < totalOpponents; round++)
            {
                var giornata = new List<ClubInstance.ClubName[]>();
                // The fixed team meets ring[round % ringSize], so it meets each ring team once per
                // half, hosting on even rounds and visiting on odd ones.
                int teamIdx = round % ringSize;
                if (!TT.IsEven(round))
                {
                    giornata.Add(new []{ring[teamIdx], listTeamConfigShuffled[0]});
                }else
                {
                    giornata.Add(new[] { listTeamConfigShuffled[0], ring[teamIdx] });
                }
                    // The other pairs sit at offsets +idx and -idx from that slot. With ten teams,
                    // round 0 pairs ring[1] with ring[8] and ring[4] with ring[5], using every
                    // slot but 0, so each team plays once per round. On even rounds the -idx team
                    // is listed first and hosts.
                    for (int idx = 1; idx < midPoint; idx++)
                {
                    int firstTeamIdx = (round + idx) % ringSize;
                    int secondTeamIdx = (round + ringSize - idx) % ringSize;
                    if (TT.IsEven(round))
                    {
                        secondTeamIdx = (round + idx) % ringSize;
                        firstTeamIdx = (round + ringSize - idx) % ringSize;
                    }
                    giornata.Add(new[] { ring[firstTeamIdx], ring[secondTeamIdx] });
                }
                // GeneratePlayedMatches and FillUpThisWeekMatches store each result at its
                // position in this list, so grid columns follow the order left here.
                TT.Shuffle(giornata);
                listGiornate.Add(giornata);
            }
            //Inverse Fixtures
            foreach (var arrArrTeamsRound in new List<List<ClubInstance.ClubName[]>>(listGiornate))
            {
                var arrTeamsRound = new List<ClubInstance.ClubName[]>();
                foreach (var teams in arrArrTeamsRound)
                {
                    arrTeamsRound.Add(new[] { teams[1], teams[0] });
                }
                listGiornate.Add(arrTeamsRound);
            }
            return listGiornate;
        }

        /// <summary>
        /// The grid is sized rounds by the match count of round 0, which assumes every round is
        /// that long; an empty allFixtures throws on allFixtures[0]. Rows from upToWeek onward stay
        /// null, and CurrentStandings skips them as unplayed.
        /// </summary>
        public static Match[,] GeneratePlayedMatches(int upToWeek, List<List<ClubInstance.ClubName[]>> allFixtures)
        {
            var playedMatches = new Match[allFixtures.Count, allFixtures[0].Count];
            int week = 0;
            foreach (var round in allFixtures)
            {
                int matchInWeek = 0;
                foreach (var match in round)
                {
                    var played = new Match();
                    played.HomeID = match[0];
                    played.VisitorsID = match[1];
                    bool result_forced = false;
                    var fvm = FVManager.I();
                    // Only Calchester's match in row upToWeek - 1 can be forced, by
                    // fvm.DialogueJumpMatch. JUMP_WINNING gives Calchester a 2-0 win on either
                    // side and adds 3 to fvm.Rocco.WalletFromNotLosses. JUMP_LOSING gives a 0-2
                    // defeat with no wallet change, and any other value falls through to a random
                    // score.
                    if (played.HomeID == ClubInstance.ClubName.Calchester_Assembled && week == upToWeek - 1)
                    {
                        if (fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING)
                        {
                            played.HomeScore = 2;
                            played.VisitorsScore = 0;
                            result_forced = true;
                            fvm.Rocco.WalletFromNotLosses += 3;
                        }
                        else if(fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING)
                        {
                            played.HomeScore = 0;
                            played.VisitorsScore = 2;
                            result_forced = true;
                        }
                    }
                    else if (played.VisitorsID == ClubInstance.ClubName.Calchester_Assembled && week == upToWeek - 1)
                    {
                        if (fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING)
                        {
                            played.HomeScore = 0;
                            played.VisitorsScore = 2; 
                            result_forced = true;
                            fvm.Rocco.WalletFromNotLosses += 3;
                        }
                        else if (fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING)
                        {
                            played.HomeScore = 2;
                            played.VisitorsScore = 0;
                            result_forced = true;
                        }
                    }
					
                    // The integer Random.Range excludes its maximum, so each side gets 0 to 3
                    // goals.
                    if (!result_forced)
                    {	
                        //Making all result possible in the same proportion
                        played.HomeScore = UnityEngine.Random.Range(0, 4);
                        played.VisitorsScore = UnityEngine.Random.Range(0, 4);
                    }

                    playedMatches[week, matchInWeek] = played;
                    matchInWeek++;
                }
                week++;
                // The check comes after the increment: upToWeek 3 fills rows 0, 1 and 2, while
                // upToWeek 0 or less never matches and every round is filled.
                if (week == upToWeek) break;
            }
            return playedMatches;
        }


        static int lastAtWeekSeen = -1;
        /// <summary>
        /// Repeat calls in the same week return early, so the random scores are not re-rolled.
        /// Right after a reset, AtChampionshipWeek 0 gives weekIdx -1, which equals lastAtWeekSeen,
        /// so nothing is read.
        /// </summary>
        public static void FillUpThisWeekMatches()
        {
            var weekIdx = FVManager.I().AtChampionshipWeek - 1;
            
            if(weekIdx == lastAtWeekSeen) return;

            lastAtWeekSeen = weekIdx;
            var round = FVManager.I().AllFixtures[weekIdx];
            var calcMatch = FVManager.I().LatestCompletedCalcMatch;
            int indMatchInWeek = 0;
            foreach (var match in round)
            {
                // A non-null completed Calchester match is stored as that same object in
                // Calchester's slot. With none, its game is rolled like the rest.
                if (calcMatch != null)
                {
                    if (match[0] == ClubInstance.ClubName.Calchester_Assembled || match[1] == ClubInstance.ClubName.Calchester_Assembled)
                    {
                        FVManager.I().PlayedMatches[weekIdx, indMatchInWeek] = calcMatch;
                        indMatchInWeek++;
                        continue;
                    }
                }
                var played = new Match();
                played.HomeID = match[0];
                played.VisitorsID = match[1];
                played.HomeScore = UnityEngine.Random.Range(0, 4);
                played.VisitorsScore = UnityEngine.Random.Range(0, 4);
                FVManager.I().PlayedMatches[weekIdx, indMatchInWeek] = played;
                indMatchInWeek++;
            }
        }

        /// <summary>
        /// Recomputes the table on every call from all non-null cells of PlayedMatches, week by
        /// week. A club gets a row only once it has a non-null match.
        /// </summary>
        public static List<Standing> CurrentStandings()
        {
            var result = new List<Standing>();
            var matches = FVManager.I().PlayedMatches;
            int lastWeek = matches.GetUpperBound(0);
            int lastMatchInWeek = matches.GetUpperBound(1);
            for (int week = matches.GetLowerBound(0); week <= lastWeek; week++)
            {
                for (int matchInWeek = matches.GetLowerBound(1); matchInWeek <= lastMatchInWeek; matchInWeek++)
                {
                    Match match = matches[week, matchInWeek];
                    if(match == null) { Delogger.Log("STANDING", "not played"); continue; }
                    Standing home = null;
                    Standing visitors = null;
                    foreach (var standing in result)
                    {
                        if (standing.Name == match.HomeID) home = standing;
                        if (standing.Name == match.VisitorsID) visitors = standing;
                    }
                    if (home == null)
                    {
                        home = new Standing();
                        home.Name = match.HomeID;
                        result.Add(home);
                    }
                    if (visitors == null)
                    {
                        visitors = new Standing();
                        visitors.Name = match.VisitorsID;
                        result.Add(visitors);
                    }
                    home.GamesPlayed++;
                    visitors.GamesPlayed++;
                    home.GoalsScored += match.HomeScore;
                    home.GoalsConceded += match.VisitorsScore;
                    visitors.GoalsScored += match.VisitorsScore;
                    visitors.GoalsConceded += match.HomeScore;
                    // A win is worth 3, a draw 1 and a loss 0. GamesPlayed is already incremented,
                    // so a value below 5 means one of the club's first four games: the fourth game
                    // (4) counts and the fifth (5) does not.
                    if (match.HomeScore > match.VisitorsScore)
                    {
                        home.Won++;
                        visitors.Lost++;
                        home.Points += 3;
                        if (home.GamesPlayed < 5)
                        {
                            home.PointsInFirst4Games += 3;
                        }
                    }
                    else if (match.HomeScore == match.VisitorsScore)
                    {
                        home.Draw++;
                        visitors.Draw++;
                        home.Points++;
                        visitors.Points++;
                        if (home.GamesPlayed < 5)
                        {
                            home.PointsInFirst4Games++;
                        }
                        if (visitors.GamesPlayed < 5)
                        {
                            visitors.PointsInFirst4Games++;
                        }
                    }
                    else
                    {
                        home.Lost++;
                        visitors.Won++;
                        visitors.Points += 3;
                        if (visitors.GamesPlayed < 5)
                        {
                            visitors.PointsInFirst4Games += 3;
                        }
                    }
                }
            }
            // With no match played, every LeagueTeams club gets a zeroed row and the rows are
            // sorted by enum name. ClubInstance.ClubInstances must hold each ID, or the lookup
            // throws.
            if (result.Count == 0)
            {
                foreach (var ID in FVManager.I().LeagueTeams)
                {
                    var cl = ClubInstance.ClubInstances[ID];
                    var standing = new Standing();
                    standing.Name = cl.ID;
                    standing.Won = 0;
                    standing.Lost = 0;
                    standing.Draw = 0;
                    standing.Points = 0;
                    standing.GamesPlayed = 0;
                    standing.PointsInFirst4Games = 0;
                    standing.GoalsScored = 0;
                    standing.GoalsConceded = 0;
                    result.Add(standing);
                }
                result.Sort(delegate(Standing a, Standing b)
                {
                    return a.Name.ToString().CompareTo(b.Name.ToString());
                });
            } 
            else 
            {
                // Sorts by points descending, then goal difference descending; 10 pts with +3
                // ranks above 10 pts with +1. List.Sort is unstable, so clubs level on both can
                // come out in either order, and they still get different positions below.
                result.Sort(
                    delegate (Standing a, Standing b)
                    {
                        if (a.Points != b.Points)
                        {
                            return b.Points.CompareTo(a.Points);
                        }
                        return (b.GoalsScored - b.GoalsConceded).CompareTo(a.GoalsScored - a.GoalsConceded);
                    });
            }
            var posCounter = 1;
            foreach (var standing in result)
            {
                standing.Position = posCounter;
                posCounter++;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the whole table on each call. Returns null when the club has no row, as when it
        /// has not played yet while others have.
        /// </summary>
        public static Standing CurrentStandingOf(ClubInstance.ClubName club)
        {
            foreach (var standing in CurrentStandings())
            {
                if (standing.Name == club) return standing;
            }
            return null;
        }

        public class Standing
        {
            public ClubInstance.ClubName Name;
            public int Won;
            public int Draw;
            public int Lost;
            public int Points;
            public int GamesPlayed;
            public int PointsInFirst4Games;
            public int GoalsScored;
            public int GoalsConceded;
            public int Position; // 1 based
        }
    }
}

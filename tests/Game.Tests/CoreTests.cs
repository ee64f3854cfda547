/*
 * Exercises the football game's core with xUnit. Most tests call GameHost.Boot to run the full
 * setup. Each test then reads or overwrites shared static state (FVManager's calendar,
 * played-match table and week counter, ClubInstances and CardType.CardTypes) and checks what
 * ChampionshipGenerator, the CSV loaders and StandingQualityManager make of it. Because that state
 * is static and the tests replace it directly, the class sits in the "Game" xUnit collection,
 * whose tests xUnit does not run in parallel with one another. One test serves the data sheets
 * from a local HttpListener to check the development-mode download and its fallback to the
 * project's own CSV files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FootballDrama;
using OL;
using UnityEngine;
using Xunit;
using static FootballDrama.ClubInstance;

/// <summary>The OL framework, the game data and the championship (issue 4)</summary>
[Collection("Game")]
public class CoreTests
{
    /// <summary>
    /// Evaluated on every access, so after a Boot it yields whatever FVManager.I() returns at that
    /// moment.
    /// </summary>
    static FVManager Fv => FVManager.I();

    [Fact]
    public void SetupPipelineLoadsCardsCommentaryTeamsAndTheCalendar()
    {
        // Boot has to come first, because the card, commentary and team tables and the calendar
        // asserted below are all filled during it.
        GameHost.Boot();

        Assert.False(SimpleGameManager.NotReadyYet());
        Assert.Equal(15, CardType.CardTypes.Count);
        // Every card category needs at least one card, so a category missing from the cards data
        // fails here.
        foreach (CardType.CardCategory category in Enum.GetValues(typeof(CardType.CardCategory)))
            Assert.NotEmpty(CardType.GetAllCardsOfCategory(category));
        // Every event id needs non-empty text, so an id the commentary data lacks fails here.
        foreach (MatchEventTypeId id in Enum.GetValues(typeof(MatchEventTypeId)))
            Assert.NotEqual("", MatchEventType.Get(id).Text());
        Assert.Equal("REFEREE_WHISTLE", MatchEventType.Get(MatchEventTypeId.FOUL).Whistle);
        Assert.NotEqual("", MatchEventType.Get("GOAL").ColourText());

        Assert.Equal(10, ClubInstances.Count);
        // Calc and ClubInstances come in through the using static import; Calc must be the very
        // object stored under Calchester_Assembled.
        Assert.Same(Calc, ClubInstances[ClubName.Calchester_Assembled]);
        Assert.Equal(new[] { "TECH_TIKI_TAKA", "TECH_PRESSING" }, ClubInstances[ClubName.Barcina_Carthaginiensis].CardsForHome.Select(c => c.Type));
        Assert.Equal("Old Ground (Calchester)", Calc.GetLocation());

        // Ten clubs each meet the other nine twice, giving 9 × 2 = 18 weeks, and ten clubs pair
        // off into 5 matches a week.
        Assert.Equal(18, Fv.AllFixtures.Count);
        Assert.All(Fv.AllFixtures, week => Assert.Equal(5, week.Count));
        Assert.Equal(1, Fv.AtChampionshipWeek);
        // PlayedMatches is indexed [week, slot], so it needs 18 rows of 5 to match the calendar.
        Assert.Equal(new[] { 18, 5 }, new[] { Fv.PlayedMatches.GetLength(0), Fv.PlayedMatches.GetLength(1) });
        Assert.Equal(10, Fv.LeagueTeams.Count);

        // The sum is over card counts, so 3 may be three kinds of card or one kind held three
        // times, while CardsGained must still record 3 ids.
        GameHost.Run(2.5f);
        Assert.Equal(3, Fv.Rocco.CardInventory.Values.Sum());
        Assert.Equal(3, Fv.CardsGained.Ids.Count);
    }

    [Fact]
    public void WeekResultsAndStandingsFollowTheCalcMatch()
    {
        GameHost.Boot();
        // Fixtures are [home, visitors] arrays. Whichever side Calchester is on receives the 2
        // goals, so it wins 2-0 either way.
        ClubName[] calcFixture = Fv.AllFixtures[0].First(m => m.Contains(ClubName.Calchester_Assembled));
        bool calcHome = calcFixture[0] == ClubName.Calchester_Assembled;
        var calcMatch = new Match { HomeID = calcFixture[0], VisitorsID = calcFixture[1], HomeScore = calcHome ? 2 : 0, VisitorsScore = calcHome ? 0 : 2 };
        // With this set, FillUpThisWeekMatches must place this match in the week rather than
        // produce some other Calchester result.
        Fv.LatestCompletedCalcMatch = calcMatch;

        ChampionshipGenerator.FillUpThisWeekMatches();
        Assert.Contains(calcMatch, Enumerable.Range(0, 5).Select(i => Fv.PlayedMatches[0, i]));
        Assert.All(Enumerable.Range(0, 5), i => Assert.InRange(Fv.PlayedMatches[0, i].HomeScore, 0, 3));
        // Only the row of the current week (row 0 while AtChampionshipWeek is 1) is filled; row 1
        // stays null.
        Assert.Null(Fv.PlayedMatches[1, 0]);
        Assert.Equal(Match.ResultType.VICTORY, calcMatch.CalcResult());

        var standings = ChampionshipGenerator.CurrentStandings();
        Assert.Equal(10, standings.Count);
        Assert.Equal(Enumerable.Range(1, 10), standings.Select(s => s.Position));
        var calc = ChampionshipGenerator.CurrentStandingOf(ClubName.Calchester_Assembled);
        // A single 2-0 win gives Calchester 3 points, 1 win, 2 goals for and 0 against.
        Assert.Equal((3, 1, 2, 0), (calc.Points, calc.Won, calc.GoalsScored, calc.GoalsConceded));
        Assert.Equal(standings.OrderByDescending(st => st.Points).Select(st => st.Points), standings.Select(st => st.Points));
        // Every goal is scored by one club and conceded by another, so the league totals must be
        // equal.
        Assert.Equal(standings.Sum(st => st.GoalsScored), standings.Sum(st => st.GoalsConceded));

        var week1 = Enumerable.Range(0, 5).Select(i => Fv.PlayedMatches[0, i]).ToList();
        ChampionshipGenerator.FillUpThisWeekMatches();
        // A second call on a week that is already full must leave every slot's match as it was.
        Assert.Equal(week1, Enumerable.Range(0, 5).Select(i => Fv.PlayedMatches[0, i]));

        // A fresh calendar, an empty table and no Calchester result: the week must still receive
        // all 5 matches.
        Fv.AllFixtures = ChampionshipGenerator.Setup10Teams();
        Fv.PlayedMatches = new Match[18, 5];
        Fv.LatestCompletedCalcMatch = null;
        ChampionshipGenerator.FillUpThisWeekMatches();
        Assert.All(Enumerable.Range(0, 5), i => Assert.NotNull(Fv.PlayedMatches[0, i]));

        // The winning jump result is set before the week is advanced; the wallet check below
        // follows from that advance.
        Fv.DialogueJumpMatch = FVState.JumpedMatchResult.JUMP_WINNING;
        ChampionshipGenerator.AddToChampionshipWeek(2);
        // Advancing by 2 from week 1 lands on week 3.
        Assert.Equal(3, Fv.AtChampionshipWeek);
        Assert.Equal(3, Fv.Rocco.WalletFromNotLosses);
    }

    [Fact]
    public void ClubStatsComeFromTheTeamsFile()
    {
        GameHost.Boot();
        foreach (var club in ClubInstances.Values)
        {
            // MatchStatePersistent holds each club's ratings from the Teams data; each skill is
            // checked to lie in 1 to 3 after an int cast.
            var s = club.MatchStatePersistent;
            Assert.False(string.IsNullOrEmpty(club.DisplayName));
            Assert.Equal(3, club.Code.Length);
            Assert.InRange(s.AthleticCondition, 1, 3);
            foreach (var skill in new[] { s.PassingSkill, s.TechnicalSkill, s.TacticalSkill, s.Stamina, s.Aerial, s.Attack, s.Midfield, s.Defense, s.Goalkeeping, s.FreeKickPenalty, s.TeamHarmony, s.Robustness })
                Assert.InRange((int)skill, 1, 3);
            Assert.True(s.Karma >= 1 && s.Chaos >= 1);
            // TotalScore must equal the sum of its three parts for every club, so weighting any
            // part differently inside TotalScore fails here.
            Assert.Equal(s.DominanceScore() + s.DefensivePower() + s.ScoringPower(), s.TotalScore());
        }
        Assert.Equal((2, 2), (Calc.MatchStatePersistent.Karma, Calc.MatchStatePersistent.Chaos));
        Assert.Equal(TrainerKind.KARMATIC, Calc.TrainerCharacter);
        Assert.Equal(("Rocco", "Boris", "The Ultras"), (Calc.Trainer, Calc.President, Calc.SupportersNick));
        var volsci = ClubInstances[ClubName.Volscinone_FC];
        Assert.Equal((TT.FinNum.Zero, TT.FinNum.One, 0), (volsci.MinPower, volsci.MaxPower, volsci.CardsForAway.Count));
        Assert.True(ClubInstances[ClubName.Chickens_from_the_Galaxy].MatchStatePersistent.Chaos >= 3);
    }

    [Fact]
    public void DevelopmentModeDownloadsTheSheetsFromTheBaseAddress()
    {
        int port;
        // Port 0 makes the operating system choose a free port. The probe is stopped at once so
        // that HttpListener can bind that number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Maps each sheet's gid query value to the local CSV that the fake server sends back for
        // it.
        var files = new Dictionary<string, string> { ["26369440"] = "Cards", ["12145372"] = "Commentary", ["234640934"] = "MetaCommentary", ["1794035046"] = "Teams" };
        var asked = new List<string>();
        using var server = new HttpListener();
        server.Prefixes.Add("http://localhost:" + port + "/");
        server.Start();
        var serving = new Thread(() =>
        {
            try
            {
                while (server.IsListening)
                {
                    var context = server.GetContext();
                    string gid = context.Request.QueryString["gid"];
                    lock (asked) asked.Add(context.Request.Url.AbsolutePath + " " + gid);
                    // Each request is answered from the project's own Assets/Resources/Data files.
                    string csv = System.IO.File.ReadAllText(System.IO.Path.Combine(GameHost.ProjectRoot, "Assets/Resources/Data", files[gid] + ".csv"));
                    // Only the Teams sheet renames Barcina, so the DisplayName check below can
                    // tell downloaded data from the local file.
                    if (gid == "1794035046") csv = csv.Replace("Barcina Carthaginiensis,BAR", "Barcina From The Sheet,BAR");
                    byte[] body = Encoding.UTF8.GetBytes(csv);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
        }) { IsBackground = true };
        serving.Start();

        // beforeStart runs inside Boot, so the data is fetched in development mode from the local
        // server rather than read from disk.
        GameHost.Boot(beforeStart: () =>
        {
            Fv.Production = false;
            TT.SheetsBaseAddress = "http://localhost:" + port + "/sheets/";
        });

        Assert.True(Fv.DownloadData());
        Assert.Equal("Barcina From The Sheet", ClubInstances[ClubName.Barcina_Carthaginiensis].DisplayName);
        Assert.Equal(15, CardType.CardTypes.Count);
        Assert.NotEqual("", MatchEventType.Get("END_MATCH").ColourText());
        // Exactly one request per gid, each to /sheets/YOUR_SPREADSHEET_DOCUMENT_ID/export under
        // the base address. The list is locked because the server thread writes to it.
        lock (asked)
            Assert.Equal(files.Keys.Select(g => "/sheets/YOUR_SPREADSHEET_DOCUMENT_ID/export " + g).OrderBy(x => x), asked.OrderBy(x => x));
        server.Stop();

        string fallback = null;
        // With the server stopped, the test expects the coroutine to deliver the Teams CSV named
        // by Data/Teams, whose header begins ID,DisplayName.
        Fv.StartCoroutine(TT.DownloadCSVCoroutine("DOC", csv => fallback = csv, false, "Data/Teams", "1"));
        // RunUntil keeps stepping the game until the callback has fired, giving up at the limit 5;
        // a false result fails the test.
        Assert.True(GameHost.RunUntil(() => fallback != null, 5));
        Assert.StartsWith("ID,DisplayName", fallback);
    }

    [Fact]
    public void FixturesPairEveryClubTwiceHomeAndAway()
    {
        // Uses the whole ClubName enum with no Boot. It holds ten clubs, as the 90 pairs checked
        // below require.
        var clubs = Enum.GetValues(typeof(ClubName)).Cast<ClubName>().ToList();
        var fixtures = ChampionshipGenerator.GenerateFixtures(clubs);

        Assert.Equal(18, fixtures.Count);
        // Sorted, each week's clubs equal the full list, so every club plays exactly once a week.
        Assert.All(fixtures, week => Assert.Equal(clubs.OrderBy(c => c), week.SelectMany(m => m).OrderBy(c => c)));
        var pairs = fixtures.SelectMany(w => w).Select(m => (m[0], m[1])).ToList();
        // 90 = 10 × 9 distinct ordered (home, away) pairs, so every club hosts every other club
        // exactly once.
        Assert.Equal(90, pairs.Distinct().Count());
        Assert.All(pairs, p => Assert.NotEqual(p.Item1, p.Item2));
        Assert.All(clubs, c => Assert.Equal(9, pairs.Count(p => p.Item1 == c)));
        // Week w + 9 repeats week w with home and away swapped, so the second half mirrors the
        // first.
        for (int w = 0; w < 9; w++)
            Assert.Equal(fixtures[w].Select(m => (m[1], m[0])).OrderBy(p => p), fixtures[w + 9].Select(m => (m[0], m[1])).OrderBy(p => p));
        // True where Calchester plays at home. Neighbouring weeks of the first half must differ,
        // so Calchester alternates home and away.
        var calcAtHome = fixtures.Take(9).Select(w => w.Any(m => m[0] == ClubName.Calchester_Assembled)).ToList();
        Assert.All(Enumerable.Range(1, 8), w => Assert.NotEqual(calcAtHome[w - 1], calcAtHome[w]));
    }

    [Fact]
    public void StandingsCountPointsAndOrderByPointsThenGoalDifference()
    {
        GameHost.Boot();
        var standings = ChampionshipGenerator.CurrentStandings();
        // With no results every club is on zero points, and the list comes out in ordinal order of
        // the club names.
        Assert.Equal(Fv.LeagueTeams.Select(c => c.ToString()).OrderBy(n => n, StringComparer.Ordinal), standings.Select(st => st.Name.ToString()));
        Assert.All(standings, st => Assert.Equal(0, st.Points));

        // A fresh empty table drops any results left by Boot, so only the five matches below
        // count.
        Fv.PlayedMatches = new Match[18, 5];
        void Play(int week, int at, ClubName home, int hs, ClubName away, int vs) =>
            Fv.PlayedMatches[week, at] = new Match { HomeID = home, VisitorsID = away, HomeScore = hs, VisitorsScore = vs };
        Play(0, 0, ClubName.FC_Bollywood, 3, ClubName.Volscinone_FC, 0);
        Play(0, 1, ClubName.London_Pensioners, 1, ClubName.Calchester_Assembled, 1);
        Play(0, 2, ClubName.Blunted_Weapons, 0, ClubName.Abu_Dhabi_Reserve, 1);
        Play(1, 0, ClubName.Volscinone_FC, 2, ClubName.Abu_Dhabi_Reserve, 2);
        Play(1, 1, ClubName.Calchester_Assembled, 4, ClubName.FC_Bollywood, 0);

        // Calchester draws 1-1 away and beats Bollywood 4-0, giving 1 + 3 = 4 points with 5 goals
        // for and 1 against. Abu Dhabi wins 1-0 and draws 2-2, giving 4 points from 2 games.
        standings = ChampionshipGenerator.CurrentStandings();
        var byName = standings.ToDictionary(st => st.Name);
        Assert.Equal(6, standings.Count);
        Assert.Equal((4, 1, 1, 0, 5, 1), (byName[ClubName.Calchester_Assembled].Points, byName[ClubName.Calchester_Assembled].Won, byName[ClubName.Calchester_Assembled].Draw, byName[ClubName.Calchester_Assembled].Lost, byName[ClubName.Calchester_Assembled].GoalsScored, byName[ClubName.Calchester_Assembled].GoalsConceded));
        Assert.Equal((4, 2), (byName[ClubName.Abu_Dhabi_Reserve].Points, byName[ClubName.Abu_Dhabi_Reserve].GamesPlayed));
        // Calchester and Abu Dhabi tie on 4 points, and goal difference (+4 against +1) decides.
        // London (draw, difference 0) ranks above Volscinone (1 point, difference -3), and Blunted
        // Weapons is last on 0.
        Assert.Equal(new[] { ClubName.Calchester_Assembled, ClubName.Abu_Dhabi_Reserve, ClubName.FC_Bollywood, ClubName.London_Pensioners, ClubName.Volscinone_FC, ClubName.Blunted_Weapons },
            standings.Select(st => st.Name));
        Assert.Equal(Enumerable.Range(1, 6), standings.Select(st => st.Position));
        Assert.Equal(3, ChampionshipGenerator.CurrentStandingOf(ClubName.FC_Bollywood).Position);
        // A club with no game in the table gets no standing at all, not a zero row.
        Assert.Null(ChampionshipGenerator.CurrentStandingOf(ClubName.Paris_Ta_Gueule_PTG));
    }

    [Fact]
    public void StandingQualityRatesPositionsByWeek()
    {
        var q = new Func<int, int, int, StandingQualityManager.StandingQualityConst>(StandingQualityManager.Quality);
        Assert.Equal(StandingQualityManager.StandingQualityConst.GOOD, q(1, 0, 0));
        Assert.Equal(StandingQualityManager.StandingQualityConst.OK, q(2, 1, 3));
        Assert.Equal(StandingQualityManager.StandingQualityConst.OK, q(7, 0, 1));
        Assert.Equal(StandingQualityManager.StandingQualityConst.NOT_OK, q(9, 0, 0));
        Assert.Equal(StandingQualityManager.StandingQualityConst.NOT_OK, q(10, 0, 0));
        // Position 9 rates NOT_OK with the other two arguments at 0 but BAD at 4 and 3. Likewise
        // position 3 is GOOD at 10 and 20 while position 5 is BAD at 17 and 25, so the rating
        // depends on all three arguments.
        Assert.Equal(StandingQualityManager.StandingQualityConst.BAD, q(9, 4, 3));
        Assert.Equal(StandingQualityManager.StandingQualityConst.BAD, q(5, 17, 25));
        Assert.Equal(StandingQualityManager.StandingQualityConst.GOOD, q(3, 10, 20));
    }

    [Fact]
    public void CsvLoadersSkipRowsTheyCannotUse()
    {
        // The row with an empty Type and the row with an unknown Category are dropped. The loaded
        // table replaces the cards from earlier, so only OK remains.
        CardType.FillUpCards("Type,Category,AttackDelta\n,TECHNICAL,1\nX,NO_SUCH_CATEGORY,1\nOK,TECHNICAL,2\n");
        Assert.Equal(new[] { "OK" }, CardType.CardTypes.Keys);
        // The AttackDelta text 2 becomes RelativeFinNum.Two.
        Assert.Equal(TT.RelativeFinNum.Two, CardType.CardTypes["OK"].AttackDelta);

        // Emptied first, so the assertion sees only the clubs that this CSV creates.
        ClubInstances = new Dictionary<ClubName, ClubInstance>();
        // Builds a 15-column row that matches the header; CardsHome is the quoted OK card loaded
        // above, and TrainerKind is 0.
        string Row(string id, string name, string town) => $"{id},{name},COD,Comm,{town},Stadium,Nick,Fans,Coach,0,Pres,1,1,\"OK\",\"\"";
        // The rejected rows are an unknown ID, an empty DisplayName, a blank Town, an all-empty
        // row and an empty line; only London_Pensioners remains.
        CreateClubs(string.Join("\n", "ID,DisplayName,Code,CommentaryName,Town,Stadium,Nickname,SupportersNick,Trainer,TrainerKind,President,MinPower,MaxPower,CardsHome,CardsAway",
            Row("Not_A_Club", "Name", "Town"), Row("FC_Bollywood", "", "Town"), Row("Blunted_Weapons", "Name", " "), ",,,,,,,,,,,,,,", "",
            Row("London_Pensioners", "Londoners", "London")) + "\n");
        Assert.Equal(new[] { ClubName.London_Pensioners }, ClubInstances.Keys);
        Assert.Equal("OK", ClubInstances[ClubName.London_Pensioners].CardsForHome.Single().Type);
        // GetLocation gives the stadium followed by the town in brackets, and TrainerKind 0 maps
        // to TECHNICAL.
        Assert.Equal(("Stadium (London)", TrainerKind.TECHNICAL), (ClubInstances[ClubName.London_Pensioners].GetLocation(), ClubInstances[ClubName.London_Pensioners].TrainerCharacter));
    }
}

/*
 * Holds one club's descriptive data and persistent match statistics, and keeps every loaded club
 * in the static ClubInstances dictionary keyed by ClubName. CreateClubs reads one club per CSV row
 * and registers it through the private constructor, which also sets Calc for Calchester_Assembled.
 * It then rolls a random TeamMatchState, adjusted by trainer kind and by a power level drawn
 * between MinPower and MaxPower. ClubInstances must already hold a dictionary before CreateClubs
 * runs, because the constructor writes into it.
 */
using DG.Debugging;
using OL;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FootballDrama
{
    [Serializable]
    public class ClubInstance
    {
        public ClubName ID;
        public string DisplayName;
        public string Code;
        public string CommentaryName;
        public string Nickname;
        public string Town;
        public string Stadium;
        public string Trainer;
        public TrainerKind TrainerCharacter;
        public string President;
        public string SupportersNick;
        public Color DarkColor;
        public string ReferenceTactics;
        public TT.FinNum MinPower;
        public TT.FinNum MaxPower;
        public List<CardType> CardsForHome = new List<CardType>();
        public List<CardType> CardsForAway = new List<CardType>();
        public TeamMatchState MatchStatePersistent;

        public static Dictionary<ClubName, ClubInstance> ClubInstances;
        public static ClubInstance Calc;

        public static bool ClubInstancesSetupped = false;

        [Serializable]
        public enum ClubName
        {
            Calchester_Assembled,
            Barcina_Carthaginiensis,
            Chickens_from_the_Galaxy,
            Pediludium_Senectutis,
            FC_Bollywood,
            Paris_Ta_Gueule_PTG,
            London_Pensioners,
            Blunted_Weapons,
            Abu_Dhabi_Reserve,
            Volscinone_FC
        }

        public enum TrainerKind
        {
            TECHNICAL,
            KARMATIC,
            CHAOTIC
        }

        /// <summary>
        /// Leaves the club out of ClubInstances; only the private constructor registers a club.
        /// </summary>
        public ClubInstance()
        {
        }

        /// <summary>
        /// A club is in ClubInstances as soon as it is created. A later row with the same ID
        /// replaces the earlier entry, and for Calchester_Assembled it also repoints Calc.
        /// </summary>
        private ClubInstance(ClubName id)
        {
            this.ID = id;
            ClubInstances[this.ID] = this;
            if (id == ClubName.Calchester_Assembled) Calc = this;
        }

        /// <summary>
        /// Each row needs at least 15 cells in the order read below, because all of them are
        /// indexed before the blank check. Rows missing id, name or town are skipped, as are rows
        /// whose id does not parse as a ClubName. A non-numeric trainer kind, MinPower or MaxPower
        /// throws out of the whole load, since only Enum.Parse sits inside the try.
        /// </summary>
        public static void CreateClubs(string csv)
        {
            var rows = TT.ParseCSV(csv);
            foreach (var line in rows)
            {
                int counter = 0;
                string id = line[counter];
                string name = line[++counter];
                string code = line[++counter];
                string commentaryName = line[++counter];
                string town = line[++counter];
                string stadium = line[++counter];
                string nickname = line[++counter];
                string supportersNick = line[++counter];
                string trainer = line[++counter];
                string trainerKind = line[++counter];
                string president = line[++counter];
                string minPower = line[++counter];
                string maxPower = line[++counter];
                string cardsHome = line[++counter];
                string cardsAway = line[++counter];

                if (!TT.IsNullOrWhitespace(id)
                    && !TT.IsNullOrWhitespace(name)
                    && !TT.IsNullOrWhitespace(town))
                {
                    ClubName clubName;
                    try
                    {
                        // This overload is case-sensitive, so an id that differs from a member
                        // name only in case fails and its row is skipped.
                        clubName = (ClubName)Enum.Parse(typeof(ClubName), id);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    var club = new ClubInstance(clubName);
                    club.DisplayName = name;
                    club.Code = code;
                    club.CommentaryName = commentaryName;
                    club.Town = town;
                    club.Stadium = stadium;
                    club.Nickname = nickname;
                    club.SupportersNick = supportersNick;
                    club.Trainer = trainer;
                    // A number outside 0..2 still casts, and none of the trainer boosts below then
                    // apply.
                    club.TrainerCharacter = (TrainerKind)int.Parse(trainerKind);
                    club.President = president;
                    club.MinPower = (TT.FinNum)int.Parse(minPower);
                    club.MaxPower = (TT.FinNum)int.Parse(maxPower);
                    // Codes are split on commas with no trimming, so each piece, spaces included,
                    // must be a key of CardType.CardTypes or the lookup throws.
                    if (!String.IsNullOrEmpty(cardsHome))
                    {
                        var split = cardsHome.Split(',');
                        foreach (var cardCode in split)
                        {
                            club.CardsForHome.Add(CardType.CardTypes[cardCode]);
                        }
                    }
                    if (!String.IsNullOrEmpty(cardsAway))
                    {
                        var split = cardsAway.Split(',');
                        foreach (var cardCode in split)
                        {
                            club.CardsForAway.Add(CardType.CardTypes[cardCode]);
                        }
                    }
					
                    // Math.Max raises each rolled stat to at least 1. AthleticCondition is a whole
                    // number from 1 to 3 because the integer Random.Range excludes 4. Midfield and
                    // Defense start at TT.FinNum.One and change only through the boosts below, and
                    // Goalkeeping is always (TT.FinNum)2.
                    var cms = new TeamMatchState
                    {
                        AthleticCondition = UnityEngine.Random.Range(1, 4),
                        Karma = Math.Max((int)TT.RandomPosFinNum(), 1),
                        Chaos = Math.Max((int)TT.RandomFinNum(), 1),
                        PassingSkill = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        TechnicalSkill = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        TacticalSkill = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        Stamina = (TT.FinNum)Math.Max((int)TT.RandomPosFinNum(), 1),
                        Aerial = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        Attack = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        Midfield = TT.FinNum.One,
                        Defense = TT.FinNum.One,
                        Goalkeeping = (TT.FinNum)Math.Max(2, 1),
                        FreeKickPenalty = (TT.FinNum)Math.Max((int)TT.RandomPosFinNum(), 1),
                        TeamHarmony = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1),
                        Robustness = (TT.FinNum)Math.Max((int)TT.RandomFinNum(), 1)               
                    };
                    if (club.TrainerCharacter == TrainerKind.TECHNICAL)
                    {
                        cms.Midfield = TT.IncreaseFinNum(cms.Midfield);
                        cms.TechnicalSkill = TT.IncreaseFinNum(cms.TechnicalSkill);
                        cms.TacticalSkill = TT.IncreaseFinNum(cms.TacticalSkill);
                    }
                    else if (club.TrainerCharacter == TrainerKind.KARMATIC)
                    {
                        cms.Karma += 2;
                        cms.Midfield = TT.IncreaseFinNum(cms.Midfield);
                        cms.TeamHarmony = TT.IncreaseFinNum(cms.TeamHarmony);
                    }
                    else if (club.TrainerCharacter == TrainerKind.CHAOTIC)
                    {
                        cms.Chaos += 2;
                        cms.Attack = TT.IncreaseFinNum(cms.Attack);
                        cms.Aerial = TT.IncreaseFinNum(cms.Aerial);
                    }

                    // Runs after the trainer boosts, so Calchester's Karma and Chaos end at 2
                    // whatever its trainer kind.
                    if (clubName == ClubName.Calchester_Assembled)
                    {
                        cms.Karma = 2;
                        cms.Chaos = 2;
                    }

                    // The +1 makes MaxPower reachable: MinPower 1 and MaxPower 3 give 1, 2 or 3.
                    // Level 2 raises three stats, and level 3 raises those three plus Attack and
                    // Aerial. Level 1, or any other value, changes nothing.
                    var powerIdx = UnityEngine.Random.Range((int)club.MinPower, (int)club.MaxPower + 1);
                    switch (powerIdx)
                    {
                        case 2:
                            cms.Defense = TT.IncreaseFinNum(cms.Defense);
                            cms.Midfield = TT.IncreaseFinNum(cms.Midfield);
                            cms.FreeKickPenalty = TT.IncreaseFinNum(cms.FreeKickPenalty);
                            break;
                        case 3:
                            cms.Defense = TT.IncreaseFinNum(cms.Defense);
                            cms.Midfield = TT.IncreaseFinNum(cms.Midfield);
                            cms.FreeKickPenalty = TT.IncreaseFinNum(cms.FreeKickPenalty);
                            cms.Attack = TT.IncreaseFinNum(cms.Attack);
                            cms.Aerial = TT.IncreaseFinNum(cms.Aerial);
                            break;
                        case 1:
                        default:
                            break;
                    }

                    club.MatchStatePersistent = cms;
                    // Stores the same object the constructor already registered.
                    ClubInstances[clubName] = club;
                }
            }
        }

        public ClubInstanceConfig GetConfig()
        {
            return FVManager.I().InstancesConfig.Get(ID);
        }

        /// <summary>
        /// For example, Stadium Park with Town Harbour gives Park (Harbour); a blank Stadium gives
        /// just the town.
        /// </summary>
        public string GetLocation()
        {
            if (!TT.IsNullOrWhitespace(Stadium))
            {
                return Stadium + " (" + Town + ")";
            }
            return Town;
        }
    }
}

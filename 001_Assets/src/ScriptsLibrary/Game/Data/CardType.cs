/*
 * Loads cards from a CSV sheet into the static CardTypes table, keyed by Type, and hands them out
 * by category. Each card carries one bounded delta per name in Dimensions. Loading and
 * GetAlteredDimensions both reach those fields by reflection, so the array entries and the field
 * names must stay identical. GetCardByCategory pairs the table with a Memory, so recently
 * handed-out cards come back less often. The text and sprite methods resolve the card's keys and
 * image names at display time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OL;
using UnityEngine;

namespace FootballDrama
{
    /// A card (coach move or training) from the cards sheet; its texts are the I18n keys Type, Type_EXPLANATION, Type_SUCCESS.
    [Serializable]
    public class CardType
    {
        public enum CardCategory
        {
            TECHNICAL,
            CHAOTIC_BEHAVIOUR,
            KARMISH_BEHAVIOUR,
            TRAINING
        }

        /// <summary>
        /// FillUpCards replaces this table as a whole on each call, and it stays empty until the
        /// first call.
        /// </summary>
        public static Dictionary<string, CardType> CardTypes = new Dictionary<string, CardType>();

        /// The 16 dimensions a card alters, in display order; each is a field and a column of the sheet.
        public static readonly string[] Dimensions =
        {
            "DominanceBonusIfSucceeds", "PassingSkillDelta", "AthleticConditionDelta", "KarmaLevelDelta",
            "ChaosLevelDelta", "TechnicalSkillDelta", "TacticalSkillDelta", "StaminaDelta", "AerialDelta",
            "AttackDelta", "MidfieldDelta", "DefenseDelta", "GoalkeepingDelta", "FreeKickPenaltyDelta",
            "TeamHarmonyDelta", "RobustnessLikelihoodDelta"
        };

        public string Type;
        public CardCategory Category;
        public string ImageName;
        public string ThumbName;

        public TT.RelativeFinNum DominanceBonusIfSucceeds;
        public TT.RelativeFinNum PassingSkillDelta;
        public TT.RelativeFinNum AthleticConditionDelta;
        public TT.RelativeFinNum KarmaLevelDelta;
        public TT.RelativeFinNum ChaosLevelDelta;
        public TT.RelativeFinNum TechnicalSkillDelta;
        public TT.RelativeFinNum TacticalSkillDelta;
        public TT.RelativeFinNum StaminaDelta;
        public TT.RelativeFinNum AerialDelta;
        public TT.RelativeFinNum AttackDelta;
        public TT.RelativeFinNum MidfieldDelta;
        public TT.RelativeFinNum DefenseDelta;
        public TT.RelativeFinNum GoalkeepingDelta;
        public TT.RelativeFinNum FreeKickPenaltyDelta;
        public TT.RelativeFinNum TeamHarmonyDelta;
        public TT.RelativeFinNum RobustnessLikelihoodDelta;

        /// Columns by header: Type, Category, Image, Thumb and the Dimensions. Rows without a Type or a known Category are skipped.
        public static void FillUpCards(string csv)
        {
            // A fresh table means cards dropped from the sheet vanish on reload instead of
            // lingering.
            CardTypes = new Dictionary<string, CardType>();
            var rows = TT.ParseCSV(csv);
            // The first row must be the header; columns are found by name, so their order in the
            // sheet doesn't matter.
            var header = rows[0];
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                // Header names are matched untrimmed and case-sensitively; a missing column or a
                // short row yields "".
                string Column(string name)
                {
                    int at = header.IndexOf(name);
                    return at >= 0 && at < row.Count ? row[at].Trim() : "";
                }

                if (TT.IsNullOrWhitespace(Column("Type"))) continue;
                // An unrecognised category name, e.g. "training" instead of TRAINING, drops the
                // row.
                if (!Enum.TryParse(Column("Category"), out CardCategory category)) continue;
                var card = new CardType
                {
                    Type = Column("Type"),
                    Category = category,
                    ImageName = Column("Image"),
                    ThumbName = Column("Thumb")
                };
                foreach (var dimension in Dimensions)
                {
                    // Blank or non-numeric cells parse to 0, which casts to RelativeFinNum.Zero.
                    int.TryParse(Column(dimension), out int delta);
                    // A Dimensions entry without a matching public field makes GetField return
                    // null, and this line throws.
                    typeof(CardType).GetField(dimension).SetValue(card, (TT.RelativeFinNum)delta);
                }
                // A repeated Type overwrites the card from the earlier row.
                CardTypes[card.Type] = card;
            }
        }

        public static List<CardType> GetAllCardsOfCategory(CardCategory category)
        {
            return CardTypes.Values.Where(c => c.Category == category).ToList();
        }

        /// The card of the category least remembered as gained (ties drawn at random), remembered from now on.
        public static CardType GetCardByCategory(CardCategory category, Memory gained)
        {
            var cards = GetAllCardsOfCategory(category);
            // Shuffling before the stable OrderBy breaks ties at random: with recall weights A
            // 0.9, B 0 and C 0, B and C are equally likely.
            TT.Shuffle(cards);
            // First throws when the category has no cards.
            var card = cards.OrderBy(c => gained.Recall(c.Type)).First();
            // Remember fades every earlier weight, so a card picked long ago drifts back toward
            // the front.
            gained.Remember(card.Type);
            return card;
        }

        public string Description()
        {
            return I18n.T(Type);
        }

        public string Explanation()
        {
            return I18n.T(Type + "_EXPLANATION");
        }

        public string SuccessDescription()
        {
            return I18n.T(Type + "_SUCCESS");
        }

        public Sprite Image()
        {
            return FVManager.I().CardImages.GetSpriteForCard(ImageName);
        }

        public Sprite Thumb()
        {
            return FVManager.I().CardImages.GetSpriteForCard(ThumbName);
        }

        /// The non-zero deltas, by dimension name, in display order.
        public Dictionary<string, TT.RelativeFinNum> GetAlteredDimensions()
        {
            var altered = new Dictionary<string, TT.RelativeFinNum>();
            foreach (var dimension in Dimensions)
            {
                // Reads the field by reflection and unboxes it; a card with no deltas yields an
                // empty dictionary.
                var delta = (TT.RelativeFinNum)typeof(CardType).GetField(dimension).GetValue(this);
                if (delta != TT.RelativeFinNum.Zero) altered[dimension] = delta;
            }
            return altered;
        }
    }
}

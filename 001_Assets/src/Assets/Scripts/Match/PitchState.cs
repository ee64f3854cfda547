/*
 * Models the ball's place on the pitch as one of nine zones laid out from south to north, and
 * remembers the zone it came from. Static helpers map each zone to grid coordinates, mirror a zone
 * through the centre, and choose the next zone either by a fixed one-step move or by a
 * distance-weighted random draw. GetRandomZone builds its weights from the coordinates returned by
 * Position, so the two must agree. The file also holds an inspector-serialized record that ties a
 * zone to a transform and four sprite renderers, and a MonoBehaviour that stops and restarts a
 * particle system.
 */
using System;
using System.Collections.Generic;
using OL;
using UnityEngine;

namespace FootballDrama
{

    public class PitchState
    {

        public enum FieldZone
        {
            NORTH_CENTRE,
            NORTH_EAST,
            NORTH_WEST,
            MIDFIELD_NORTH,
            MIDFIELD_MIDFIELD,
            MIDFIELD_SOUTH,
            SOUTH_EAST,
            SOUTH_WEST,
            SOUTH_CENTRE
        }

        /// <summary>
        /// Every enum value in declaration order. GetRandomZone walks this array, so a new zone
        /// also needs a case in Position; without one it falls to the origin through the default
        /// branch.
        /// </summary>
        public static FieldZone[] FieldZones = (FieldZone[]) Enum.GetValues(typeof(FieldZone));

        /// <summary>
        /// Both fields start at MIDFIELD_MIDFIELD. After the constructor's single
        /// SetCurrentPosition call, previousPosition is therefore still MIDFIELD_MIDFIELD, not the
        /// zone that was passed in.
        /// </summary>
        FieldZone previousPosition = FieldZone.MIDFIELD_MIDFIELD;
        FieldZone currentPosition = FieldZone.MIDFIELD_MIDFIELD;


        public PitchState(bool calcStarts, FieldZone position)
        {
            SetCurrentPosition(position);
        }


        public FieldZone CurrentPosition()
        {
            return currentPosition;
        }

        public FieldZone PreviousPosition()
        {
            return previousPosition;
        }


        /// <summary>
        /// The old current zone moves into previous before it is overwritten. Setting the same zone
        /// twice leaves both fields equal.
        /// </summary>
        public void SetCurrentPosition(FieldZone newZone)
        {
            previousPosition = currentPosition;
            currentPosition = newZone;
        }


        /// <summary>
        /// y runs from -20 at SOUTH_CENTRE to 20 at NORTH_CENTRE, and the midfield zones sit at 10,
        /// 0 and -10. The wings sit at y ±15, with the EAST zones at x = -5 and the WEST zones at x
        /// = 5. Any other value falls back to the origin.
        /// </summary>
        public static Point Position(FieldZone zone)
        {

            switch (zone)
            {
                case FieldZone.NORTH_CENTRE:
                    return new Point(0, 20);
                case FieldZone.NORTH_EAST:
                    return new Point(-5, 15);
                case FieldZone.NORTH_WEST:
                    return new Point(5, 15);
                case FieldZone.MIDFIELD_NORTH:
                    return new Point(0, 10);
                case FieldZone.MIDFIELD_MIDFIELD:
                    return new Point(0, 0);
                case FieldZone.MIDFIELD_SOUTH:
                    return new Point(0, -10);
                case FieldZone.SOUTH_CENTRE:
                    return new Point(0, -20);
                case FieldZone.SOUTH_EAST:
                    return new Point(-5, -15);
                case FieldZone.SOUTH_WEST:
                    return new Point(5, -15);
                default:
                    return new Point(0, 0);
            }
        }


        /// <summary>
        /// Mirrors a zone through the centre point, swapping north with south and east with west,
        /// so NORTH_EAST maps to SOUTH_WEST. MIDFIELD_MIDFIELD maps to itself, and applying the
        /// method twice gives back the original zone.
        /// </summary>
        public static FieldZone SimmetricZone(FieldZone zone)
        {

            switch (zone)
            {
                case FieldZone.NORTH_CENTRE:
                    return FieldZone.SOUTH_CENTRE;
                case FieldZone.NORTH_EAST:
                    return FieldZone.SOUTH_WEST;
                case FieldZone.NORTH_WEST:
                    return FieldZone.SOUTH_EAST;
                case FieldZone.MIDFIELD_NORTH:
                    return FieldZone.MIDFIELD_SOUTH;
                case FieldZone.MIDFIELD_MIDFIELD:
                    return FieldZone.MIDFIELD_MIDFIELD;
                case FieldZone.MIDFIELD_SOUTH:
                    return FieldZone.MIDFIELD_NORTH;
                case FieldZone.SOUTH_CENTRE:
                    return FieldZone.NORTH_CENTRE;
                case FieldZone.SOUTH_EAST:
                    return FieldZone.NORTH_WEST;
                case FieldZone.SOUTH_WEST:
                    return FieldZone.NORTH_EAST;
                default:
                    return FieldZone.MIDFIELD_MIDFIELD;
            }
        }


        public static bool IsMidfieldZone(FieldZone zone)
        {
            return zone == FieldZone.MIDFIELD_SOUTH || zone == FieldZone.MIDFIELD_MIDFIELD || zone == FieldZone.MIDFIELD_NORTH;
        }


        /// <summary>
        /// Moves one step along the chain SOUTH_CENTRE, MIDFIELD_SOUTH, MIDFIELD_MIDFIELD,
        /// MIDFIELD_NORTH, north end. A wing zone pushing toward its own end goes to that end's
        /// centre, and both end centres return to their midfield zone whatever the direction.
        /// Leaving MIDFIELD_NORTH northward, or MIDFIELD_SOUTH southward, picks one of that end's
        /// three zones.
        /// </summary>
        public static FieldZone GetNextZoneForward(FieldZone from, bool towardsNorth)
        {

            switch (from)
            {
                case FieldZone.SOUTH_CENTRE:
                    return FieldZone.MIDFIELD_SOUTH;
                case FieldZone.SOUTH_EAST:
                    if (towardsNorth)
                    {
                        return FieldZone.MIDFIELD_SOUTH;
                    }
                    else
                    {
                        return FieldZone.SOUTH_CENTRE;
                    }

                case FieldZone.SOUTH_WEST:
                    if (towardsNorth)
                    {
                        return FieldZone.MIDFIELD_SOUTH;
                    }
                    else
                    {
                        return FieldZone.SOUTH_CENTRE;
                    }

                case FieldZone.MIDFIELD_SOUTH:
                    if (towardsNorth)
                    {
                        return FieldZone.MIDFIELD_MIDFIELD;
                    }
                    else
                    {
                        // The integer Range excludes its upper bound, so r is 0, 1 or 2 and each
                        // southern zone has a one-in-three chance. The break below is reached only
                        // if r falls outside those three values.
                        int r = UnityEngine.Random.Range(0, 3);
                        switch (r)
                        {
                            case 0:
                                return FieldZone.SOUTH_EAST;
                            case 1:
                                return FieldZone.SOUTH_CENTRE;
                            case 2:
                                return FieldZone.SOUTH_WEST;
                        }
                    }

                    break;
                case FieldZone.MIDFIELD_MIDFIELD:
                    if (towardsNorth)
                    {
                        return FieldZone.MIDFIELD_NORTH;
                    }
                    else
                    {
                        return FieldZone.MIDFIELD_SOUTH;
                    }

                case FieldZone.MIDFIELD_NORTH:
                    if (!towardsNorth)
                    {
                        return FieldZone.MIDFIELD_MIDFIELD;
                    }
                    else
                    {
                        int r = UnityEngine.Random.Range(0, 3);
                        switch (r)
                        {
                            case 0:
                                return FieldZone.NORTH_EAST;
                            case 1:
                                return FieldZone.NORTH_CENTRE;
                            case 2:
                                return FieldZone.NORTH_WEST;
                        }
                    }

                    break;
                case FieldZone.NORTH_EAST:
                    if (!towardsNorth)
                    {
                        return FieldZone.MIDFIELD_NORTH;
                    }
                    else
                    {
                        return FieldZone.NORTH_CENTRE;
                    }

                case FieldZone.NORTH_WEST:
                    if (!towardsNorth)
                    {
                        return FieldZone.MIDFIELD_NORTH;
                    }
                    else
                    {
                        return FieldZone.NORTH_CENTRE;
                    }

                case FieldZone.NORTH_CENTRE:
                    return FieldZone.MIDFIELD_NORTH;
            }

            // Reached only if from matches none of the handled cases or an inner random switch
            // falls through.
            throw new Exception("GetNextZoneForward impossible move " + from + " n:" + towardsNorth);
        }


        /// <summary>
        /// Builds a lottery over every zone except from. Each candidate owns the inclusive integer
        /// range [val, val + prob - 1], and val then moves past that range. A single draw picks the
        /// owner of the range it lands in, so nearer zones, which get larger weights, are chosen
        /// more often.
        /// </summary>
        public static FieldZone GetRandomZone(FieldZone from, bool directed, bool towardsNorth)
        {
            int val = 1;
            Dictionary<FieldZone, int[]> zoneProb = new Dictionary<FieldZone, int[]>();
            Point myPosition = Position(from);

            foreach (FieldZone toZone in FieldZones)
            {
                if (toZone != from)
                {
                    Point toPosition = Position(toZone);
                    if (directed)
                    {
                        // For the direction filter, the end centres at y ±20 are treated as ±15. A
                        // wing and the centre of the same end therefore count as level, and stay
                        // reachable from each other in either direction.
                        int toPositionY = toPosition.Y == 20 ? 15 : toPosition.Y == -20 ? -15 : toPosition.Y;
                        int myPositionY = myPosition.Y == 20 ? 15 : myPosition.Y == -20 ? -15 : myPosition.Y;
                        // Drops only zones strictly behind the direction of play. Zones at equal y
                        // are kept.
                        if ((towardsNorth && toPositionY < myPositionY) || (!towardsNorth && toPositionY > myPositionY))
                        {
                            continue;
                        }
                    }

                    int distance = (int) myPosition.Distance(toPosition);
                    // A distance of 10 gives 40, which is raised to 60. A distance of 20 gives 30
                    // and stays 30. A distance of 30 gives 20, which is halved to 10.
                    int prob = 50 - distance;
                    if (prob < 26)
                        prob /= 2;
                    else if (prob >= 40)
                        prob = (int) (prob * 1.5f);
                    zoneProb[toZone] = new[] {val, val + prob - 1};
                    val += prob;
                }
            }

            // The exclusive upper bound makes rand run from 1 to val - 1, which covers every
            // assigned range exactly once. If no zone gets a range, val stays 1, the draw matches
            // nothing and the exception below is thrown.
            int rand = UnityEngine.Random.Range(1, val);
            foreach (KeyValuePair<FieldZone, int[]> pair in zoneProb)
            {
                if ((pair.Value[0] <= rand) && (rand <= pair.Value[1]))
                {
                    return pair.Key;
                }
            }

            throw new Exception("GetRandomZone impossible move " + from + " d:" + directed + " n:" + towardsNorth);
        }
    }

    /// <summary>
    /// Pairs a zone with a ball transform and four sprite renderers, two per half with one for each
    /// attacking direction. Because the class is marked Serializable, these can be set in the Unity
    /// inspector.
    /// </summary>
    [Serializable]
    public class FieldZoneUICOnfig
    {
        public PitchState.FieldZone Zone;
        public Transform BallCenter;
        public SpriteRenderer SouthSpaceControlTowardsNorth;
        public SpriteRenderer NorthSpaceControlTowardsNorth;
        public SpriteRenderer SouthSpaceControlTowardsSouth;
        public SpriteRenderer NorthSpaceControlTowardsSouth;
    }


    public class StandAnimationEventHandler : MonoBehaviour
    {
        [SerializeField] ParticleSystem Fxs;

        /// <summary>
        /// Activates the effect object and then stops it, so it is ready but not playing until
        /// PlayStandParticles is called.
        /// </summary>
        void Start()
        {
            Fxs.gameObject.SetActive(true);
            Fxs.Stop();
        }

        public void PlayStandParticles()
        {
            // Stopping before playing restarts the effect from its start even if it is already
            // running.
            Fxs.Stop();
            Fxs.Play();
        }
    }

}

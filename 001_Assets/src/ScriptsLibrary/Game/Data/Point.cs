/*
 * Integer grid coordinate; Distance gives the straight-line distance as a float, so (0,0) to (3,4)
 * is 5.
 */
using UnityEngine;

namespace FootballDrama
{
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public float Distance(Point other)
        {
            return Mathf.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }
    }
}

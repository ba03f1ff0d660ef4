// Stand-in for MLEM (MLEM.Pathfinding): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MLEM.Pathfinding
{
    /// <summary>A* search over grid points, moving to the four neighbours of a point.</summary>
    public class AStar2
    {
        static readonly Point[] Steps = { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) };
        readonly Func<Point, Point, float> _getCost;

        /// <param name="getCost">cost of stepping from the first point to the second; infinity means impassable</param>
        /// <param name="reserved">accepted for the callers' signature; no effect</param>
        public AStar2(Func<Point, Point, float> getCost, bool reserved)
        {
            _getCost = getCost;
        }

        /// <summary>
        /// The cheapest path from start to goal, both included, or null when the goal cannot be
        /// reached. The Manhattan-distance heuristic keeps it optimal while every step costs at least 1.
        /// </summary>
        public List<Point> FindPath(Point start, Point goal)
        {
            var cost = new Dictionary<Point, float> { [start] = 0 };
            var cameFrom = new Dictionary<Point, Point>();
            var open = new PriorityQueue<Point, float>();
            var done = new HashSet<Point>();
            open.Enqueue(start, Distance(start, goal));
            while (open.TryDequeue(out Point current, out _))
            {
                if (current == goal)
                {
                    var path = new List<Point> { goal };
                    while (cameFrom.TryGetValue(path[^1], out Point previous))
                        path.Add(previous);
                    path.Reverse();
                    return path;
                }
                // A point may be queued more than once; only its cheapest entry is expanded.
                if (!done.Add(current))
                    continue;
                foreach (Point step in Steps)
                {
                    Point next = current + step;
                    float nextCost = cost[current] + _getCost(current, next);
                    if (float.IsPositiveInfinity(nextCost) || done.Contains(next) || cost.TryGetValue(next, out float known) && known <= nextCost)
                        continue;
                    cost[next] = nextCost;
                    cameFrom[next] = current;
                    open.Enqueue(next, nextCost + Distance(next, goal));
                }
            }
            return null;
        }

        static float Distance(Point a, Point b) => Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
    }
}

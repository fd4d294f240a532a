// Stand-in for the AStar path-finding package the game used: A* over a cost map indexed [y, x], where a negative
// cost is a wall and entering a cell costs its value.
using System;
using System.Collections.Generic;

namespace AStar
{
    public static class AStarPathfinding
    {
        private static readonly (int X, int Y)[] Steps = { (1, 0), (-1, 0), (0, 1), (0, -1) };

        /// <summary>The cells (x, y) from start to goal, both included; empty when the goal cannot be reached.</summary>
        public static (int, int)[] GeneratePathSync(int startX, int startY, int goalX, int goalY, float[,] costMap)
        {
            bool Walkable(int x, int y) => y >= 0 && x >= 0 && y < costMap.GetLength(0) && x < costMap.GetLength(1)
                                          && costMap[y, x] >= 0;

            if (!Walkable(goalX, goalY) || startY < 0 || startX < 0 || startY >= costMap.GetLength(0) || startX >= costMap.GetLength(1))
            {
                return Array.Empty<(int, int)>();
            }

            var start = (startX, startY);
            var cameFrom = new Dictionary<(int, int), (int, int)>();
            var cost = new Dictionary<(int, int), float> { [start] = 0f };
            var open = new PriorityQueue<(int X, int Y), float>();
            open.Enqueue(start, 0f);
            while (open.TryDequeue(out var current, out _))
            {
                if (current == (goalX, goalY))
                {
                    var path = new List<(int, int)> { current };
                    while (cameFrom.TryGetValue(path[0], out var previous))
                    {
                        path.Insert(0, previous);
                    }

                    return path.ToArray();
                }

                foreach (var (stepX, stepY) in Steps)
                {
                    var next = (X: current.X + stepX, Y: current.Y + stepY);
                    if (!Walkable(next.X, next.Y))
                    {
                        continue;
                    }

                    var nextCost = cost[current] + costMap[next.Y, next.X];
                    if (cost.TryGetValue(next, out var known) && known <= nextCost)
                    {
                        continue;
                    }

                    cost[next] = nextCost;
                    cameFrom[next] = current;
                    open.Enqueue(next, nextCost + Math.Abs(goalX - next.X) + Math.Abs(goalY - next.Y));
                }
            }

            return Array.Empty<(int, int)>();
        }
    }
}

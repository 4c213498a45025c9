using System.Collections.Generic;
using System.Linq;

namespace CatanIsland
{
    // Index tables of the 19-hex board: hexes (pices), vertices (builds) and edges (roads).
    // Hexes are numbered row by row (3,4,5,4,3), vertices by height then left to right, roads by
    // the band between two heights then left to right.
    public class MapPropertys
    {
        public List<int> buildForRoadLeft = new List<int>();                // road -> vertex at its left end
        public List<int> buildForRoadRight = new List<int>();               // road -> vertex at its right end
        public List<List<int>> buildsForPice = new List<List<int>>();       // hex -> its 6 vertices
        public List<List<int>> buildsForBuild = new List<List<int>>();      // vertex -> neighbouring vertices
        public List<List<int>> picesForBuild = new List<List<int>>();       // vertex -> its 1..3 hexes
        public List<List<int>> roadsForBuild = new List<List<int>>();       // vertex -> its 2..3 roads
        public List<List<int>> roadsForRoadLeft = new List<List<int>>();    // road -> other roads at its left vertex
        public List<List<int>> roadsForRoadRight = new List<List<int>>();   // road -> other roads at its right vertex

        // Corners of a pointy-top hex clockwise from the top, in units of half a hex width (x)
        // and half a side (y), y growing downwards
        private static readonly int[] cornerX = { 0, 1, 1, 0, -1, -1 };
        private static readonly int[] cornerY = { -2, -1, 1, 2, 1, -1 };

        public MapPropertys()
        {
            // Hex corners as points; each row is shifted by half a hex from the one above
            List<(int x, int y)[]> hexes = new List<(int x, int y)[]>();
            for (int row = 0; row < 5; row++)
            {
                int shift = row < 2 ? 2 - row : row - 2;
                for (int col = 0; col < 5 - shift; col++)
                {
                    int cx = shift + 2 * col, cy = 3 * row + 2;
                    hexes.Add(Enumerable.Range(0, 6).Select(k => (cx + cornerX[k], cy + cornerY[k])).ToArray());
                }
            }
            // Vertices: top to bottom, left to right within a height
            List<(int x, int y)> points = hexes.SelectMany(h => h).Distinct().OrderBy(p => p.y).ThenBy(p => p.x).ToList();
            foreach ((int x, int y)[] hex in hexes)
            {
                buildsForPice.Add(hex.Select(p => points.IndexOf(p)).ToList());
            }
            // Roads: the hex sides, each as (left, right) with left the end of smaller x (the upper
            // end for a vertical side); by band top to bottom, then left to right
            List<(int a, int b)> roads = buildsForPice
                .SelectMany(v => Enumerable.Range(0, 6).Select(k => (v[k], v[(k + 1) % 6])))
                .Select(e => points[e.Item1].CompareTo(points[e.Item2]) < 0 ? (e.Item1, e.Item2) : (e.Item2, e.Item1))
                .Distinct()
                .OrderBy(e => System.Math.Min(points[e.Item1].y, points[e.Item2].y))
                .ThenBy(e => points[e.Item1].x + points[e.Item2].x)
                .ToList();
            for (int v = 0; v < points.Count; v++)
            {
                picesForBuild.Add(Enumerable.Range(0, hexes.Count).Where(h => buildsForPice[h].Contains(v)).ToList());
                roadsForBuild.Add(Enumerable.Range(0, roads.Count).Where(r => roads[r].a == v || roads[r].b == v).ToList());
                buildsForBuild.Add(roadsForBuild[v].Select(r => roads[r].a == v ? roads[r].b : roads[r].a).OrderBy(n => n).ToList());
            }
            for (int r = 0; r < roads.Count; r++)
            {
                buildForRoadLeft.Add(roads[r].a);
                buildForRoadRight.Add(roads[r].b);
                roadsForRoadLeft.Add(roadsForBuild[roads[r].a].Where(o => o != r).ToList());
                roadsForRoadRight.Add(roadsForBuild[roads[r].b].Where(o => o != r).ToList());
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TELSAFEN;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Reads a text map, traces it with T2CContourMap and prints one contour a line, each point
    /// as x,y, then its T2CEdgeMap; the library's trace goes to standard error through Debug.Log.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example MAP.txt TILE_WIDTH TILE_HEIGHT");
                return 2;
            }
            string[] rows = File.ReadAllLines(args[0]);
            float tileWidth = float.Parse(args[1], CultureInfo.InvariantCulture);
            float tileHeight = float.Parse(args[2], CultureInfo.InvariantCulture);
            var tileInfo = new TextMapTileInfo(rows, tileWidth, tileHeight);

            var contourMap = new T2CContourMap(tileInfo);
            foreach (List<Vector2> contour in contourMap.contourSegments)
            {
                Console.WriteLine(FormatContour(contour));
            }

            var edgeMap = new T2CEdgeMap(tileInfo);
            foreach (string row in FormatEdgeRows(edgeMap, (int)tileInfo.GetLayerSize().x))
            {
                Console.WriteLine(row);
            }
            return 0;
        }

        // One line per layer row, row 0 first, each tile's T2CEdges as one lowercase hex digit.
        public static IEnumerable<string> FormatEdgeRows(T2CEdgeMap edgeMap, int width)
        {
            for (int start = 0; start < edgeMap.edges.Count; start += width)
            {
                yield return string.Concat(edgeMap.edges.GetRange(start, width).Select(e => ((int)e).ToString("x")));
            }
        }

        public static string FormatContour(List<Vector2> contour)
        {
            return string.Join(" ", contour.Select(p =>
                p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture)));
        }
    }
}

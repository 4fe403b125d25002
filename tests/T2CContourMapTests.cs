using System;
using System.IO;
using System.Linq;
using Example;
using TELSAFEN;
using Xunit;

namespace TELSAFEN.Tests
{
    public class T2CContourMapTests
    {
        // Map rows are separated by '/'; the result is one formatted contour per traced outline,
        // separated by " | ".
        private static string Trace(string map, float tileWidth, float tileHeight)
        {
            var tileInfo = new TextMapTileInfo(map.Split('/'), tileWidth, tileHeight);
            var contourMap = new T2CContourMap(tileInfo);
            return string.Join(" | ", contourMap.contourSegments.Select(Program.FormatContour));
        }

        [Fact]
        public void TracesABlockIntoItsOutlineAndLogsTheTrace()
        {
            TextWriter stderr = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            string contours;
            try
            {
                contours = Trace("..../.##./....", 32, 32);
            }
            finally
            {
                Console.SetError(stderr);
            }

            Assert.Equal("32,32 32,64 96,64 96,32 32,32", contours);
            Assert.Contains("Moore neighbor tracing begins", log.ToString());
            Assert.Contains("BlockMap:", log.ToString());
        }

        [Theory]
        // a single isolated tile is a closed square, scaled by the tile size with row 0 at the top
        [InlineData(".../.#./.../.../...", 16, 8, "16,24 16,32 32,32 32,24 16,24")]
        // a hole inside a thick wall gets its own contour
        [InlineData("......./.#####./.##.##./.#####./.......", 1, 1,
            "1,2 1,4 6,4 6,1 1,1 1,2 | 3,3 3,2 4,2 4,3 3,3")]
        // a block touching the map edge: the outline closes against the edge
        [InlineData("..../##../....", 1, 1, "0,2 2,2 2,1 0,1 0,0 4,0 4,3 0,3 0,2")]
        // a block before the first free tile, here in the top-left corner, is traced too
        [InlineData("#../.../...", 1, 1, "1,3 1,2 0,2 0,0 3,0 3,3 1,3")]
        // a start the outline passes twice (touching the edge and a diagonal block) is walked
        // round once
        [InlineData(".#../..#./....", 1, 1, "1,2 1,3 0,3 0,0 4,0 4,3 2,3 2,2 3,2 3,1 2,1 2,2 1,2")]
        // a map with no free tile has no contour
        [InlineData("##/##", 1, 1, "")]
        public void TracesEachKindOfOutline(string map, float tileWidth, float tileHeight, string expected)
        {
            Assert.Equal(expected, Trace(map, tileWidth, tileHeight));
        }
    }
}

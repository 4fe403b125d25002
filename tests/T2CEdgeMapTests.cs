using System.Linq;
using Example;
using TELSAFEN;
using Xunit;

namespace TELSAFEN.Tests
{
    public class T2CEdgeMapTests
    {
        [Fact]
        public void RecordsTheSidesBetweenBlockedAndFreeTiles()
        {
            var tileInfo = new TextMapTileInfo(new[] { "#..", "..." }, 1, 1);

            var edgeMap = new T2CEdgeMap(tileInfo);

            // Row 0: the blocked corner gets its right and bottom sides (those facing free tiles)
            // but none on the layer edge; the free tiles get the sides facing it and the edge.
            Assert.Equal(new[] { "e7b", "fce" }, Program.FormatEdgeRows(edgeMap, 3).ToArray());
        }
    }
}

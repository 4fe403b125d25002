using UnityEngine;
using TELSAFEN;

namespace Example
{
    /// <summary>
    /// The caller's tile info over a text map: '#' is a blocked tile, any other character free;
    /// the first line is row 0 and sets the width.
    /// </summary>
    public class TextMapTileInfo : T2CTileInfo
    {
        private readonly string[] _rows;
        private readonly Vector2 _tileSize;

        public TextMapTileInfo(string[] rows, float tileWidth, float tileHeight)
        {
            _rows = rows;
            _tileSize = new Vector2(tileWidth, tileHeight);
        }

        public Vector2 GetTileSize()
        {
            return _tileSize;
        }

        public Vector2 GetLayerSize()
        {
            return new Vector2(_rows.Length > 0 ? _rows[0].Length : 0, _rows.Length);
        }

        public bool IsBlock(int x, int y)
        {
            return x < _rows[y].Length && _rows[y][x] == '#';
        }
    }
}

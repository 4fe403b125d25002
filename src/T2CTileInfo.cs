/*
 * Supplies the tile size, the layer size in tiles and per-tile blocking to the map builders.
 */
using UnityEngine;

namespace TELSAFEN
{
	public interface T2CTileInfo
	{
		Vector2 GetTileSize();
		Vector2 GetLayerSize();	
		bool IsBlock(int x, int y);
	}
}

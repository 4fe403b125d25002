/*
 * Builds one set of bit flags for each tile of a layer, marking which of its four sides separate
 * it from a neighbor with the other blocked state. The constructor first fills the list with no
 * edges. It then compares each tile with its left, right, top and bottom neighbors through the
 * tile info, and drops the tile info when done. Neighbors outside the layer count as blocked, so a
 * free tile on the layer's rim gets an edge there and a blocked one does not.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TELSAFEN
{
    public class T2CEdgeMap
    {
        #region Enums
        /// <summary>
        /// Each corner is its own bit and each side is the union of its two corners, so the left
        /// side is 0x04|0x01 = 0x05 and all four sides together give 0x0f.
        /// </summary>
        public enum T2CEdges
        {
            T2CEdgeTopLeft      = 0x01,
            T2CEdgeTopRight     = 0x02,
            T2CEdgeBottomLeft   = 0x04,
            T2CEdgeBottomRight  = 0x08,
            T2CEdgeNone         = 0x00,
            T2CEdgesAll         = 0x0f,
            T2CEdgesLeftSide    = T2CEdgeBottomLeft|T2CEdgeTopLeft,
            T2CEdgesRightSide   = T2CEdgeBottomRight|T2CEdgeTopRight,
            T2CEdgesTopSide     = T2CEdgeTopLeft|T2CEdgeTopRight,
            T2CEdgesBottomSide  = T2CEdgeBottomLeft|T2CEdgeBottomRight
        }
        #endregion
        #region class variables
        private const int kBlockingGID = 150;
        #endregion
        #region instance variables
        /// <summary>
        /// Held only while the constructor runs; it is null afterwards.
        /// </summary>
        private T2CTileInfo _tileInfo;
        private Vector2 _edgeMapSize;
        private List<T2CEdges> _edges = new List<T2CEdges>();
        #endregion

        #region Properties
        // ----------------------------------------
        /// <summary>
        /// Gets the edges.
        /// </summary>
        /// <value>The edges, one entry per layer tile in row-major order.</value>
        public List<T2CEdges> edges
        {
            get
            {
                return _edges;
            }
        }
        #endregion

        // ----------------------------------------
        public T2CEdgeMap(T2CTileInfo tileInfo)
        {
            _tileInfo = tileInfo;

            initEdgeMap();
            generateEdges();
            
            // Released so the map keeps no reference to its source once built; the edges list is
            // the only result.
            _tileInfo = null;
        }
        
        // ----------------------------------------
        private void initEdgeMap()
        {
            Vector2 layerSize = _tileInfo.GetLayerSize();
            // One entry per tile; a layer with zero width or height gives an empty list.
            int count = (int)(layerSize.x * layerSize.y);
            
            _edges.Clear();
            for(int scan = 0; scan < count; ++scan)
            {
                _edges.Add(T2CEdges.T2CEdgeNone);
            }
        }
        
        // ----------------------------------------
        private void generateEdges()
        {
            Vector2 layerSize = _tileInfo.GetLayerSize();
            int index = 0;
            int ysnap = 0;
            
            for(int y = 0; y < layerSize.y; ++y)
            {
                
                ysnap = y * (int)layerSize.x;
                
                for(int x = 0; x < layerSize.x; ++x)
                {
                    bool blocked = _tileInfo.IsBlock(x, y);
                    T2CEdges wallType = T2CEdges.T2CEdgeNone;
                    
                        // check the left
                    bool neighbor = (x > 0 && y < layerSize.y ? _tileInfo.IsBlock(x-1, y) : true);
                    // An edge exists exactly when the tile and this neighbor differ in blocked
                    // state, and then both corners of that side are set.
                    if((blocked && !neighbor) || (!blocked && neighbor))
                    {
                        wallType |= T2CEdges.T2CEdgesLeftSide;
                    }
                    
                        // check the right
                    neighbor = (x < layerSize.x - 1 && y < layerSize.y ? _tileInfo.IsBlock(x+1, y) : true);
                    if((blocked && !neighbor) || (!blocked && neighbor))
                    {
                        wallType |= T2CEdges.T2CEdgesRightSide;
                    }
                    
                        // check the top
                    neighbor = (y > 0 && x < layerSize.x ? _tileInfo.IsBlock(x, y-1) : true);
                    if((blocked && !neighbor) || (!blocked && neighbor))
                    {
                        wallType |= T2CEdges.T2CEdgesTopSide;
                    }
                    
                        // check the bottom
                    neighbor = (y < layerSize.y - 1 && x < layerSize.x ? _tileInfo.IsBlock(x, y+1) : true);
                    if((blocked && !neighbor) || (!blocked && neighbor))
                    {
                        wallType |= T2CEdges.T2CEdgesBottomSide;
                    }
                    
                    // Row-major position: in a layer 3 tiles wide, the tile at x 0, y 1 lands at
                    // 1*3+0 = 3, matching the order initEdgeMap created.
                    index = ysnap + x;
                    _edges[index] = wallType;
                }
                
            }
        }
    }
}

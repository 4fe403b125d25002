using UnityEngine;
using System;
using System.Collections.Generic;

namespace TELSAFEN
{
    /// <summary>
    /// Traces blocked tiles into closed outlines of corner points scaled by tile size, one point
    /// list per traced contour; the tile info is read only while the constructor runs.
    /// </summary>
    public class T2CContourMap
    {
    #region class variables
        private const uint kBlockingGID = 150;
        private const uint kBlockMapBorder = 0xffff;
        private const uint kYES = 1;

        /// <summary>
        /// Static and shared by every instance, and refilled by each trace from the current
        /// blockmap width, so two maps of different widths must not trace at the same time.
        /// </summary>
        private static int[] neighborOffsets = new int[(int)T2CNeighborIndices.T2CLast];
        
    #endregion

    #region Enums
        /// <summary>
        /// Order is clockwise starting at left; the tracing steps directions with "+1 % 8", so
        /// reordering these breaks the walk. T2CLast doubles as the count.
        /// </summary>
        public enum T2CNeighborIndices
        {
            T2CNeighborLeft = 0,
            T2CNeighborUpLeft ,
            T2CNeighborUp ,
            T2CNeighborUpRight ,
            T2CNeighborRight ,
            T2CNeighborDownRight ,
            T2CNeighborDown ,
            T2CNeighborDownLeft ,
            T2CLast
        }

    #endregion
    #region instance variables
        private T2CTileInfo _tileInfo = null;                               // reference to the tile info, only valid during creation
        private Vector2 _tileSize;
        private Vector2 _layerSize;                                         // size of the layer (tiles measurement) 
        private List<List<int>> _contours = null;
        private List<List<Vector2>> _contourSegments = null;

        /// <summary>
        /// The layer plus a one-tile frame on every side, so each real tile has eight neighbours by
        /// offset without bounds checks. Values: 0 free, 1 blocked and not yet traced, 0xffff
        /// frame, 2 and up the id of the contour that claimed the tile.
        /// </summary>
        private List<uint> _blockMap = new List<uint>();                    // array of walls with additional border

        private int _blockMapCount;                                         // number of tiles in the blockmap
        private Vector2 _blockMapSize;                                      // size of the blockmap
        private bool _mapBorderBlocking = true;                             // should we close the map?
    #endregion

        #region Properties
        // ----------------------------------------
        /// <summary>
        /// Gets the contour segments.
        /// </summary>
        /// <value>The contour segments.</value>
        public List<List<Vector2>> contourSegments
        {
            get
            {
                return _contourSegments;
            }
        }
        #endregion
        
        // ----------------------------------------
        public T2CContourMap(T2CTileInfo tileInfo)
        {
            _tileInfo = tileInfo;
            _tileSize = _tileInfo.GetTileSize();
            _layerSize = _tileInfo.GetLayerSize();

            _contours = new List<List<int>>();
            _contourSegments = new List<List<Vector2>>();

            traceContours();
            
            _tileInfo = null;
        }

        // ----------------------------------------
        private void traceContours()
        {
            createBlockMap();
            // Offsets into the flat blockmap for each direction; with a blockmap 12 wide, up is
            // -12, up-left -13 and up-right -11.
            neighborOffsets[0] = -1;
            neighborOffsets[1] = -((int)_blockMapSize.x + 1);
            neighborOffsets[2] = -((int)_blockMapSize.x);
            neighborOffsets[3] = -((int)_blockMapSize.x - 1);
            neighborOffsets[4] = 1;
            neighborOffsets[5] = ((int)_blockMapSize.x + 1);
            neighborOffsets[6] = ((int)_blockMapSize.x);
            neighborOffsets[7] = ((int)_blockMapSize.x - 1);

            Debug.Log("Moore neighbor tracing begins ...");

            // Contour ids start at 2 so they never collide with 0 (free) or 1 (untraced block).
            uint nextContourID = 2;
            // The first start is the first blocked tile in row-major order, even one before any
            // free tile; later starts skip to a free tile first and then to a blocked one. A result
            // of 0 means no untraced blocked tile is left, which is safe because index 0 is always
            // a frame tile.
            int lastFilledTileStartingPoint = nextTileStartingAt(0, true);            // find the first WALLED tile on the blockmap
            while(lastFilledTileStartingPoint != 0)
            {
                int boundary = lastFilledTileStartingPoint;                              // the initial boundary is the last WALLED tile on the blockmap
                Debug.Log("Initial boundary at : " + coordStringFromIndex(boundary));
                int backtrack = firstFree4WayNeighborForTile(boundary);                 // we first try to find a FREE tile to backtrack to
                // Index 0 is a frame tile, so it can never be a real free neighbour and serves as
                // the "none found" value.
                if(backtrack == 0)                                                      // 0 means there are no free tiles around the initial boundary, so we skip it
                {
                    Debug.Log("\tSelected boundary has no surrounding free tiles, skipping.");
                    lastFilledTileStartingPoint = nextTileStartingAt(nextTileStartingAt(lastFilledTileStartingPoint, false), true);
                    continue;
                }
                Debug.Log("Initial backtrack at: " + coordStringFromIndex(backtrack));

                // Searching starts from the backtrack direction and moves clockwise, so the first
                // blocked neighbour found is the next tile along the outline.
                T2CNeighborIndices currentFrom = neighborIndexForBoundary(boundary, backtrack);        // clockwise direction where we begin to search for WALL tiles
                T2CNeighborIndices currentTo = currentFrom + 1;                                         // clockwise direction where we want to stop search for WALL tiles
                int searching = 1;                                                                      // the number of tiles we have already searched (must search at most 8)

                int currentNeighbor = boundary + neighborOffsets[(int)currentTo];                       // this is the neighbor where we begin looking for WALL tiles
                Debug.Log(string.Format("Initial neighbor at: {0} {1}",coordStringFromIndex(currentNeighbor), nameForNeighborIndex(currentTo)));

                int revisit = 0;                                                        // we are visisting the boundary for the Nth time
                int currentBoundary = boundary;                                         // the current boundary is what we started with
                int currentBacktrack = backtrack;                                       // the current backtrack is what we started with
                                                                                        // new contour, first start point is boundary
                List<int> currentContour = new List<int>();                             // new contour that starts with the initial boundary
                _contours.Add(currentContour);                                          // record the new contour
                currentContour.Add(currentBoundary);                                    // record the boundary point on the contour
                List<Vector2> segments = new List<Vector2>();                           // the list of edge segments we are creating for this contour
                _contourSegments.Add(segments);                                         // record it

                    Debug.Log("BEGIN LOOP .......");
                while(true)
                {
                    // Any non-zero value counts as a wall here, including the frame and tiles
                    // already claimed by other contours.
                    if(_blockMap[currentNeighbor] != 0)                         // then we found the next walled tile and it becomes our boundary and the next neighbor is out backtrack
                    {
                        addPointsToSegments(segments, currentBoundary, currentFrom, currentTo);        // add any necessary points to the edge segments according to contour heading
                        // Rewriting 1 to the contour id keeps nextTileStartingAt from choosing
                        // this tile again as a new starting point.
                        _blockMap[currentNeighbor] = nextContourID;                         // mark the walled tile with the next contour ID
                        currentBoundary = currentNeighbor;                                  // it becomes our boundary
                        currentContour.Add(currentBoundary);                                // record it into the contour we are tracing
                        currentFrom = neighborIndexForBoundary(currentBoundary, backtrack);  // we use the backtrack tile to find the next search direction
                        currentTo = (T2CNeighborIndices)(((int)currentFrom + 1) % 8);
                        searching = 0;                                                      // we have searched no tiles so far
                        currentNeighbor = currentBoundary + neighborOffsets[(int)currentTo];
                    }
                    else
                    {                       // if there are no unfilled neighbors around the boundary then its a single tile, we skip it
                        // Seven empty steps after the first means every neighbour was free, so the
                        // tile is isolated and the trace ends.
                        if(searching == 7)
                        {
                            Debug.Log("Found single block tile at " + coordStringFromIndex(currentBoundary));
                            break;
                        }
                        backtrack = currentNeighbor;                                     // otherwise we move our backtrack to our current neighbor
                        currentTo = (T2CNeighborIndices)(((int)currentTo + 1) % 8);       // and start searching for solids (moore tracing)
                        currentNeighbor = currentBoundary + neighborOffsets[(int)currentTo];            // we search around the boundary to find the next blocked
                        ++searching;
                    }

                    // Stops once the walk is back in its first state (on the starting boundary, or
                    // about to enter it, with the starting backtrack), from where it would only
                    // repeat itself; or after the third revisit, so the walk cannot loop forever.
                    if(currentNeighbor == boundary || (currentBoundary == boundary && backtrack == currentBacktrack))  // if we have visited our original boundary
                    {
                        ++revisit;                                                  // we have visited it again
                        if(revisit > 2 || backtrack == currentBacktrack)                // if we revisited it too often, or we are back at the initial backtrack
                        {
                            Debug.Log("Returned to starting boundary, quitting!");
                            break;                                                  // we are finished with this contour, try the next boundary
                        }
                    }
                }
                
                // if we end up back at the same boundary, one more addPoints is needed
                addPointsToSegments(segments, currentBoundary, currentFrom, currentTo);
                // Runs even for single tiles, so segments may hold only the points from the final
                // addPointsToSegments call.
                closeContour(segments);
                lastFilledTileStartingPoint = nextTileStartingAt(nextTileStartingAt(lastFilledTileStartingPoint, false), true);        // find the next starting point
                ++nextContourID;
            }
            dumpBlockMap();
        }

        // ----------------------------------------
        private void addPointsToSegments(List<Vector2> segments, int boundaryTile, T2CNeighborIndices fromNeighbor, T2CNeighborIndices toNeighbor)
        {
            // Converts to layer coordinates and flips y, so row 0 of the layer ends up at the top
            // of the output.
            Vector2 pt = tileCoordForBlockMapIndex(boundaryTile);
            pt.y = _layerSize.y - 1.0f - pt.y;
            // Only the four straight directions swept between from and to add points, one per tile
            // corner passed; diagonals add none.
            for(T2CNeighborIndices scan = fromNeighbor;
                scan != toNeighbor;
                scan = (T2CNeighborIndices)((((int)scan + 1) % 8)))
            {
                bool valid = true;
                Vector2 newPoint = Vector2.zero;
                switch(scan)
                {
                case T2CNeighborIndices.T2CNeighborLeft:
                    // Left gives the tile's low-x, low-y corner; up, right and down give the next
                    // corners clockwise.
                    newPoint = new Vector2(pt.x * _tileSize.x, pt.y * _tileSize.y);
                    break;
                case T2CNeighborIndices.T2CNeighborUp:
                    newPoint = new Vector2(pt.x * _tileSize.x, pt.y * _tileSize.y + _tileSize.y);
                    break;
                case T2CNeighborIndices.T2CNeighborRight:
                    newPoint = new Vector2(pt.x * _tileSize.x + _tileSize.x, pt.y * _tileSize.y + _tileSize.y);
                    break;
                case T2CNeighborIndices.T2CNeighborDown:
                    newPoint = new Vector2(pt.x * _tileSize.x + _tileSize.x, pt.y * _tileSize.y);
                    break;
                default:
                    valid = false;
                    break;
                }

                if(valid)
                {
                    // Points lying on the same straight line as the last two replace the last
                    // point, so a run of tiles becomes one long edge instead of one point per
                    // tile.
                    if(segments.Count >= 2)
                    {
                            // this section takes into account that moore tracing
                            // can introduce points that are not desirable
                            // unless the contour heads north or west. If we find
                            // any thing extraneous we just throw it away.
                        Vector2 beforePoint = segments[segments.Count-2];
                        Vector2 middlePoint = segments[segments.Count-1];
                        if(isPointOnSameLine(newPoint, beforePoint, middlePoint))
                            segments[segments.Count-1] = newPoint;
                        else
                            segments.Add(newPoint);
                    }
                    else
                    {
                        segments.Add(newPoint);
                    }
                }
            }
        }

        // ----------------------------------------
        private void closeContour(List<Vector2> segments)
        {
                // close any duplicates first
            int dupBasePoint = 0;
            int dupCount = 0;
            Vector2 dupFirstPoint = segments[0];
            // When the first point shows up again at dupBasePoint and the points after it repeat
            // the start of the list for that same length, the trace went round twice; everything
            // from dupBasePoint on is removed.
            for(int scan = 1; scan < segments.Count; ++scan)
            {
                Vector2 point = segments[scan];
                if(dupBasePoint > 0)
                {
                    Vector2 possibleDup = segments[scan-dupBasePoint];
                    if(point.Equals(possibleDup))
                    {
                        dupCount += 1;
                    }
                    else
                    {
                        dupBasePoint = 0;
                        dupCount = 0;
                    }
                    if(dupBasePoint > 0 && dupCount == dupBasePoint)
                    {
                        segments.RemoveRange(dupBasePoint,(segments.Count - dupBasePoint));
                        break;
                    }
                }
                if(dupBasePoint == 0 && point.Equals(dupFirstPoint))
                {
                    dupBasePoint = scan;
                }
            }

            // close any contour that does not begin and end with the same point
            Vector2 firstPoint = segments[0];
            Vector2 lastPoint = segments[segments.Count-1];

            if(firstPoint.Equals(lastPoint))
            {
                    // first and last point are dups
                segments.RemoveAt(segments.Count-1);
            }

            // Joins collinear edges that meet at the wrap-around between the last point and the
            // first, which the per-point merge in addPointsToSegments cannot see.
            if(segments.Count >= 3)
            {
                Vector2 lastMinus1 = segments[segments.Count-1];
                Vector2 firstPlus1 = segments[1];

                if(isPointOnSameLine(lastMinus1, firstPlus1, firstPoint))
                {                           // the last and first segments are redundant, we can make the first point the 2nd to last point
                    segments[0] = lastMinus1;
                    segments.RemoveAt(segments.Count-1);
                }

                lastMinus1 = segments[segments.Count-2];
                lastPoint = segments[segments.Count-1];
                if(isPointOnSameLine(firstPoint, lastMinus1, lastPoint))
                {                           // the last and first segments are redundant, we can make the first point the 2nd to last point
                    segments.RemoveAt(segments.Count-1);
                }
            }

            // The result always ends with a copy of its first point, so callers get a closed loop.
            firstPoint = segments[0];
            lastPoint = segments[segments.Count-1];
            if(!firstPoint.Equals(lastPoint))
            {
                segments.Add(firstPoint);
            }
        }

        // ----------------------------------------
        private bool isPointOnSameLine(Vector2 point, Vector2 segmentStart, Vector2 segmentEnd)
        {
                // point is on a vertical line
            if(segmentStart.x == segmentEnd.x && segmentStart.x == point.x)
                return true;
                // point is on horizontal line
            if(segmentStart.y == segmentEnd.y && segmentStart.y == point.y)
                return true;

            return false;

        }

        // ----------------------------------------
        private T2CNeighborIndices neighborIndexForBoundary(int boundaryTile, int backtrackTile)
        {
            // Returns T2CLast when the backtrack is not one of the eight neighbours.
            T2CNeighborIndices index = T2CNeighborIndices.T2CNeighborLeft;
            for(;index < T2CNeighborIndices.T2CLast; index = index + 1)
            {
                if(boundaryTile + neighborOffsets[(int)index] == backtrackTile)
                    break;
            }

            return index;
        }

        // ----------------------------------------
        private void createBlockMap()
        {
            _blockMap.Clear();
            int width = (int)_layerSize.x + 2;
            int height = (int)_layerSize.y + 2;

            _blockMapSize = new Vector2(width, height);
            _blockMapCount = width * height;

            for(int scan = 0; scan < _blockMapCount; ++scan)
            {
                _blockMap.Add(0);                                       // first clear all the tiles in the blockmap (0 = FREE)
            }

            for(int y = 0; y < _blockMapSize.y; ++y)
            {
                for(int x = 0; x < _blockMapSize.x; ++x)
                {
                    // Frame tiles are row and column 0 and those past the layer size; blockmap (x,
                    // y) maps to tile (x-1, y-1).
                    if(x == 0 || y == 0 || x > _layerSize.x || y > _layerSize.y)
                    {                                                   // these are border tiles
                        // With border blocking on, tiles at the map edge count as having a wall
                        // beyond them, so outlines close against the map edge.
                        if(_mapBorderBlocking)
                            _blockMap[y * width + x] = kBlockMapBorder;
                    }
                        // use the 2d array coordinates to access the TiledMap
                    else
                    {                                                   // these are real tiles we need to init
                        bool isBlockedTile = _tileInfo.IsBlock(x - 1, y - 1);
                        if(isBlockedTile)
                            _blockMap[y * width + x] = kYES;         // 1 = BLOCKED
                    }
                }
            }
        }

        // ----------------------------------------
        private string nameForNeighborIndex(T2CNeighborIndices index)
        {
            string ret = null;
            switch(index)
            {
            case T2CNeighborIndices.T2CNeighborLeft:
                ret = "LEFT";
                break;
            case T2CNeighborIndices.T2CNeighborUpLeft:
                ret = "UPLEFT";
                break;
                
            case T2CNeighborIndices.T2CNeighborUp:
                ret = "UP";
                break;
                
            case T2CNeighborIndices.T2CNeighborUpRight:
                ret = "UPRIGHT";
                break;
                
            case T2CNeighborIndices.T2CNeighborRight:
                ret = "RIGHT";
                break;
                
            case T2CNeighborIndices.T2CNeighborDownRight:
                ret = "DOWNRIGHT";
                break;
                
            case T2CNeighborIndices.T2CNeighborDown:
                ret = "DOWN";
                break;
                
            case T2CNeighborIndices.T2CNeighborDownLeft:
                ret = "DOWNLEFT";
                break;
                
            default:
                ret = "INVALID INDEX!!!!";
                break;
            }

            return ret;
        }

        // ----------------------------------------
        private void dumpBlockMap()
        {
            // Debug text map: a letter per contour, Ñ for frame tiles, × for untraced blocks, á
            // for free tiles.
            string buf = "\n\nBlockMap:\n";
            for(int scan = 0; scan < _blockMapCount; ++scan)
            {
                if(scan > 0 && scan % _blockMapSize.x == 0)
                    buf += "\n";
                buf += dumpCharacterForBlockMapIndex(scan);
                buf += " ";
            }
            
            Debug.Log(buf);
        }
        
        // ----------------------------------------
        private string dumpCharacterForBlockMapIndex(int index)
        {
            string ret = null;
            if(_blockMap[index] != 0)
            {
                char symbol = 'A';
                foreach(List<int> contour in _contours)
                {
                    for(int contourScan = 0; contourScan < contour.Count; ++contourScan)
                    {
                        if(contour[contourScan] == index)
                        {
                            ret = symbol.ToString();
                            break;
                        }
                    }
                    ++symbol;
                    if(null != ret)
                        break;
                }
                if(null == ret)
                {
                    if(isOutOfBoundsTile(index))
                        ret = 'Ñ'.ToString();
                    else
                        ret = '×'.ToString();
                }
            }
            else
            {
                ret = 'á'.ToString();
            }
            return ret;
        }

        // ----------------------------------------
        private bool isOutOfBoundsTile(int index)
        {
            Vector2 blockMapCoord = tileCoordForBlockMapIndex(index);
            // Tests layer coordinates against -1 and the last frame row and column, which
            // correspond to the frame tiles.
            return (blockMapCoord.x < 0 || blockMapCoord.y < 0 || blockMapCoord.x == _blockMapSize.x-2 || blockMapCoord.y == _blockMapSize.y-2);
        }
        
        // ----------------------------------------
        private int firstFree4WayNeighborForTile(int tile)
        {
            int foundIndex = 0;
            // Steps of 2 visit only left, up, right and down.
            for(int scan = 0; scan < 8; scan += 2)
            {
                int neighborIndex = tile + neighborOffsets[scan];
                if(isOutOfBoundsTile(neighborIndex))
                    continue;
                
                Vector2 vNeighbor = tileCoordForBlockMapIndex(neighborIndex);
                // Asks the tile info directly in layer coordinates, not the blockmap, so it sees
                // blocked tiles already given contour ids.
                bool isBlockedTile = _tileInfo.IsBlock((int)vNeighbor.x, (int)vNeighbor.y);
                if(!isBlockedTile)
                {
                    foundIndex = neighborIndex;
                    break;
                }
            }
            
            return foundIndex;
        }
        
        // ----------------------------------------
        private int nextTileStartingAt(int index, bool blocking)
        {
            for(int scan = index; scan < _blockMapCount; ++scan)
            {
                if(_blockMap[scan] == kBlockMapBorder)
                    continue;
                
                if((!blocking && _blockMap[scan] == 0) || (blocking && _blockMap[scan] == kYES))
                {
                    return scan;
                }
            }

            // Mismatched "not found" values: 0 when looking for blocked tiles, count when looking
            // for free ones. Both end the outer trace loop.
            return (blocking == true ? 0 : _blockMapCount);
        }
        
        // ----------------------------------------
        private Vector2 tileCoordForIndex(int index)
        {
            int width = (int)_layerSize.x;
            return new Vector2((index % width), (index / width));
        }
        
        // ----------------------------------------
        private Vector2 tileCoordForBlockMapIndex(int index)
        {
            int width = (int)_blockMapSize.x;
            // Subtracts 1 on each axis to drop the frame, so frame tiles map to -1 or to the layer
            // size.
            return new Vector2((index % width) - 1, (index / width) - 1);
        }
        
        // ----------------------------------------
        private string coordStringFromIndex(int index)
        {
            Vector2 coord = tileCoordForBlockMapIndex(index);
            return string.Format("{0}=({1}, {2})",index, coord.x, coord.y);
        }
    }
}

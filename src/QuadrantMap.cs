/*
 * Builds, draws and collides against a tile grid of floor, wall and fire cells that is generated
 * one quadrant at a time. Initialize must run first: it finds the texture indices that GetTex
 * later uses when Draw paints each cell. The constructor calls Reset, which lays out the whole
 * grid, carves a corridor and burns the lower-right quadrant; BuildQuadrant then regenerates a
 * quadrant and spawns enemies in it. Static counters shared by all instances steer which layout
 * each quadrant gets. edgeX/edgeY carry the corridor's end point from one quadrant to the next, so
 * successive carved paths join up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Cysavel
{
    public class QuadrantMap
    {
        /// <summary>
        /// Pixel size of one grid cell; Draw and CheckCollision both convert between pixels and
        /// cells with these.
        /// </summary>
        public const int c_tileW = 32;
        public const int c_tileH = 32;

        /// <summary>
        /// Thresholds for BuildQuadrant: a layout can only be picked once rnd.Next(counter) exceeds
        /// its value, so its counter must reach at least the threshold plus two.
        /// </summary>
        public const int c_quadEmpty = 6;
        public const int c_quadSquare = 7;
        public const int c_quadFilled = 6;
        public const int c_quadMore = 5;
        public const int c_quadPillar = 4;



        /// <summary>
        /// CLEAR to CLEAR4 are walkable floor variants, BLOCKED is a wall, and FIRE and FIRE2 are
        /// animated burning cells.
        /// </summary>
        public enum eTileTypes { CLEAR, CLEAR2, CLEAR3, CLEAR4, BLOCKED, FIRE, FIRE2 };
        public int width, height;

        public eTileTypes[,] map;

        /// <summary>
        /// Indices into CysavelGame.textureList, filled by Initialize.
        /// </summary>
        public static int wallTex;
        public static int floorTex;
        public static int floorBTex;
        public static int floorCTex;
        public static int floorDTex;
        /// <summary>
        /// Animation frames for FIRE cells in texture-list order; GetTex indexes this list by
        /// elapsed quadrant time.
        /// </summary>
        public static List<int> fireTex;
        public static int fireCount;
        public static List<int> fireBTex;
        public static int fireBCount;
        public static float texAlpha;

        public static Random rnd = new Random();

        /// <summary>
        /// Point in grid cells where the next carved corridor starts; CutFromRegion moves it onto
        /// the border toward the next quadrant.
        /// </summary>
        public int edgeX, edgeY;


        public static void Initialize()
        {
            texAlpha = 1.0f;
            AELogger.Log("initializing tile sys");
            fireTex = new List<int>();
            fireBTex = new List<int>();
            fireCount = 0;
            // For an exact name that appears more than once, the last index found wins; every name
            // with a fire prefix is added as a frame.
            for (int i = 0; i < CysavelGame.textureNameList.Count; i++)
            {
                if (CysavelGame.textureNameList[i].Equals("sprites\\grdtileplain"))
                {
                    AELogger.Log("floor tile index " + i);
                    floorTex = i;
                }
                else if (CysavelGame.textureNameList[i].Equals("sprites\\rocktile1"))
                {
                    AELogger.Log("floor tile index " + i);
                    floorDTex = i;
                }
                else if (CysavelGame.textureNameList[i].Equals("sprites\\rocktile2"))
                {
                    AELogger.Log("floor tile index " + i);
                    floorBTex = i;
                }
                else if (CysavelGame.textureNameList[i].Equals("sprites\\rocktile3"))
                {
                    AELogger.Log("floor tile index " + i);
                    floorCTex = i;
                }
                else if (CysavelGame.textureNameList[i].Equals("sprites\\block"))
                {
                    AELogger.Log("wall tile index " + i);
                    wallTex = i;
                }
                else if (CysavelGame.textureNameList[i].StartsWith("sprites\\destroytile"))
                {
                    AELogger.Log("fire tile index " + i);
                    fireTex.Add(i);
                    fireCount++;
                }
                else if (CysavelGame.textureNameList[i].StartsWith("sprites\\fallingblock"))
                {
                    AELogger.Log("fire tile index " + i);
                    fireBTex.Add(i);
                    fireBCount++;
                }
            }
        }
        /// <summary>
        /// Allocates the grid and runs Reset, so a new map is generated at once and the shared
        /// static counters are cleared.
        /// </summary>
        public QuadrantMap(int nwidth, int nheight)
        {
            width = nwidth;
            height = nheight;
            map = new eTileTypes[width, height];
            Reset();
        }
        /// <summary>
        /// Counts of quadrants built since each layout or an enemy-free quadrant was last chosen;
        /// static, so every instance shares them.
        /// </summary>
        public static int pQuadsDone;
        public static int pQuadsSinceEmpty;
        public static int pQuadsSinceSquare;
        public static int pQuadsSinceFilled;
        public static int pQuadsSinceMore;
        public static int pQuadsSincePillar;

        public void Reset()
        {
            pQuadsDone = 0;
            pQuadsSinceEmpty = 0;
            pQuadsSinceSquare = 0;
            pQuadsSinceFilled = 0;
            pQuadsSinceMore = 0;
            pQuadsSincePillar = 0;
            edgeX = 9;
            edgeY = 4;
            // The whole map is first floored with about 5% walls, then a corridor is carved from
            // (9,4) to the right edge a third of the way down.
            GenerateRegion(0, 0, width, height, 0.05);
            CutLine(9, 4, width - 3, height / 3, 0, 0, width, height);
            edgeX = width - 3;
            edgeY = height / 3;
            // Carving the upper-right quadrant from the corridor's end leaves edgeX/edgeY on its
            // lower border for the next quadrant.
            CutFromRegion(width / 2, 0, width / 2, height / 2, CysavelState.eQuad.UR);
            // The lower-right quadrant starts entirely as fire.
            FillRegion(width / 2, height / 2, width / 2, height / 2, eTileTypes.FIRE);

        }

        /// <summary>
        /// Rebuilds one quadrant of the grid with a layout chosen from the counters, outlines it
        /// with walls, carves a path through it and spawns enemies.
        /// </summary>
        public void BuildQuadrant(CysavelState.eQuad currentQuad)
        {
            int qx = 0, qy = 0;
            int qw = width / 2, qh = height / 2;

            // A quadrant is width/2 by height/2 cells; right quadrants start at column qw and
            // bottom quadrants at row qh.
            if (currentQuad == CysavelState.eQuad.UR || currentQuad == CysavelState.eQuad.BR)
            {
                qx = qw;
            }

            if (currentQuad == CysavelState.eQuad.BR || currentQuad == CysavelState.eQuad.BL)
            {
                qy = qh;
            }

            // rnd.Next(0) returns 0, so a layout stays out of reach until enough quadrants have
            // passed; e.g. the open square needs pQuadsSinceSquare of 9 before Next can return 8 >
            // 7. The checks run in order, so an earlier layout is favoured when several are
            // eligible.
            if (rnd.Next(pQuadsSinceSquare) > c_quadSquare)
            {
                FillRegion(qx, qy, qw, qh, eTileTypes.CLEAR);
                // The outline is drawn before CutFromRegion so that the carved path breaks through
                // the border walls.
                OutlineRegion(qx, qy, qw - 1, qh - 1);
                CutFromRegion(qx, qy, qw, qh, currentQuad);
                pQuadsSinceSquare = 0;
            }
            else  if (rnd.Next(pQuadsSinceFilled) > c_quadFilled)
            {
                FillRegion(qx, qy, qw, qh, eTileTypes.BLOCKED);
                OutlineRegion(qx, qy, qw - 1, qh - 1);
                CutFromRegion(qx, qy, qw, qh, currentQuad);
                pQuadsSinceFilled = 0;
            }
            else if (rnd.Next(pQuadsSincePillar) > c_quadPillar)
            {
                PillarRegion(qx, qy, qw, qh);
                OutlineRegion(qx, qy, qw - 1, qh - 1);
                CutFromRegion(qx, qy, qw, qh, currentQuad);
                pQuadsSincePillar = 0;
            }
            else if (rnd.Next(pQuadsSinceMore) > c_quadMore)
            {
                GenerateRegion(qx, qy, qw, qh, 0.8);
                OutlineRegion(qx, qy, qw - 1, qh - 1);
                CutFromRegion(qx, qy, qw, qh, currentQuad);
                pQuadsSinceMore = 0;
            }
            else
            {
                // Default layout: floor with walls on about 30% of the quadrant's cells.
                GenerateRegion(qx, qy, qw, qh, 0.3);
                OutlineRegion(qx, qy, qw - 1, qh - 1);
                CutFromRegion(qx, qy, qw, qh, currentQuad);
            }

            // The first quadrant built gets exactly one enemy; later ones get 3 to 6, since
            // Next(3,7) excludes 7, unless they are rolled to stay empty.
            if (pQuadsDone == 0)
            {
                CysavelState.DoEnemies(qx, qy, 1);
            }
            else
            {
                if (rnd.Next(pQuadsSinceEmpty) > c_quadEmpty)
                {
                    pQuadsSinceEmpty = 0;
                }
                else
                CysavelState.DoEnemies(qx, qy, rnd.Next(3, 7));
            }
            // Every counter rises after each build, including the one just reset, so a freshly
            // picked layout restarts at 1.
            pQuadsSinceSquare++;
            pQuadsDone++;
            pQuadsSinceEmpty++;
            pQuadsSincePillar++;
            pQuadsSinceFilled++;
            pQuadsSinceMore++;
        }

        /// <summary>
        /// Sets every cell of the rectangle to one tile; the rectangle must lie inside the grid.
        /// </summary>
        public void FillRegion(int rx, int ry, int rw, int rh, eTileTypes tile)
        {
            for (int tx = rx; tx < rx + rw; tx++)
            {
                for (int ty = ry; ty < ry + rh; ty++)
                {
                    map[tx, ty] = tile;
                }
            }
        }
        /// <summary>
        /// Turns walls into FIRE2 and every other cell into FIRE, so the two kinds draw with their
        /// own frame sets.
        /// </summary>
        public void FireRegion(int rx, int ry, int rw, int rh)
        {
            for (int tx = rx; tx < rx + rw; tx++)
            {
                for (int ty = ry; ty < ry + rh; ty++)
                {
                    if(map[tx,ty] == eTileTypes.BLOCKED)
                        map[tx, ty] = eTileTypes.FIRE2;
                    else
                        map[tx, ty] = eTileTypes.FIRE;
                }
            }
        }
        /// <summary>
        /// Walls in the border of a box whose far corner is (rx+rw, ry+rh) inclusive, which is why
        /// callers pass width and height minus one; cells outside the grid are skipped.
        /// </summary>
        public void OutlineRegion(int rx, int ry, int rw, int rh)
        {
            for (int tx = rx; tx <= rx+rw; tx++)
            {
                if (tx >= 0 && tx < width)
                {
                    if (ry >= 0 && ry < height)
                        map[tx, ry] = eTileTypes.BLOCKED;
                    if (ry+rh >= 0 && ry+rh < height)
                        map[tx, ry+rh] = eTileTypes.BLOCKED;
                }
            }
            for (int ty = ry; ty <= ry+rh; ty++)
            {
                if (ty >= 0 && ty < height)
                {
                    if (rx >= 0 && rx < width)
                        map[rx, ty] = eTileTypes.BLOCKED;
                    if (rx+rw >= 0 && rx+rw < width)
                        map[rx+rw, ty] = eTileTypes.BLOCKED;
                }
            }
        }
        static void Swap<T>(ref T lhs, ref T rhs) { T temp; temp = lhs; lhs = rhs; rhs = temp; }

        /// <summary>
        /// Bresenham line from (x0,y0) to (x1,y1) that carves a plus-shaped brush of five cells at
        /// each step, giving a path about three cells wide; carving is clipped to the rectangle
        /// rx,ry,rw,rh.
        /// </summary>
        public void CutLine(int x0, int y0, int x1, int y1, int rx, int ry, int rw, int rh)
        {
            // Steep lines are walked along y by swapping the axes, and the swap is undone when
            // cutting so cells land in the right place.
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);

            }
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);

            }
            int dx = x1 - x0;
            int dy = Math.Abs(y1 - y0);
            // Example from (0,0) to (4,2): dx=4, dy=2, error starts at 2, and the centres come out
            // as (0,0), (1,0), (2,1), (3,1), (4,2).
            int error = dx / 2;
            int ystep = (y0 < y1) ? 1 : -1;
            int y = y0;
            for (int x = x0;  x <= x1;  ++x)
            {
                if (steep)
                {
                    CutAt(y, x, rx, ry, rw, rh);
                    CutAt(y + 1, x, rx, ry, rw, rh);
                    CutAt(y - 1, x, rx, ry, rw, rh);
                    CutAt(y, x - 1, rx, ry, rw, rh);
                    CutAt(y, x + 1, rx, ry, rw, rh);

                }
                else
                {
                    CutAt(x, y, rx, ry, rw, rh);
                    CutAt(x + 1, y, rx, ry, rw, rh);
                    CutAt(x - 1, y, rx, ry, rw, rh);
                    CutAt(x, y + 1, rx, ry, rw, rh);
                    CutAt(x, y - 1, rx, ry, rw, rh);

                }
                error = error - dy;
                if (error < 0)
                {
                    y += ystep;
                    error += dx;
                }
            }
        }
        /// <summary>
        /// Puts a random floor tile at (x,y) only if it lies inside the given rectangle; points
        /// outside it are ignored.
        /// </summary>
        private void CutAt(int x, int y, int rx, int ry, int rw, int rh)
        {
            if (x >= rx && x < rx + rw &&
                y >= ry && y < ry + rh)
            {
                map[x, y] = GetFloorTile();
            }
        }

        /// <summary>
        /// Picks a random goal at least three cells inside the region, carves from the current edge
        /// point to it, moves the edge point, then carves from the new edge point to the same goal
        /// so both openings connect.
        /// </summary>
        public void CutFromRegion(int rx, int ry, int rw, int rh, CysavelState.eQuad curq)
        {
            int destX = rnd.Next(rw-6) + rx+3;
            int destY = rnd.Next(rh-6) + ry+3;
            CutLine(edgeX, edgeY, destX, destY, rx, ry, rw, rh);
            // With quadrant-sized regions the new point lies on the line between halves, so the
            // path passes on in the order UR, BR, BL, UL.
            switch (curq)
            {
                case CysavelState.eQuad.UL:
                    edgeX = rw;
                    edgeY = rnd.Next(rh - 4) + ry + 2;
                    break;
                case CysavelState.eQuad.BL:
                    edgeX = rnd.Next(rw - 8) + rx + 3;
                    edgeY = rh;
                    break;
                case CysavelState.eQuad.BR:
                    edgeX = rx;
                    edgeY = rnd.Next(rh - 5) + ry + 3;
                    break;
                case CysavelState.eQuad.UR:
                    edgeX = rnd.Next(rw - 6) + rx + 5;
                    edgeY = rh;
                    break;
            }
            CutLine(edgeX, edgeY, destX, destY, rx, ry, rw, rh);
        }
        
        /// <summary>
        /// Works in groups of three columns: the first gets wall and floor alternating down the
        /// column from a random start, the second is all floor, and the third is not written and
        /// keeps its previous tiles.
        /// </summary>
        public void PillarRegion(int rx, int ry, int rw, int rh)
        {
            bool pattern = rnd.Next(2) == 1;
            for (int tx = rx; tx < rx + rw; tx++)
            {
                for (int ty = ry; ty < ry + rh; ty++)
                {
                    map[tx, ty] = (pattern) ? eTileTypes.BLOCKED : GetFloorTile();
                    pattern = !pattern;
                }
                tx++;
                if(tx < rx + rw)
                for (int ty = ry; ty < ry + rh; ty++)
                {
                    map[tx, ty] = GetFloorTile();
                }
                pattern = rnd.Next(2) == 1;
                tx++;
            }
        }

        /// <summary>
        /// Clips the rectangle to the grid, floors it, then drops rw*rh*blocked walls at random
        /// cells; repeat hits on one cell mean fewer distinct walls, e.g. a 16x12 region at 0.3
        /// makes 57 drops.
        /// </summary>
        public void GenerateRegion(int rx, int ry, int rw, int rh, double blocked)
        {
            if (rw + rx > width)
                rw = width - rx;
            if (rh + ry > height)
                rh = height - ry;
            for (int tx = rx; tx < rx+rw; tx++)
            {
                for (int ty = ry; ty < ry + rh; ty++)
                {
                    map[tx, ty] = GetFloorTile();
                }
            }

            int blockCount = (int) ((rw * rh) * blocked);
            for (int i = 0; i < blockCount; i++)
            {
                map[rx + rnd.Next(rw), ry + rnd.Next(rh)] = eTileTypes.BLOCKED;
            } 
        }

        /// <summary>
        /// Next(8) gives CLEAR2, CLEAR3 and CLEAR4 one chance in eight each and plain CLEAR the
        /// other five.
        /// </summary>
        public eTileTypes GetFloorTile()
        {
            int which = rnd.Next(8);
            if (which == 1)
                return eTileTypes.CLEAR2;
            if (which == 2)
                return eTileTypes.CLEAR3;
            if (which == 3)
                return eTileTypes.CLEAR4;
            return eTileTypes.CLEAR;
        }

        /// <summary>
        /// Maps a tile to its texture index; fire tiles step through their frames over the first
        /// 1.5 of CysavelState.timeQuad and then hold the last frame.
        /// </summary>
        public int GetTex(eTileTypes tile)
        {
            switch (tile)
            {
                case eTileTypes.BLOCKED:
                    return wallTex;
                case eTileTypes.CLEAR2:
                    return floorBTex;
                case eTileTypes.CLEAR3:
                    return floorCTex;
                case eTileTypes.CLEAR4:
                    return floorDTex;
                case eTileTypes.FIRE:
                    // With 4 frames and timeQuad 0.9, 4*0.9/1.5 = 2.4 picks frame 2.
                    if (CysavelState.timeQuad < 1.5)
                        return fireTex[(int)(fireCount * CysavelState.timeQuad / 1.5)];
                    return fireTex[fireCount-1];
                case eTileTypes.FIRE2:
                    if (CysavelState.timeQuad < 1.5)
                        return fireBTex[(int)(fireBCount * CysavelState.timeQuad / 1.5)];
                    return fireBTex[fireBCount - 1];
            }
            return floorTex;
        }

        /// <summary>
        /// Paints every cell at its column and row times 32 pixels, scaled by 2, at layer depth
        /// 0.3.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            for (int ix = 0; ix < width; ix++)
            {
                for (int iy = 0; iy < height; iy++)
                {

                    CysavelGame.spriteBatch.Draw(CysavelGame.textureList[GetTex(map[ix, iy])],
                                                new Vector2(c_tileW* ix , c_tileH * iy),
                                                CysavelGame.textureList[GetTex(map[ix, iy])].Bounds,
                                                Color.White, 0f, new Vector2(0f, 0f), 2, SpriteEffects.None, 0.3f);
                }
            }
        }


        /// <summary>
        /// Returns the push-out depth for the first wall overlapping the pawn's push box, or zero;
        /// touching a FIRE cell calls TouchDeathTile and returns zero at once.
        /// </summary>
        public Vector2 CheckCollision(Pawn cpawn)
        {
            if (!cpawn.bCollides || !cpawn.bActive)
                return new Vector2(0, 0);

            Rectangle collisionBox = cpawn.RelativeRect(cpawn.Pushbox);
            // Width and Height are reused as inclusive end cells: start cell = pixel / 32, end =
            // size / 32 + start + 1, capped at the last row or column.
            collisionBox.X /= c_tileW;
            collisionBox.Width /= c_tileW;
            // Example: X=70, Width=20 gives cells 2 through 3, one past the cell the box covers,
            // so near-edge tiles are still tested.
            collisionBox.Width += (collisionBox.X + 1);
            collisionBox.Width = Math.Min(collisionBox.Width, width - 1);
            collisionBox.Y /= c_tileH;
            collisionBox.Height /= c_tileH;
            collisionBox.Height += (collisionBox.Y + 1);
            collisionBox.Height = Math.Min(collisionBox.Height, height - 1);
            Rectangle cpBox = cpawn.RelativeRect(cpawn.Pushbox);
            // Cells are scanned column by column, so the first overlapping fire or wall in that
            // order decides the result.
            for (int ix = collisionBox.X; ix <= collisionBox.Width; ix++)
            {
                for (int iy = collisionBox.Y; iy <= collisionBox.Height; iy++)
                {
                    if (map[ix, iy] == eTileTypes.FIRE)
                    {
                        Rectangle tsquare = new Rectangle(ix * QuadrantMap.c_tileW, iy * QuadrantMap.c_tileH, QuadrantMap.c_tileW, QuadrantMap.c_tileH);
                        if (cpBox.Intersects(tsquare))
                        {
                            cpawn.TouchDeathTile();
                            return new Vector2(0,0);
                        }
                    }
                    else if (map[ix, iy] == eTileTypes.BLOCKED)
                    {

                        Rectangle tsquare = new Rectangle(ix * QuadrantMap.c_tileW, iy * QuadrantMap.c_tileH, QuadrantMap.c_tileW, QuadrantMap.c_tileH);
                        if (cpBox.Intersects(tsquare))
                        {
                            // Only one wall's overlap is resolved per call; the pawn may need
                            // further calls to clear other walls.
                            return Actor.GetIntersectionDepth(tsquare, cpBox);
                        }
                    }
                }
            }
            return new Vector2(0, 0);
        }


    }
}

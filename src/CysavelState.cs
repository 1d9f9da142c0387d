/*
 * Runs the gameplay screen, keeping the player, quadrant map, a pool of 24 donut enemies, score,
 * timers and flavor text in static fields that other classes read directly. The constructor builds
 * these objects and loads the text lists, and Initialize must follow it to reset timers, leave
 * only five enemies active and start music. Each Update counts down c_timeToGenerate seconds, then
 * rebuilds the current quadrant, adds 4 points, steps to the next quadrant clockwise and fires
 * that region on the map. DoEnemies draws idle donuts from the pool through GetInactive and places
 * them in a map region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Cysavel
{
    public class CysavelState : UserState
    {
        /// <summary>
        /// Clockwise order; Update increments the value and wraps past BL back to UL.
        /// </summary>
        public enum eQuad { UL, UR, BR, BL };

        /// <summary>
        /// Seconds between quadrant rebuilds; Initialize and every rebuild reset timeRemQuad to
        /// this.
        /// </summary>
        public const double c_timeToGenerate = 4;

        public const float c_playW = 40 * CysavelGame.c_cellW;
        public const float c_playH = 20 * CysavelGame.c_cellH;
        public static Random randomGenerator;
        public static List<Actor> enemyList;

        public static PlayerPawn player;
        public static QuadrantMap map;

        public static double timeQuad;
        public static double timeRemQuad;
        public static eQuad currentQuad;

        /// <summary>
        /// Backing field; Initialize writes it directly so the reset to zero works even while the
        /// player is dead.
        /// </summary>
        public static int _score;
        public static int score
        {
            get { return _score; }
            // Writes are dropped once the player has died, freezing the score, but are accepted
            // while player is null.
            set
            {
                if (!(player!=null && player.bDied == true)) _score = value;
            }
        
        }
        public static string currentFlavorString;

        public static List<string> stringsGameStart;
        public static List<string> stringsPain;
        public static List<string> stringsKill;
        public static List<string> stringsDeath;

        public CysavelState()
        {
            randomGenerator = new Random();
            player = new PlayerPawn();
            map = new QuadrantMap(40, 20);

            currentQuad = eQuad.BR;

            stringsGameStart = FileToStrings(@"Strings\GameStart.txt");
            stringsKill = FileToStrings(@"Strings\Kill.txt");
            stringsPain = FileToStrings(@"Strings\Pain.txt");
            stringsDeath = FileToStrings(@"Strings\Death.txt");

            // The GameStart file needs at least one nonblank line, since an empty list makes
            // Next(0) return 0 and the index fall out of range.
            currentFlavorString = stringsGameStart[randomGenerator.Next(stringsGameStart.Count)];
            

            enemyList = new List<Actor>();
            // Fixed pool; GetInactive reuses these instead of allocating, so no more than 24
            // enemies are ever active.
            for (int i = 0; i < 24; i++)
            {
                enemyList.Add(new DonutPawn());
            }


        }//end constructor

        public override void Initialize()
        {
            timeQuad = 0.00f;
            timeRemQuad = c_timeToGenerate;
            player.Initialize();

            for (int i = 0; i < enemyList.Count; i++)
            {
                enemyList[i].Initialize();
                // Indices 0 to 4 stay active, so five enemies start in play and the rest wait in
                // the pool.
                if (i > 4) enemyList[i].bActive = false; //turn 'em off
                else
                {
                    // Pushes a starting enemy to at least 80 units right of and below the player,
                    // e.g. player X 100 and enemy X 50 gives 180; an enemy already further away
                    // keeps its spot.
                    enemyList[i].Position.X = Math.Max(player.Position.X + 80f, enemyList[i].Position.X);
                    enemyList[i].Position.Y = Math.Max(player.Position.Y + 80f, enemyList[i].Position.Y);
                }
            }

            base.Initialize();

            // Any exception from playback is swallowed, so gameplay still starts without music.
            try
            {
                MediaPlayer.Play(CysavelGame.musicGameplay);
                MediaPlayer.IsRepeating = true;
            }
            catch (Exception) { }

            CysavelGame.soundQuadA.Play();

            _score = 0;
        }

        /// <summary>
        /// Returns the first inactive actor after marking it active and calling Reset, or null when
        /// every actor is in use, so callers must check for null.
        /// </summary>
        public static Actor GetInactive(List<Actor> inList)
        {
            Actor retActor = null;

            for (int i = 0; i < inList.Count; i++)
            {
                if (inList[i].bActive == false)
                {
                    retActor = inList[i];
                    retActor.bActive = true;
                    retActor.Reset();
                    return retActor;
                }
            }
            return retActor;

        }//end GetInactive

        public static List<string> FileToStrings(string Filename)
        {
            AELogger.Log("loading " + Filename,true,false);
            // Paths are written with backslashes and converted to the platform separator here.
            Filename = Filename.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            List<string> ret = new List<string>();

            String line;

            // A missing file throws rather than yielding an empty list.
            if (System.IO.File.Exists(Filename) == false)
            {
                throw(new Exception("No file found. " + Filename));
            }

            System.IO.StreamReader file = System.IO.File.OpenText(Filename);
            line = file.ReadLine();
            while (line != null)
            {
                // Blank lines are skipped, so every entry holds text.
                if (line != "")
                { ret.Add(line); }
                line = file.ReadLine();
            }
            file.Close();
            return ret;
            

        }//end FileToStrings

        public override void  Update(GameTime gameTime)
        {
            if (CysavelGame.kbState.IsKeyDown(Keys.Escape) == true) CysavelGame.instance.Exit();

            player.Update(gameTime);

            for (int i = 0; i < enemyList.Count; i++)
            {
                if (enemyList[i].bActive == true) { enemyList[i].Update(gameTime); }
            }

            // timeQuad counts up since the last rebuild while timeRemQuad counts down and triggers
            // it.
            timeQuad += gameTime.ElapsedGameTime.TotalSeconds;
            timeRemQuad -= gameTime.ElapsedGameTime.TotalSeconds;
            // At most one rebuild per frame; any overshoot below zero is dropped because the timer
            // resets to the full value.
            if (timeRemQuad <= 0.00f)
            {
                
                timeQuad = 0.00f;
                timeRemQuad = c_timeToGenerate;
                // The quadrant built here is the current one, while the region fired below belongs
                // to the next quadrant.
                map.BuildQuadrant(currentQuad);
                score+=4;
                int regionx = 0;
                int regiony = 0;
                int regionw = map.width/2;
                int regionh = map.height/2;

                // B plays with chance 1 in 5, A with 4/5 times 1/5 = 4/25, and C otherwise, 16/25.
                if (randomGenerator.Next(5) == 1)
                {
                    CysavelGame.soundQuadB.Play();
                }
                else if (randomGenerator.Next(5) == 1)
                {
                    CysavelGame.soundQuadA.Play();
                    
                }
                else
                {
                    CysavelGame.soundQuadC.Play();
                }

                currentQuad++;
                if (currentQuad > eQuad.BL)
                {
                    currentQuad = eQuad.UL;
                }

                // UR and BR take the right half, BR and BL the lower half; with the 40 by 20 map,
                // BR fires region (20, 10, 20, 10).
                if(currentQuad == eQuad.UR || currentQuad == eQuad.BR){regionx = regionw;}
                if(currentQuad == eQuad.BR || currentQuad == eQuad.BL){regiony = regionh;}
                map.FireRegion(regionx, regiony, regionw, regionh);

            }


            base.Update(gameTime);
        }//end Update

        /// <summary>
        /// The cast relies on the constructor filling the pool only with DonutPawn; when the pool
        /// runs dry the remaining placements are skipped.
        /// </summary>
        public static void DoEnemies(int x, int y, int num)
        {
            x++;
            y++;

            // Random spread in pixels added to the region's cell origin, which is shifted one cell
            // in each direction above.
            int w = 598;
            int h = 278;
            for (int i = 0; i < num; i++)
            {
                // GetInactive calls Reset before the position is set below, so Reset cannot
                // overwrite the spawn point.
                DonutPawn donut = (DonutPawn)GetInactive(enemyList);
                if (donut != null)
                {
                    donut.Position.X = randomGenerator.Next(w) + (x * CysavelGame.c_cellW);
                    donut.Position.Y = randomGenerator.Next(h) + (y * CysavelGame.c_cellH);
                    // A nonzero correction means the donut overlaps the map; one random retry
                    // follows, then the centre of the spread, which is not checked again.
                    Vector2 fix = map.CheckCollision(donut);

                    if (fix.X != 0.00f || fix.Y != 0.00f){
                        donut.Position.X = randomGenerator.Next(w) + (x * CysavelGame.c_cellW);
                        donut.Position.Y = randomGenerator.Next(h) + (y * CysavelGame.c_cellH);
                    fix = map.CheckCollision(donut);

                    if (fix.X != 0.00f || fix.Y != 0.00f){
                        donut.Position.X = (w*0.5f) + (x * CysavelGame.c_cellW);
                        donut.Position.Y = (h*0.5f) + (y * CysavelGame.c_cellH);
                            
                        }

                    }

                }

            }//end for

        }//end DoEnemies

        /// <summary>
        /// Map first, then enemies, then the player, so the text drawn last sits on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            map.Draw(gameTime);

            for (int i = 0; i < enemyList.Count; i++)
            {
                if (enemyList[i].bActive == true) { enemyList[i].Draw(gameTime); }
            }

            player.Draw(gameTime);

            // Adding 0.4 before "0" formatting shows 3.2 seconds left as 4 and 0.05 as 0.
            Actor.DrawString("TIME: " + (timeRemQuad + 0.4).ToString("0"), new Vector2(300f, 642f), Color.Green, 0.9f, true);
            Actor.DrawString("SCORE: " + score, new Vector2(500f, 642f), Color.Green, 0.9f, true);

            Actor.DrawString(currentFlavorString, new Vector2(20f, 682f), Color.LightGreen, 0.90f, true);

            base.Draw(gameTime);
        }//end Draw
    }//end CysavelState
}//end Cysavel namespace

/*
 * Gives game objects a shared frame-animation table, per-instance animation playback, movement and
 * sprite drawing, plus static helpers for text, debug outlines and rectangle overlap. LoadContent
 * must run once, after CysavelGame has filled its texture lists: it reads each text file in
 * Content/Anim into a list of frames that point into CysavelGame.textureList by index. Each frame,
 * Update advances the timer and the frame and moves the actor by Velocity. Draw renders the
 * current frame through CysavelGame.spriteBatch, so it belongs between that batch's Begin and End.
 * Subclasses hook in through Reset, OnAnimEnd and the virtual Update and Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


namespace Cysavel
{
    public class Actor
    {
        /// <summary>
        /// Shared line renderer used by DrawRectangle; LoadContent creates it from the game's
        /// graphics device.
        /// </summary>
        public static PrimitiveBatch primitiveBatch;

        /// <summary>
        /// One step of an animation: which texture to show and for how many seconds. A duration of
        /// 0 means Update never leaves the frame.
        /// </summary>
        public struct AnimFrame
        {
            public int textureIndex;
            public double duration;
        }

        public Vector2 Position;
        public Vector2 Velocity;

        /// <summary>
        /// Every loaded animation, in the same order as animNameList, so one index from
        /// GetAnimFromName selects both; currentAnim and currentFrame index into this shared table.
        /// </summary>
        public static List<List<AnimFrame>> animList;
        public static List<String> animNameList;

        /// <summary>
        /// Seconds spent on the current frame; set back to 0 whenever the frame or the animation
        /// changes.
        /// </summary>
        public double animTime;

        public int currentFrame;
        public int currentAnim;

        public bool bActive;
        public Color drawColor;
        /// <summary>
        /// Sort key for the sprite batch, which CysavelGame begins in FrontToBack mode, so larger
        /// values are drawn later and appear on top.
        /// </summary>
        public float layerDepth;

        /// <summary>
        /// When set, Position is the centre of the drawn sprite instead of its top-left corner.
        /// </summary>
        public bool bDrawFromCenter;
        public bool bFlipSprite;

        /// <summary>
        /// Latch for PlaySound so a sound plays once per animation; Reset and a change of animation
        /// clear it.
        /// </summary>
        public bool bPlayedSound;

        public enum eFacing
        {
            Up,
            Down,
            Left,
            Right,
        }

        public static void LoadContent()
        {
            primitiveBatch = new PrimitiveBatch(CysavelGame.graphics.GraphicsDevice);

            // Files other than .txt in the folder are skipped, so the list capacity is only an
            // upper bound.
            String[] animFiles = Directory.GetFiles(Path.Combine("Content", "Anim"));
            AELogger.Log("loading " + animFiles.Length + " anim txt files ");
            animNameList = new List<string>(animFiles.Length);
            animList = new List<List<AnimFrame>>();

            for (int i = 0; i < animFiles.Length; i++)
            {
                if (animFiles[i].EndsWith(".txt"))
                {
                    AELogger.Log("loading " + animFiles[i]);
                    List<AnimFrame> currentAnimList = new List<AnimFrame>();

                    if (!System.IO.File.Exists(animFiles[i]))
                        throw new Exception("No file found. " + animFiles[i]);

                    using StreamReader fileStream = System.IO.File.OpenText(animFiles[i]);
                    String fileLine = fileStream.ReadLine();
                    while (fileLine != null)
                    {
                        // Blank lines are ignored, so they may separate frames freely.
                        if (fileLine != "")
                        {
                            String[] lineSplit = fileLine.Split(';');
                            // Each line is "sprite;frames". The sprite name is prefixed and
                            // lower-cased so it matches the keys built in CysavelGame.LoadContent,
                            // which must run first.
                            lineSplit[0] = ("Sprites\\" + lineSplit[0]).ToLower();

                            bool bFound = false;
                            // Linear search over every texture name; a matching name appends a
                            // frame that points at that texture's index.
                            for (int j = 0; j < CysavelGame.textureNameList.Count; j++)
                            {
                                if (lineSplit[0].Equals(CysavelGame.textureNameList[j]))
                                {
                                    //succeeded
                                    AnimFrame newFrame = new AnimFrame();
                                    // The value counts 60ths of a second, so 6 becomes 0.1
                                    // seconds. If the text does not parse, the duration stays 0
                                    // and the frame never advances.
                                    double.TryParse(lineSplit[1], out newFrame.duration);
                                    newFrame.duration /= 60.0;
                                    newFrame.textureIndex = j;
                                    currentAnimList.Add(newFrame);
                                    bFound = true;
                                }
                            }

                            // A frame naming a sprite that was not loaded stops all loading with
                            // an exception, after the name is logged.
                            if (!bFound)
                            {
                                AELogger.Log("missing sprite! " + lineSplit[0]);
                                throw new Exception();
                            }
                            
                        }
                        fileLine = fileStream.ReadLine();
                    }
                    fileStream.Close();
                    // The animation's key is the file path without .txt, with forward slashes
                    // turned into backslashes and lower-cased, so a path such as
                    // Content\Anim\Run.txt becomes content\anim\run; GetAnimFromName needs exactly
                    // this form.
                    animNameList.Add(animFiles[i].Substring(0, animFiles[i].Length - 4).Replace('/', '\\').ToLower());
                    // Added right after its name so both lists keep matching indices.
                    animList.Add(currentAnimList);
                }
            }
        }
        
        public Actor()
        {
            Position = new Vector2(0, 0);

            bActive = true;
        }

        /// <summary>
        /// Initialization is only a Reset; anything that must survive a Reset, such as Pawn's
        /// boxes, is set in overrides before calling here.
        /// </summary>
        public virtual void Initialize()
        {
            Reset();
        }

        /// <summary>
        /// Returns the actor to a fresh, visible state at the origin: standing still on frame 0 of
        /// animation 0, with default colour, depth and draw mode.
        /// </summary>
        public virtual void Reset()
        {
            bPlayedSound = false;

            bActive = true;
            animTime = 0;

            drawColor = Color.White;

            currentFrame = 0;
            currentAnim = 0;

            layerDepth = 0.5f;

            bDrawFromCenter = true;

            bFlipSprite = false;

            Position.X = 0;
            Position.Y = 0;

            Velocity.X = 0;
            Velocity.Y = 0;
        }

        public virtual void Update(GameTime gameTime)
        {
            animTime += gameTime.ElapsedGameTime.TotalSeconds; //time passed since last updated
            // A zero duration holds the frame indefinitely. At most one frame is advanced per
            // call, and time beyond the duration is dropped because animTime goes back to 0.
            if (animList[currentAnim][currentFrame].duration != 0 && 
                animTime >= animList[currentAnim][currentFrame].duration) //time to advance frame
            {
                currentFrame++;
                animTime = 0;

                // Past the last frame, OnAnimEnd decides what happens; the base version loops back
                // to frame 0.
                if (currentFrame >= animList[currentAnim].Count)
                {
                    OnAnimEnd();
                }
            }

            // Velocity is in pixels per second, scaled by the real elapsed time because the game
            // does not use a fixed time step.
            Position.X += Velocity.X * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Position.Y += Velocity.Y * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public virtual void OnAnimEnd()
        {
            currentFrame = 0;
        }

        public virtual void Draw(GameTime gameTime)
        {
            // Textures are drawn at scale 2, so offsetting by one full width and height puts the
            // centre of the doubled sprite on Position: a 16x16 texture at (100,100) covers
            // (84,84) to (116,116).
            if (bDrawFromCenter)
            {
                CysavelGame.spriteBatch.Draw
               (
                   CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex],
                   Position - new Vector2(CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex].Width, CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex].Height),
                   CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex].Bounds,
                   drawColor,
                   0,
                   new Vector2(0.0f, 0.0f),
                   2.0f,                                                    //sprite scale
                   (bFlipSprite) ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                   layerDepth
               );
            }
            else
            {
                // Here Position is the top-left corner of the doubled sprite.
                CysavelGame.spriteBatch.Draw
                (
                    CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex],
                    Position,                                                   //destination hotspot
                    CysavelGame.textureList[(animList[currentAnim])[currentFrame].textureIndex].Bounds,           //source rectangle
                    drawColor,
                    0,                                                        //angle
                    new Vector2(0.0f, 0.0f),
                    2.0f,                                                    //sprite scale
                    (bFlipSprite) ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    layerDepth
                );
            }
        }

        /// <summary>
        /// With bPosition set, loc is the text's top-left corner, because adding half the measured
        /// size cancels the centred origin; otherwise the text is centred on loc. The default depth
        /// of 0.52 lies just above the 0.5 that Reset gives actors.
        /// </summary>
        public static void DrawString(String input, Vector2 loc, Color dcolor, float layerDepth = 0.52f, bool bPosition = true)
        {
            if (bPosition)
            {
                CysavelGame.spriteBatch.DrawString
                (
                    CysavelGame.font,
                    input,
                    loc + (CysavelGame.font.MeasureString(input) / 2.0f),                                               //hotspot
                    dcolor,
                    0,                                                        //angle
                    CysavelGame.font.MeasureString(input) / 2.0f,
                    1.0f,                                                    //sprite scale
                    SpriteEffects.None,
                    layerDepth
                );
            }
            else
            {
                CysavelGame.spriteBatch.DrawString
                (
                    CysavelGame.font,
                    input,
                    loc,                                               //hotspot
                    dcolor,
                    0,                                                        //angle
                    CysavelGame.font.MeasureString(input) / 2.0f,
                    1.0f,                                                    //sprite scale
                    SpriteEffects.None,
                    layerDepth
                );
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the keys built in LoadContent, such as
        /// content\anim\run; an unknown name throws.
        /// </summary>
        public static int GetAnimFromName(String name)
        {
            for (int i = 0; i < animNameList.Count; i++)
            {
                if (name.Equals(animNameList[i]))
                    return i;
            }
            throw new Exception();
        }

        /// <summary>
        /// Asking for the animation already playing does nothing, so calling this every frame does
        /// not restart it. A real change starts again at frame 0 and re-arms PlaySound.
        /// </summary>
        public void SetCurrentAnim(int animnumber)
        {
            if (currentAnim == animnumber)
                return;
            bPlayedSound = false;
            currentAnim = animnumber;
            currentFrame = 0;
            animTime = 0;
        }

        /// <summary>
        /// Scales each velocity axis separately; for example (-1, 1) reverses horizontal motion
        /// only.
        /// </summary>
        public virtual void multVel(float x, float y)
        {
            Velocity.X *= x;
            Velocity.Y *= y;
        }

        /// <summary>
        /// Moves a box given relative to Position into world space, truncating the position to
        /// whole pixels: Position (100.7, 50.2) with box (-25,-25,50,50) gives (75,25,50,50).
        /// </summary>
        public Rectangle RelativeRect(Rectangle source)
        {
            return new Rectangle(
                source.X + (int)Position.X,
                source.Y + (int)Position.Y,
                source.Width,
                source.Height
                );
        }

        /// <summary>
        /// Draws the outline as a line list, where each pair of vertices is one edge, so four edges
        /// take eight vertices in one Begin and End.
        /// </summary>
        public static void DrawRectangle(Rectangle rect, Color color)
        {
            primitiveBatch.Begin(PrimitiveType.LineList);

            primitiveBatch.AddVertex(new Vector2(rect.Left, rect.Top), color);
            primitiveBatch.AddVertex(new Vector2(rect.Left, rect.Bottom), color);
            primitiveBatch.AddVertex(new Vector2(rect.Left, rect.Bottom), color);
            primitiveBatch.AddVertex(new Vector2(rect.Right, rect.Bottom), color);
            primitiveBatch.AddVertex(new Vector2(rect.Right, rect.Bottom), color);
            primitiveBatch.AddVertex(new Vector2(rect.Right, rect.Top), color);
            primitiveBatch.AddVertex(new Vector2(rect.Right, rect.Top), color);
            primitiveBatch.AddVertex(new Vector2(rect.Left, rect.Top), color);
            
            primitiveBatch.End();
        }


        /// <summary>
        /// Returns how far A overlaps B on each axis, signed so that adding it to A's position
        /// separates them; rectangles that only touch or do not meet give zero. For A (0,0,10,10)
        /// and B (6,0,10,10): the centres are 5 and 11, distanceX is -6 and the minimum is 10, so
        /// depthX is -10 + 6 = -4.
        /// </summary>
        public static Vector2 GetIntersectionDepth(Rectangle rectA, Rectangle rectB)
        {
            // Calculate half sizes.
            float halfWidthA = rectA.Width / 2.0f;
            float halfHeightA = rectA.Height / 2.0f;
            float halfWidthB = rectB.Width / 2.0f;
            float halfHeightB = rectB.Height / 2.0f;

            // Calculate centers.
            Vector2 centerA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
            Vector2 centerB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

            // Calculate current and minimum-non-intersecting distances between centers.
            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            // If we are not intersecting at all, return (0, 0).
            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;

            // Calculate and return intersection depths.
            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
            return new Vector2(depthX, depthY);
        }

        /// <summary>
        /// Plays the sound only on the first call since the last Reset or change of animation.
        /// </summary>
        public void PlaySound(SoundEffect s)
        {
            if (!bPlayedSound)
            {
                bPlayedSound = true;
                s.Play();
            }
        }

    }
}

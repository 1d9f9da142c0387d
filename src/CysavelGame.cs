/*
 * Hosts the game loop: it sets up a 1280x720 window with a variable time step and loads every
 * texture, the font, the music and the sound effects into static fields that the rest of the game
 * reads. Each Update and Draw is forwarded to whichever UserState is in currentState. LoadContent
 * fixes the start-up order: textures first, then Actor.LoadContent, which matches animation frames
 * against the texture names, then the map, then the current state. Input is sampled once per
 * Update into static fields before the state updates, so all code in a frame sees the same input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cysavel
{
    public class CysavelGame : Game
    {
        public const int BackBufferWidth = 1280; public const int BackBufferHeight = 720;
        /// <summary>
        /// Map cells share the size of QuadrantMap tiles.
        /// </summary>
        public const int c_cellW = QuadrantMap.c_tileW; public const int c_cellH = QuadrantMap.c_tileH;

        public static bool bDrawDebug = false;

        /// <summary>
        /// Static handle to the running game, set in the constructor.
        /// </summary>
        public static CysavelGame instance;
        public static UserState currentState;

        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;

        /// <summary>
        /// Loaded textures and their lookup keys, kept at matching indices; Actor frames store an
        /// index into textureList.
        /// </summary>
        public static List<Texture2D> textureList;
        public static List<String> textureNameList;
        
        public static SpriteFont font;

        public static KeyboardState kbState;
        public static GamePadState gpState;
        public static MouseState mouseState;

        public static Song musicGameplay;
        
        public static SoundEffect soundFall;
        public static SoundEffect soundProj;
        public static SoundEffect soundProjHit;
        public static SoundEffect soundProjAlt;
        public static SoundEffect soundProjHitAlt;
        public static SoundEffect soundQuadA;
        public static SoundEffect soundQuadB;
        public static SoundEffect soundQuadC;

        public CysavelGame()
        {
            instance = this;
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = BackBufferWidth;
            graphics.PreferredBackBufferHeight = BackBufferHeight;

            // Update and Draw run once per frame as fast as possible with no vsync, so movement
            // must scale by elapsed time, as Actor.Update does.
            IsFixedTimeStep = false;
            graphics.SynchronizeWithVerticalRetrace = false;

            Window.Title = "Hamburger In Hell";

            // The menu is the first state; it is created here but initialized only at the end of
            // LoadContent, once content exists.
            currentState = new MenuState();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Font\\TestFont");

            String[] spriteFiles =  Directory.GetFiles(Path.Combine("Content", "Sprites"));
            textureNameList = new List<String>(spriteFiles.Length);
            textureList = new List<Texture2D>(spriteFiles.Length);


            for (int i = 0; i < spriteFiles.Length; i++)
            {
                if (spriteFiles[i].EndsWith(".xnb"))
                {
                    // Drops the leading Content folder and its separator (8 characters) and then
                    // the .xnb extension, leaving a name such as Sprites\foo that the content
                    // manager loads relative to its root.
                    spriteFiles[i] = spriteFiles[i].Substring(8);
                    spriteFiles[i] = spriteFiles[i].Substring(0, spriteFiles[i].Length - 4);
                    AELogger.Log("loading " + spriteFiles[i]);
                    // The key is lower-cased and uses backslashes, the same form Actor.LoadContent
                    // builds from the animation files.
                    textureNameList.Add(spriteFiles[i].Replace('/', '\\').ToLower());
                    textureList.Add(Content.Load<Texture2D>(spriteFiles[i]));
                }
            }

            musicGameplay = Content.Load<Song>("Music\\5");

            soundFall = Content.Load<SoundEffect>("Sound\\burgerfalling");
            soundProj = Content.Load<SoundEffect>("Sound\\proj");
            soundProjAlt= Content.Load<SoundEffect>("Sound\\projalt");
            soundProjHit = Content.Load<SoundEffect>("Sound\\projhit");
            soundProjHitAlt = Content.Load<SoundEffect>("Sound\\projhitalt");

            soundQuadA = Content.Load<SoundEffect>("Sound\\quadrant explosion2");
            soundQuadB = Content.Load<SoundEffect>("Sound\\quadrant explosion3");
            soundQuadC = Content.Load<SoundEffect>("Sound\\quadrant explosion4");

            // Scales the current master volume rather than setting a fixed level.
            SoundEffect.MasterVolume *= 0.9f;

            Actor.LoadContent();
            QuadrantMap.Initialize();

            currentState.Initialize();

            GC.Collect();
        }

        protected override void UnloadContent()
        {
        }
        

        protected override void Update(GameTime gameTime)
        {
            kbState = Keyboard.GetState();
            gpState = GamePad.GetState(PlayerIndex.One);

            mouseState = Mouse.GetState();

            currentState.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // FrontToBack sorts by layer depth so that higher depths draw on top; PointClamp keeps
            // the doubled pixel art unfiltered.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);

            currentState.Draw(gameTime);

            if (bDrawDebug)
            {
                // The frame rate is the inverse of the last frame's duration, shown with one
                // decimal, and turns darker red while the game reports running slowly.
                spriteBatch.DrawString
                    (
                        font,
                        (1.0 / gameTime.ElapsedGameTime.TotalSeconds).ToString(".0") + " fps",
                        new Vector2(100, 70),
                        gameTime.IsRunningSlowly ? Color.DarkRed : Color.Red,
                        0,                                                        //angle
                        font.MeasureString((1.0 / gameTime.ElapsedGameTime.TotalSeconds).ToString(".0") + " fps") / 2.0f,
                        1.0f,                                                    //sprite scale
                        SpriteEffects.None,
                        0.9f
                    );
            }
            spriteBatch.End();
            Actor.primitiveBatch.Flush();

            base.Draw(gameTime);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Cysavel;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cysavel.Tests
{
    /// <summary>
    /// One real CysavelGame for the whole run, started with RunOneFrame. Its OpenGL context belongs
    /// to the thread that made it, so every test runs its body on that thread through Run.
    /// </summary>
    public static class TestGame
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static CysavelGame game;
        public static UserState firstState;

        static TestGame()
        {
            BlockingCollection<Action> queue = work;
            Thread thread = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action test)
        {
            if (game == null)
            {
                Action body = test;
                test = () =>
                {
                    Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                    game = new CysavelGame();
                    game.RunOneFrame();
                    firstState = CysavelGame.currentState;
                    body();
                };
            }
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { test(); } catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void Press(params Keys[] keys)
        {
            CysavelGame.kbState = new KeyboardState(keys);
            CysavelGame.gpState = GamePadState.Default;
            CysavelGame.mouseState = new MouseState();
        }

        /// <summary>Updates the current state in steps of dt until the given time has passed.</summary>
        public static void Step(double seconds, double dt = 1.0 / 60.0)
        {
            for (double t = 0; t < seconds - 1e-9; t += dt)
                CysavelGame.currentState.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(dt)));
        }

        /// <summary>Presses fire on the menu, as a player does, and returns the new round.</summary>
        public static CysavelState StartRound(bool withDonuts = false)
        {
            CysavelGame.currentState = new MenuState();
            Press(Keys.Space);
            CysavelGame.currentState.Update(new GameTime());
            Press();
            if (!withDonuts)
                foreach (Actor donut in CysavelState.enemyList) donut.bActive = false;
            return (CysavelState)CysavelGame.currentState;
        }

        /// <summary>Makes the tiles within radius of a pixel plain floor.</summary>
        public static void ClearAround(Vector2 pixel, int radius)
        {
            int cx = (int)pixel.X / QuadrantMap.c_tileW, cy = (int)pixel.Y / QuadrantMap.c_tileH;
            for (int x = Math.Max(0, cx - radius); x <= Math.Min(39, cx + radius); x++)
                for (int y = Math.Max(0, cy - radius); y <= Math.Min(19, cy + radius); y++)
                    CysavelState.map.map[x, y] = QuadrantMap.eTileTypes.CLEAR;
        }

        /// <summary>Draws one frame through the game's own Draw and reads the back buffer.</summary>
        public static Color[] Frame()
        {
            typeof(Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(game, new object[] { new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0)) });
            Color[] pixels = new Color[CysavelGame.BackBufferWidth * CysavelGame.BackBufferHeight];
            game.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>Counts the pixels of the given colour inside a rectangle of a frame.</summary>
        public static int Count(Color[] pixels, Rectangle area, Color color)
        {
            int n = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (pixels[y * CysavelGame.BackBufferWidth + x] == color) n++;
            return n;
        }

        public static bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game); }
            set { typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, value); }
        }
    }
}

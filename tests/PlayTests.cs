/*
 * Drives the real game through the TestGame helpers. Each test starts its own round from a fresh
 * MenuState with StartRound, fakes input with Press, advances time with Step and, where it checks
 * drawing, renders with Frame and counts pixels of one exact colour inside a screen rectangle with
 * Count. The game's state is reached through static fields on CysavelGame and CysavelState, so a
 * test sets up what it needs instead of relying on an earlier one. Run executes every body on the
 * single thread that owns the graphics context.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Cysavel.Tests.TestGame;

namespace Cysavel.Tests
{
    /// <summary>One test for each thing the player does, each driving the real game's states.</summary>
    public class PlayTests
    {
        [Fact]
        public void StartLoadsEverythingAndShowsTheMenu()
        {
            // Whichever test calls Run first creates the game and runs one frame before its body,
            // and firstState is the state that frame left current.
            Run(() =>
            {
                Assert.Equal("Hamburger In Hell", game.Window.Title);
                // Frame and Count index pixels as y * BackBufferWidth + x, so every rectangle in
                // these tests assumes this 1280 by 720 buffer.
                Assert.Equal(new Point(1280, 720), new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight));
                Assert.Contains("sprites\\grdtileplain", CysavelGame.textureNameList);
                Assert.Equal(18, Actor.animNameList.Count);
                Assert.NotNull(CysavelGame.font);
                Assert.NotNull(CysavelGame.musicGameplay);
                // Passing null as the expected item checks that every listed sound effect was
                // loaded.
                Assert.DoesNotContain(null, new[] { CysavelGame.soundFall, CysavelGame.soundProj, CysavelGame.soundProjAlt, CysavelGame.soundProjHit,
                    CysavelGame.soundProjHitAlt, CysavelGame.soundQuadA, CysavelGame.soundQuadB, CysavelGame.soundQuadC });
                Assert.IsType<MenuState>(firstState);

                // Other tests replace currentState, so the startup menu is made current again
                // before drawing.
                CysavelGame.currentState = firstState;
                Color[] frame = Frame();
                // Each menu check only needs one pixel of this exact colour inside its rectangle.
                Color menu = new Color(255, 174, 0);
                Assert.True(Count(frame, new Rectangle(320, 220, 200, 20), menu) > 0, "title");
                Assert.True(Count(frame, new Rectangle(440, 300, 400, 60), menu) > 0, "controls");
                Assert.True(Count(frame, new Rectangle(320, 400, 400, 120), menu) > 0, "credits");
            });
        }

        [Fact]
        public void FireStartsAFreshRoundAndEscapeExits()
        {
            Run(() =>
            {
                // Two fire presses on the menu must yield two different round objects, so a second
                // start builds a new round rather than returning the first.
                CysavelState first = StartRound();
                Assert.NotSame(first, StartRound());

                CysavelGame.currentState = new MenuState();
                // Press comes first because it resets the gamepad to its default; the next line
                // then sets only the left trigger, so the menu must accept the trigger as fire.
                Press();
                CysavelGame.gpState = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.LeftTrigger);
                CysavelGame.currentState.Update(new GameTime());
                Assert.IsType<CysavelState>(CysavelGame.currentState);

                CysavelGame.currentState = new MenuState();
                Press(Keys.Escape);
                CysavelGame.currentState.Update(new GameTime());
                Assert.IsType<MenuState>(CysavelGame.currentState);
                Assert.True(ExitRequested);
                // The exit flag is cleared because the game object is shared by every later test.
                ExitRequested = false;
            });
        }

        [Fact]
        public void RoundStartBuildsMapPlayerDonutsAndHud()
        {
            Run(() =>
            {
                // Keeps the donuts the round spawned instead of deactivating them as StartRound
                // otherwise does.
                StartRound(withDonuts: true);
                QuadrantMap map = CysavelState.map;
                Assert.Equal(40, map.width);
                Assert.Equal(20, map.height);
                // The bottom-right quadrant, tiles x 20 to 39 and y 10 to 19, starts fully on
                // fire.
                for (int x = 20; x < 40; x++)
                    for (int y = 10; y < 20; y++)
                        Assert.Equal(QuadrantMap.eTileTypes.FIRE, map.map[x, y]);
                // The path is carved from (9,4) to the right edge's third.
                Assert.NotEqual(QuadrantMap.eTileTypes.BLOCKED, map.map[9, 4]);
                Assert.Equal(new Vector2(326, 166), CysavelState.player.Position);
                // With withDonuts set, the new round has five active donuts.
                Assert.Equal(5, CysavelState.enemyList.Count(e => e.bActive));
                Assert.Contains(CysavelState.currentFlavorString, CysavelState.stringsGameStart);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                Color[] frame = Frame();
                // The HUD text is checked only by the presence of green pixels in the bottom strip
                // of the screen.
                Assert.True(Count(frame, new Rectangle(10, 642, 120, 20), Color.Green) > 0, "health");
                Assert.True(Count(frame, new Rectangle(300, 642, 100, 20), Color.Green) > 0, "time");
                Assert.True(Count(frame, new Rectangle(500, 642, 120, 20), Color.Green) > 0, "score");
                Assert.True(Count(frame, new Rectangle(20, 682, 300, 20), Color.LightGreen) > 0, "flavour line");
            });
        }

        [Fact]
        public void KeysMoveAndTurnThePlayerUntilAWallStopsIt()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                // Clearing six tiles around the player keeps walls and fire out of the way of the
                // movement checks.
                ClearAround(player.Position, 6);
                Press(Keys.D);
                // Step(0.25) runs 15 updates of 1/60 s, so a gain of 40 to 50 pixels means a speed
                // between 160 and 200 pixels a second.
                Step(0.25);
                Assert.InRange(player.Position.X, 326 + 40, 326 + 50);
                Assert.Equal(Actor.eFacing.Right, player.facing);
                Assert.False(player.bFlipSprite);

                // Turning left keeps the right-walking animation and sets bFlipSprite, so left
                // movement is drawn by mirroring.
                Press(Keys.Left);
                Step(0.1);
                Assert.Equal(Actor.eFacing.Left, player.facing);
                Assert.True(player.bFlipSprite);
                Assert.Equal(PlayerPawn.animWalking_R, player.currentAnim);

                // A wall column two tiles right of the player stops it.
                int wallX = (int)player.Position.X / 32 + 2;
                // The wall covers rows 0 to 9, the whole top half, so the player cannot slip past
                // it.
                for (int y = 0; y < 10; y++) CysavelState.map.map[wallX, y] = QuadrantMap.eTileTypes.BLOCKED;
                Press(Keys.NumPad6);
                Step(1);
                // The push box's right edge may reach at most one pixel past the wall's left edge.
                Assert.True(player.Position.X + player.Pushbox.Right <= wallX * 32 + 1, "wall");

                // The play area's top edge stops it too.
                Press(Keys.W);
                // Two seconds upward is long enough to reach the top, where the push box's top
                // edge rests at y 0, so Position.Y equals -Pushbox.Y.
                Step(2);
                Assert.Equal(-player.Pushbox.Y, player.Position.Y);
            });
        }

        [Fact]
        public void HoldingFireThrowsOnionsThatHitDonuts()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                ClearAround(player.Position, 5);
                Press(Keys.Z);
                // One update with Z held is enough to throw the first onion.
                Step(1.0 / 60.0);
                OnionProj onion = (OnionProj)player.onions.Single(o => o.bActive);
                Step(0.1);
                // The player has not turned since the round began, so a downward-moving onion
                // shows the direction it starts out facing.
                Assert.True(onion.Position.Y > player.Position.Y && onion.Velocity.Y > 0, "thrown the way the player faces");
                Assert.Single(player.onions, o => o.bActive);
                Step(0.3);
                // After about 0.4 seconds of holding fire, a second onion is in flight alongside
                // the first.
                Assert.Equal(2, player.onions.Count(o => o.bActive));

                // An onion on a donut: damage, knockback, heal and score.
                Press();
                // Releasing fire and waiting two seconds lets the earlier onions finish before the
                // hit test.
                Step(2);
                // GetInactive activates the donut it returns, so this adds exactly one live donut
                // to the round.
                DonutPawn donut = (DonutPawn)CysavelState.GetInactive(CysavelState.enemyList);
                // No tracking pull and no velocity keep the donut still, 70 pixels below the
                // player in the path of the thrown onions.
                donut.trackingGravity = 0;
                donut.Velocity = Vector2.Zero;
                donut.Position = player.Position + new Vector2(0, 70);
                // A large health value keeps the donut alive through every hit in this check.
                donut.Health = 1000;
                player.Health = 50;
                int score = CysavelState.score;
                Press(Keys.Z);
                Step(0.25);
                Assert.InRange(donut.Health, 1000 - 169, 1000 - 49);
                Assert.True(donut.Velocity.Y > 0, "knockback");
                // The player starts at 50, so a hit must heal it by between 1 and 1.5.
                Assert.InRange(player.Health, 51, 51.5);
                Assert.Equal(score + 1, CysavelState.score);

                // A killing hit scores 20 and shows a line from Kill.txt.
                Press();
                Step(0.5);
                donut.Health = 1;
                donut.Velocity = Vector2.Zero;
                donut.Position = player.Position + new Vector2(0, 70);
                score = CysavelState.score;
                Press(Keys.Z);
                Step(0.25);
                Assert.True(donut.bDied);
                // The kill adds 20 to the score in total.
                Assert.Equal(score + 20, CysavelState.score);
                Assert.Contains(CysavelState.currentFlavorString, CysavelState.stringsKill);

                // Away from any edge, the dying donut drifts on; it does not turn back every frame.
                float x = donut.Position.X;
                // At 60 pixels a second, 0.1 s should move the donut about 6 pixels; the check
                // asks for more than 4.
                donut.Velocity.X = 60;
                Step(0.1);
                Assert.True(donut.bDied && donut.Position.X - x > 4, "a dying donut drifts");
            });
        }

        [Fact]
        public void DonutsChaseBounceAndHurtThePlayer()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                ClearAround(player.Position, 6);
                DonutPawn donut = (DonutPawn)CysavelState.GetInactive(CysavelState.enemyList);
                donut.trackingGravity = DonutPawn.c_defaultGravity;
                donut.Velocity = Vector2.Zero;
                // The donut starts 100 pixels to the player's right, so a pull toward the player
                // gives it a negative X velocity.
                donut.Position = player.Position + new Vector2(100, 0);
                Step(0.2);
                Assert.True(donut.Velocity.X < 0, "pulled toward the player");

                // The play area's edge bounces it back.
                ClearAround(new Vector2(5, 100), 2);
                // Tile (0,3) has been cleared and the donut is 5 pixels from the left edge moving
                // left, so it reaches the edge within two updates.
                donut.Position = new Vector2(5, 100);
                donut.Velocity = new Vector2(-50, 0);
                Step(2.0 / 60.0);
                Assert.True(donut.Velocity.X > 0, "bounced");

                // Touching costs 17 to 48 health once, tints the player and scores.
                Step(0.6);
                player.Health = 100;
                int score = CysavelState.score;
                donut.Position = player.Position;
                donut.Velocity = Vector2.Zero;
                Step(0.3);
                // The donut overlaps the player for 0.3 seconds, yet the score rising by only 1
                // shows the contact counted once.
                Assert.InRange(player.Health, 100 - 48, 100 - 17 + 1);
                Assert.Equal(score + 1, CysavelState.score);
                Assert.Contains(CysavelState.currentFlavorString, CysavelState.stringsPain);
                Assert.NotEqual(Color.White, player.drawColor);

                // Health comes back at 0.36 a second.
                donut.bActive = false;
                double health = player.Health;
                Step(1);
                Assert.InRange(player.Health - health, 0.35, 0.37);
            });
        }

        [Fact]
        public void EveryFourSecondsTheFireMovesOn()
        {
            Run(() =>
            {
                StartRound();
                QuadrantMap map = CysavelState.map;
                // The round starts with BR on fire; the fire then goes on in the order UL, UR, BR, BL.
                CysavelState.eQuad[] order = { CysavelState.eQuad.BL, CysavelState.eQuad.UL, CysavelState.eQuad.UR, CysavelState.eQuad.BR };
                // Turning off the player's map collision keeps the moving fire from ending the
                // round during the sixteen seconds of this test.
                CysavelState.player.bCollides = false;
                // Each pass waits four seconds and expects currentQuad to be the next entry, so
                // from the BR start the checked sequence is BL, UL, UR, then BR again.
                foreach (CysavelState.eQuad quad in order)
                {
                    // Donuts are deactivated first so the count below sees only those spawned by
                    // the quadrant rebuild.
                    foreach (Actor donut in CysavelState.enemyList) donut.bActive = false;
                    int score = CysavelState.score;
                    // Runs 8 updates of half a second, over which the score must rise by 4.
                    Step(4, 0.5);
                    Assert.Equal(score + 4, CysavelState.score);
                    Assert.Equal(quad, CysavelState.currentQuad);
                    Assert.True(CysavelState.enemyList.Count(e => e.bActive) > 0, "donuts spawn in the rebuilt quadrant");
                    // Quadrant origins in tiles: UR and BR start at x 20, BR and BL at y 10, so BL
                    // covers x 0 to 19 and y 10 to 19.
                    int qx = quad == CysavelState.eQuad.UR || quad == CysavelState.eQuad.BR ? 20 : 0;
                    int qy = quad == CysavelState.eQuad.BR || quad == CysavelState.eQuad.BL ? 10 : 0;
                    for (int x = qx; x < qx + 20; x++)
                        for (int y = qy; y < qy + 10; y++)
                            Assert.Contains(map.map[x, y], new[] { QuadrantMap.eTileTypes.FIRE, QuadrantMap.eTileTypes.FIRE2 });
                }
            });
        }

        [Fact]
        public void DeathEndsTheRoundAndEGoesBackToTheMenu()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                // Clearing around the player keeps map tiles from changing its death animation or
                // position.
                ClearAround(player.Position, 3);
                // Waits out the invincible start so TakeDamage is accepted.
                Step(0.7);
                player.Health = 10;
                Actor donut = CysavelState.enemyList[0];
                donut.Position = player.Position + new Vector2(10, 10);
                // Taking 20 at 10 health takes the player below zero, which RuleTests shows is
                // needed for death.
                Assert.True(player.TakeDamage(20, donut));
                Assert.True(player.bDied);
                Assert.Equal(PlayerPawn.animDeathBottom, player.currentAnim);
                Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
                Assert.Contains(CysavelState.currentFlavorString, CysavelState.stringsDeath);
                Step(0.1);
                // The burger top separates from the player within 0.1 s of death.
                Assert.True(player.burgerTop.Position != player.Position, "the top flies off");

                int score = CysavelState.score;
                CysavelState.score += 20;
                // Once the player has died, adding to the score leaves it unchanged.
                Assert.Equal(score, CysavelState.score);
                Color[] frame = Frame();
                // The game-over text is detected by red pixels near the middle of the screen.
                Assert.True(Count(frame, new Rectangle(560, 300, 160, 40), Color.Red) > 0, "GAME OVER!");

                Press(Keys.E);
                Step(1.0 / 60.0);
                Assert.IsType<MenuState>(CysavelGame.currentState);
                // A new round after death resets the score, health and death flag.
                StartRound();
                Assert.False(CysavelState.player.bDied);
                Assert.Equal(0, CysavelState.score);
                Assert.Equal(100, CysavelState.player.Health);
            });
        }

        [Fact]
        public void EscapeExitsAndTheProgramWritesItsLog()
        {
            Run(() =>
            {
                StartRound();
                Press(Keys.Escape);
                Step(1.0 / 60.0);
                Assert.True(ExitRequested);
                ExitRequested = false;
            });

            // The program itself, started where its content is missing: the exception that ends
            // it is written to log.txt in the working directory.
            string dir = Directory.CreateTempSubdirectory().FullName;
            // Runs the built game as its own process in an empty temporary directory; AELogger
            // writes log.txt relative to the working directory, so the log lands there.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Cysavel.dll") + "\"");
            start.WorkingDirectory = dir;
            using (Process program = Process.Start(start))
            {
                // The test fails if the program is still running after 60 seconds.
                Assert.True(program.WaitForExit(60000));
            }
            string[] log = File.ReadAllLines(Path.Combine(dir, "log.txt"));
            Assert.Contains(log, l => l.Contains("Exception: "));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DebugViewDrawsLinesAndItsKeysWork()
        {
            Run(() =>
            {
                StartRound();
                CysavelGame.bDrawDebug = true;
                Color[] frame = Frame();
                // The quadrant outlines cross the middle of the map.
                Assert.True(Count(frame, new Rectangle(638, 100, 4, 1), Color.Orange) > 0, "quadrant outline");
                // The player's push box outline.
                PlayerPawn player = CysavelState.player;
                Rectangle push = player.RelativeRect(player.Pushbox);
                // A three-pixel row around the push box's left edge, at its vertical centre, must
                // contain the outline colour.
                Assert.True(Count(frame, new Rectangle(push.Left - 1, push.Center.Y, 3, 1), Color.AntiqueWhite) > 0, "push box");

                Press(Keys.F);
                Step(1.0 / 60.0);
                // After pressing F, no tile of the bottom-right quadrant is FIRE any longer.
                for (int x = 20; x < 40; x++)
                    for (int y = 10; y < 20; y++)
                        Assert.NotEqual(QuadrantMap.eTileTypes.FIRE, CysavelState.map.map[x, y]);

                Press(Keys.O);
                Step(1.0 / 60.0);
                // Pressing O in debug view turns the debug drawing off.
                Assert.False(CysavelGame.bDrawDebug);
            });
        }
    }
}

/*
 * Checks the single rules that play rests on: rectangle overlap depth, map collision for each tile
 * type, onion lifetimes, the counters that choose quadrant layouts and donut counts, the actor
 * pool, text-file loading, and the limits on damage and healing. Most tests run inside the shared
 * game through Run and StartRound, then set tiles, static counters or actor fields directly to
 * force one branch. Tiles are 32 pixels, so pixel p lies in tile p / 32.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using static Cysavel.Tests.TestGame;

namespace Cysavel.Tests
{
    /// <summary>The rules, branches and error paths that play rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void IntersectionDepthPushesTheFirstRectangleAway()
        {
            Rectangle b = new Rectangle(0, 0, 32, 32);
            // Rectangles that are apart, or that only share an edge, such as a left edge at 32
            // against b's right edge at 32, give zero depth.
            Assert.Equal(Vector2.Zero, Actor.GetIntersectionDepth(new Rectangle(40, 0, 10, 10), b));
            Assert.Equal(Vector2.Zero, Actor.GetIntersectionDepth(new Rectangle(32, 0, 10, 10), b));
            // The first rectangle covers x 30 to 40 and y 20 to 44 against b's 0 to 32,
            // overlapping by 2 and 12. Both axes report their full overlap, positive to push it
            // right and down.
            Assert.Equal(new Vector2(2, 12), Actor.GetIntersectionDepth(new Rectangle(30, 20, 10, 24), b));
            // A rectangle overlapping b's top-left corner by 5 each way gets (-5,-5), pushing it
            // left and up.
            Assert.Equal(new Vector2(-5, -5), Actor.GetIntersectionDepth(new Rectangle(-5, -5, 10, 10), b));
        }

        [Fact]
        public void MapCollisionPushesOutOfWallsKillsOnFireAndLetsOtherTilesPass()
        {
            Run(() =>
            {
                StartRound();
                QuadrantMap map = CysavelState.map;
                // Tile (5,5) with radius 3 clears tiles x 2 to 8 and y 2 to 8. The donut at
                // (155,144) lies in tile (4,4), inside that clear area.
                ClearAround(new Vector2(160, 160), 3);
                DonutPawn donut = (DonutPawn)CysavelState.GetInactive(CysavelState.enemyList);
                donut.Position = new Vector2(155, 144);
                Assert.Equal(Vector2.Zero, map.CheckCollision(donut));

                // A wall tile to the right: the push is to the left.
                map.map[5, 4] = QuadrantMap.eTileTypes.BLOCKED;
                Vector2 push = map.CheckCollision(donut);
                Assert.Equal(4, push.X);
                // With bCollides off, the wall gives no push at all.
                donut.bCollides = false;
                Assert.Equal(Vector2.Zero, map.CheckCollision(donut));
                donut.bCollides = true;

                // FIRE2 neither blocks nor kills; FIRE kills and scores.
                map.map[5, 4] = QuadrantMap.eTileTypes.FIRE2;
                Assert.Equal(Vector2.Zero, map.CheckCollision(donut));
                Assert.False(donut.bDied);
                map.map[5, 4] = QuadrantMap.eTileTypes.FIRE;
                int score = CysavelState.score;
                Assert.Equal(Vector2.Zero, map.CheckCollision(donut));
                Assert.True(donut.bDied);
                Assert.Equal(DonutPawn.fallAnim, donut.currentAnim);
                Assert.Equal(score + 1, CysavelState.score);

                PlayerPawn player = CysavelState.player;
                player.Position = new Vector2(155, 144);
                // The player on the same FIRE tile dies by falling, and its health ends at or
                // below zero.
                map.CheckCollision(player);
                Assert.True(player.bDied);
                Assert.Equal(PlayerPawn.animFall, player.currentAnim);
                Assert.True(player.Health <= 0);
            });
        }

        [Fact]
        public void OnionsExplodeOnWallsAndFireAndVanishAtTheEdge()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                ClearAround(player.Position, 4);
                // A wall sits three tiles right of the player on its own row, in the path of an
                // onion thrown right.
                int wallX = (int)player.Position.X / 32 + 3;
                CysavelState.map.map[wallX, (int)player.Position.Y / 32] = QuadrantMap.eTileTypes.BLOCKED;
                player.ShootOnion(1, 0);
                OnionProj onion = (OnionProj)player.onions.Single(o => o.bActive);
                // Within 0.35 s the onion reaches the wall and dies, showing its explode
                // animation; 0.4 s later it is inactive.
                Step(0.35);
                Assert.True(onion.bDied);
                Assert.Equal(OnionProj.explodeAnim, onion.currentAnim);
                Step(0.4);
                Assert.False(onion.bActive);

                player.bShot = false;
                // A FIRE tile in the same place also makes the onion explode.
                CysavelState.map.map[wallX, (int)player.Position.Y / 32] = QuadrantMap.eTileTypes.FIRE;
                player.ShootOnion(1, 0);
                onion = (OnionProj)player.onions.Single(o => o.bActive);
                Step(0.35);
                Assert.True(onion.bDied);

                player.bShot = false;
                // At x 1260 the player is 20 pixels from the right edge of the 1280-pixel screen,
                // and the earlier onion is excluded when picking the new one.
                player.Position = new Vector2(1260, 100);
                ClearAround(player.Position, 2);
                player.ShootOnion(1, 0);
                OnionProj edge = (OnionProj)player.onions.First(o => o.bActive && o != onion);
                Step(0.1);
                // An onion that leaves the play area is deactivated without dying, so it shows no
                // explosion.
                Assert.False(edge.bActive);
                Assert.False(edge.bDied);
            });
        }

        [Fact]
        public void EachLayoutResetsItsOwnCounter()
        {
            Run(() =>
            {
                StartRound();
                // A fixed seed makes the layout choices repeatable.
                QuadrantMap.rnd = new Random(1);
                string[] counters = { "pQuadsSinceSquare", "pQuadsSinceFilled", "pQuadsSincePillar", "pQuadsSinceMore" };
                foreach (string chosen in counters)
                {
                    // Only the chosen counter is set high and the others are set to 3, with
                    // pQuadsSinceEmpty at 0. The test relies on the high value picking that
                    // counter's layout.
                    foreach (string c in counters)
                        typeof(QuadrantMap).GetField(c).SetValue(null, c == chosen ? 1000000 : 3);
                    QuadrantMap.pQuadsSinceEmpty = 0;
                    CysavelState.map.BuildQuadrant(CysavelState.eQuad.UL);
                    // After one build, the chosen layout's counter reads 1 and every other reads
                    // 4; for example, choosing pQuadsSincePillar takes it from 1000000 to 1, while
                    // the other three go from 3 to 4.
                    foreach (string c in counters)
                        Assert.Equal(c == chosen ? 1 : 4, (int)typeof(QuadrantMap).GetField(c).GetValue(null));
                }
                // The filled layout is walls but for the carved path.
                QuadrantMap.pQuadsSinceFilled = 1000000;
                CysavelState.map.BuildQuadrant(CysavelState.eQuad.UL);
                Assert.Equal(QuadrantMap.eTileTypes.BLOCKED, CysavelState.map.map[0, 0]);
                // The CLEAR check covers the whole map, so it finds the path carved through the
                // otherwise walled quadrant.
                Assert.Contains(QuadrantMap.eTileTypes.CLEAR, CysavelState.map.map.Cast<QuadrantMap.eTileTypes>());
            });
        }

        [Fact]
        public void QuadrantDonutsOneFirstThenNoneAfterALongRunOfDonuts()
        {
            Run(() =>
            {
                StartRound();
                QuadrantMap.rnd = new Random(2);
                // After Reset, the first quadrant built with seed 2 spawns exactly one donut.
                CysavelState.map.Reset();
                CysavelState.map.BuildQuadrant(CysavelState.eQuad.BR);
                Assert.Equal(1, CysavelState.enemyList.Count(e => e.bActive));

                foreach (Actor donut in CysavelState.enemyList) donut.bActive = false;
                // A very high pQuadsSinceEmpty yields a quadrant with no donuts and sets the
                // counter back to 1.
                QuadrantMap.pQuadsSinceEmpty = 1000000;
                CysavelState.map.BuildQuadrant(CysavelState.eQuad.BL);
                Assert.Equal(0, CysavelState.enemyList.Count(e => e.bActive));
                Assert.Equal(1, QuadrantMap.pQuadsSinceEmpty);

                CysavelState.map.BuildQuadrant(CysavelState.eQuad.UL);
                // The next build after an empty quadrant spawns between 3 and 6 donuts.
                Assert.InRange(CysavelState.enemyList.Count(e => e.bActive), 3, 6);
            });
        }

        [Fact]
        public void GetInactiveTakesTheFirstFreeActorAndNullWhenThePoolIsUsedUp()
        {
            Run(() =>
            {
                StartRound();
                Actor second = CysavelState.enemyList[1];
                second.Position = new Vector2(-100, -100);
                second.bActive = false;
                // The first actor of the skipped list is the inactive one, so it is returned,
                // reactivated and moved away from its parked position.
                Assert.Same(second, CysavelState.GetInactive(CysavelState.enemyList.Skip(1).ToList()));
                Assert.True(second.bActive);
                Assert.NotEqual(new Vector2(-100, -100), second.Position);

                foreach (Actor donut in CysavelState.enemyList) donut.bActive = true;
                // When every actor in the pool is active, GetInactive returns null.
                Assert.Null(CysavelState.GetInactive(CysavelState.enemyList));
            });
        }

        [Fact]
        public void FileToStringsDropsBlankLinesAndThrowsOnAMissingFile()
        {
            string file = Path.GetTempFileName();
            // Two blank lines and a trailing newline are dropped, leaving only the two text lines.
            File.WriteAllText(file, "first\n\nsecond\n\n");
            Assert.Equal(new[] { "first", "second" }, CysavelState.FileToStrings(file));
            File.Delete(file);
            Assert.ThrowsAny<Exception>(() => CysavelState.FileToStrings(file));
        }

        [Fact]
        public void AnAnimationNamingAMissingSpriteStopsLoading()
        {
            Run(() =>
            {
                string bad = Path.Combine("Content", "Anim", "zz_bad.txt");
                // The zz_bad.txt file names a sprite that does not exist, in the same
                // sprite;number form the animation files use.
                File.WriteAllText(bad, "nosuchsprite;5\n");
                try
                {
                    Assert.ThrowsAny<Exception>(() => Actor.LoadContent());
                    // The exact log line, including the sprites\\ prefix, is what a maintainer
                    // finds in log.txt.
                    Assert.Contains("missing sprite! sprites\\nosuchsprite", AELogger.lines);
                    // The failed load leaves the file closed: it can be opened alone.
                    new FileStream(bad, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                }
                finally
                {
                    File.Delete(bad);
                    // The bad file is deleted and animations are reloaded so later tests see the
                    // normal set; the relative Content path works because Run set the working
                    // directory to the test binaries.
                    Actor.LoadContent();
                }
            });
        }

        [Fact]
        public void DamageIsIgnoredWhileInvincibleOrDeadAndDeathNeedsHealthBelowZero()
        {
            Run(() =>
            {
                StartRound();
                PlayerPawn player = CysavelState.player;
                // Turning off collision keeps map tiles from changing the player's health during
                // the test.
                player.bCollides = false;
                Actor donut = CysavelState.enemyList[0];
                // At the start of a round, damage is refused and health stays at 100.
                Assert.False(player.TakeDamage(10, donut));
                Assert.Equal(100, player.Health);

                Step(0.7);
                Assert.True(player.TakeDamage(100, donut));
                // Dropping exactly to 0 health does not kill; the player dies only below zero.
                Assert.Equal(0, player.Health);
                Assert.False(player.bDied);
                // Straight after a hit, further damage is refused until 0.7 s have passed.
                Assert.False(player.TakeDamage(10, donut));

                Step(0.7);
                Assert.True(player.TakeDamage(1, donut));
                Assert.True(player.bDied);
                double health = player.Health;
                Step(0.7);
                // A dead player refuses damage, and healing leaves its health unchanged.
                Assert.False(player.TakeDamage(10, donut));
                player.Heal(10);
                Assert.Equal(health, player.Health);

                StartRound();
                CysavelState.player.Health = 99.5;
                // Healing is capped at 100, so 99.5 plus 5 gives 100.
                CysavelState.player.Heal(5);
                Assert.Equal(100, CysavelState.player.Health);
            });
        }
    }
}

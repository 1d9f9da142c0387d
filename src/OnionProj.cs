/*
 * Runs a pooled projectile that flies until its hitbox overlaps a living, active enemy's hurtbox.
 * On contact it knocks that enemy back, damages it, plays a sound and starts an explosion
 * animation. When the explosion animation ends, OnAnimEnd resets the projectile and marks it
 * inactive so the pool can hand it out again. Initialize must run before Reset, because Reset
 * selects the animation that Initialize looks up.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Cysavel
{
    public class OnionProj : Projectile
    {
        /// <summary>
        /// These animation indices are static and shared by every onion, so each instance's
        /// Initialize reloads the same values.
        /// </summary>
        public static int onionAnim = 0;
        public static int explodeAnim = 0;
        public const float c_projSpeed = 300.0f;
        public const int c_randSpeed = 30;

        public override void Initialize()
        {
            onionAnim = GetAnimFromName("content\\anim\\onion");
            explodeAnim = GetAnimFromName("content\\anim\\onion_explode");

            base.Initialize();
        }

        public override void Reset()
        {
            base.Reset();
            Velocity.X = c_projSpeed;
            Velocity.Y = c_projSpeed;
            SetCurrentAnim(onionAnim);

            Pushbox = new Rectangle(-2, -2, 4, 4);
            Hurtbox = new Rectangle(-2, -2, 4, 4);
            Hitbox = new Rectangle(-10, -10, 20, 20);
        }

        public override void Update(GameTime gameTime)
        {
            if (!bDied) {
                // Hits at most one enemy per frame. The break after Death stops the scan, and
                // bDied keeps later frames from hitting again. Each list entry is cast to
                // DonutPawn.
                for (int i = 0; i < CysavelState.enemyList.Count; ++i) {
                    DonutPawn enemy = (DonutPawn)CysavelState.enemyList[i];
                    if (enemy.bActive && !enemy.bDied && RelativeRect(Hitbox).Intersects(enemy.RelativeRect(enemy.Hurtbox))) {
                        // The enemy gains half the onion's velocity as knockback. For example, a
                        // velocity of (300, 0) adds (150, 0).
                        enemy.Velocity.X += Velocity.X * 0.5f;
                        enemy.Velocity.Y += Velocity.Y * 0.5f;
                        enemy.GetHit(CysavelState.randomGenerator.Next(minDamage, maxDamage));
                        PlaySound(CysavelGame.soundProjHitAlt);
                        Death();
                        break;
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void Death()
        {
            SetCurrentAnim(explodeAnim);
            // The explosion keeps drifting at 30% of its speed, so 300 becomes 90.
            Velocity.X *= 0.3f;
            Velocity.Y *= 0.3f;
            bDied = true;
        }
        
        public override void OnAnimEnd()
        {
            if (bDied) {
                Reset();
                bActive = false;
            }
            base.OnAnimEnd();
        }

        public override void multVel(float x, float y)
        {
            base.multVel(x, y);
            // A random offset bounded by c_randSpeed is added to each component after the base
            // call, so shots spread slightly.
            Velocity.X += CysavelState.randomGenerator.Next(c_randSpeed);
            Velocity.Y += CysavelState.randomGenerator.Next(c_randSpeed);
        }
    }
}

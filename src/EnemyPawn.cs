/*
 * Enemy behaviour on top of Pawn: contact damage against the player, taking hits, and scoring, all
 * through CysavelState's shared player, score and random generator. After the normal pawn update,
 * an enemy that has not died and is active tries to damage the player whenever its hitbox overlaps
 * the player's hurtbox.
 */
using System;
using Microsoft.Xna.Framework;

namespace Cysavel
{
    public class EnemyPawn : Pawn
    {
        public int touchDamageMin;
        public int touchDamageMax;

        public double healAmt;

        public EnemyPawn() : base()
        {
        }

        public override void Reset()
        {
            base.Reset();

            // Random.Next excludes its upper bound, so contact damage ranges from 17 to 48.
            touchDamageMin = 17;
            touchDamageMax = 49;

            healAmt = 1;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!bDied && bActive && CysavelState.player.RelativeRect(CysavelState.player.Hurtbox).Intersects(RelativeRect(Hitbox)))
            {
                DoTouchDamage();
            }
        }

        /// <summary>
        /// Each hit heals the player by healAmt, whether or not it kills. A killing hit picks a
        /// random kill message and scores 20; any other hit scores 1.
        /// </summary>
        public virtual void GetHit(double damage)
        {
            CysavelState.player.Heal(healAmt);
            Health -= damage;
            if (Health <= 0)
            {
                CysavelState.currentFlavorString = CysavelState.stringsKill[CysavelState.randomGenerator.Next(CysavelState.stringsKill.Count)];
                Death();
                CysavelState.score += 20;
            }
            else
            {
                CysavelState.score += 1;
            }

        }
        public override void TouchDeathTile()
        {
            base.TouchDeathTile();
            if(!bDied)
                CysavelState.score += 1;
            Death();
        }
        public bool DoTouchDamage()
        {
            // Only when the player accepts the damage is the enemy pushed away: each velocity
            // component keeps its size but points away from the player, and a zero component stays
            // zero.
            if (CysavelState.player.TakeDamage(CysavelState.randomGenerator.Next(touchDamageMin, touchDamageMax), this))
            {
                if (Position.X < CysavelState.player.Position.X)
                {
                    Velocity.X = -Math.Abs(Velocity.X);
                }
                else
                {
                    Velocity.X = Math.Abs(Velocity.X);
                }

                if (Position.Y < CysavelState.player.Position.Y)
                {
                    Velocity.Y = -Math.Abs(Velocity.Y);
                }
                else
                {
                    Velocity.Y = Math.Abs(Velocity.Y);
                }
                return true;
            }
            return false;
        }


    }
}

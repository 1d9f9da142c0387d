/*
 * Drives a floating enemy pulled toward the player by an inverse-square force on each axis. It
 * bounces off walls and cycles through facing, damage, death and fall animations. Reset picks a
 * random spawn, a starting drift and, rarely, a push instead of a pull. Update applies the pull or
 * a bounce, then chooses a facing animation from the velocity. OnAnimEnd either restores facing or
 * resets and deactivates the pawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Cysavel
{
    public class DonutPawn : EnemyPawn
    {
        /// <summary>
        /// Per-axis pull is trackingGravity times frame time over the squared axis gap: at 100
        /// pixels and 1/60 s that is 100000/60/10000, about 0.17 added to velocity per frame.
        /// </summary>
        public const float c_defaultGravity = 100000.0f;
        public const float c_defaultRandVelMax = 100.0f;
        /// <summary>
        /// Floor on the gap, so the square is never below 16 and the largest change at 1/60 s is
        /// about 104 per frame.
        /// </summary>
        public const float minGravDist = 4.0f;
        public float trackingGravity;
        public int framesCollided; //used for when my map collision doesn't work...

        /// <summary>
        /// Static, so all donuts share these indices, and each Initialize call rewrites them.
        /// </summary>
        public static int animSearching_U;
        public static int animSearching_D;
        public static int animSearching_R;
        public static int damageAnim;
        public static int deathAnim;
        public static int fallAnim;

        public static Actor.eFacing facing;

        public override void Initialize()
        {
            animSearching_U = GetAnimFromName("content\\anim\\donut_u");
            animSearching_D = GetAnimFromName("content\\anim\\donut_d");
            animSearching_R = GetAnimFromName("content\\anim\\donut_r");
            damageAnim = GetAnimFromName("content\\anim\\donut_dmg");
            deathAnim = GetAnimFromName("content\\anim\\donut_death");
            fallAnim = GetAnimFromName("content\\anim\\donutfall");
            
            base.Initialize();
        }

        public override void Reset()
        {
            base.Reset();

            framesCollided = 0;
            SetCurrentAnim(animSearching_D);
            trackingGravity = c_defaultGravity;
            // Next(20) yields 0 to 19, so one value in twenty turns the pull into a push and
            // zeroes red to mark that donut.
            if(CysavelState.randomGenerator.Next(20) == 1) //1 in 20 chance to get pushed away
            {
                trackingGravity *= -1.0f;
                drawColor.R = 0;
            }

            // All three boxes are centered on Position: each offset is minus half the size.
            Pushbox.X = -9;
            Pushbox.Y = -9;
            Pushbox.Width = 18;
            Pushbox.Height = 18;

            Hurtbox.X = -15;
            Hurtbox.Y = -15;
            Hurtbox.Width = 30;
            Hurtbox.Height = 30;

            Hitbox.X = -8;
            Hitbox.Y = -8;
            Hitbox.Width = 16;
            Hitbox.Height = 16;

            Position = new Vector2( CysavelState.randomGenerator.Next(700), CysavelState.randomGenerator.Next(600) );

            // Adds 0 to 100 per axis onto whatever base.Reset left, so this random drift only
            // points right and down.
            Velocity.X += c_defaultRandVelMax * (float)CysavelState.randomGenerator.NextDouble();
            Velocity.Y += c_defaultRandVelMax * (float)CysavelState.randomGenerator.NextDouble();
        }

        public override void Update(GameTime gameTime)
        {
            // The pull runs only when touching no wall and not dead; an equal coordinate adds
            // nothing on that axis.
            if( Collided == eCollisionEdge.None && !bDied )
            {
                if( Position.X < CysavelState.player.Position.X )
                {
                    Velocity.X += (trackingGravity *(float)gameTime.ElapsedGameTime.TotalSeconds) / (float)Math.Pow( Math.Max( minGravDist, CysavelState.player.Position.X - Position.X ), 2 );
                } else if ( Position.X > CysavelState.player.Position.X )
                {
                    Velocity.X -= (trackingGravity *(float)gameTime.ElapsedGameTime.TotalSeconds) / (float)Math.Pow( Math.Max( minGravDist, Position.X - CysavelState.player.Position.X ), 2 );
                }
            
                if( Position.Y < CysavelState.player.Position.Y )
                {
                    Velocity.Y += (trackingGravity *(float)gameTime.ElapsedGameTime.TotalSeconds) / (float)Math.Pow( Math.Max( minGravDist, CysavelState.player.Position.Y - Position.Y ), 2 );
                } else if ( Position.Y > CysavelState.player.Position.Y )
                {
                    Velocity.Y -= (trackingGravity *(float)gameTime.ElapsedGameTime.TotalSeconds) / (float)Math.Pow( Math.Max( minGravDist, Position.Y - CysavelState.player.Position.Y ), 2 );
                }
            } else if( Collided != eCollisionEdge.None )
            {
                // Top or Bottom flips Y velocity, any other edge flips X; this also runs for a
                // dead pawn.
                if( Collided == eCollisionEdge.Top || Collided == eCollisionEdge.Bottom )
                    Velocity.Y *= -1.0f;
                else
                    Velocity.X *= -1.0f;
            }
            // While damage plays, facing is left alone; OnAnimEnd restores it.
            if(!bDied && currentAnim != damageAnim) 
            {
                GetCorrectAnim();
            }

            base.Update(gameTime);
        }

        public void GetCorrectAnim()
        {
            // A tie or zero velocity falls to the vertical branch, and zero gives the down
            // animation. Left reuses the right animation mirrored.
            if( Math.Abs( Velocity.X ) > Math.Abs( Velocity.Y ) )
            {
                if( Velocity.X < 0.0f ) //left
                {
                    bFlipSprite = true;
                    SetCurrentAnim(animSearching_R);
                } else  //right
                {
                    bFlipSprite = false;
                    SetCurrentAnim(animSearching_R);
                }
            }else
            {
                if( Velocity.Y < 0.0f ) //up
                {
                    bFlipSprite = false;
                    SetCurrentAnim(animSearching_U);
                } else
                {
                    bFlipSprite = false;
                    SetCurrentAnim(animSearching_D);
                }
            }
        }

        public override void GetHit(double damage)
        {
            base.GetHit( damage);
            // bDied is read after base.GetHit, so a hit that leaves the pawn dead keeps the death
            // animation.
            if(!bDied)
            {
                SetCurrentAnim( damageAnim);
            }
        }

        public override void Death()
        {
            // The guard stops repeat calls from shrinking speed again; speed drops to 30%, so
            // (200, -50) becomes (60, -15).
            if(!bDied)
            {
                SetCurrentAnim( deathAnim );
                Velocity.X *= 0.3f;
                Velocity.Y *= 0.3f;
                bDied = true; 
            }
        }

        public override void TouchDeathTile()
        {
            base.TouchDeathTile();

            SetCurrentAnim( fallAnim );
        }

        public override void OnAnimEnd()
        {
            // Death or fall ending returns the pawn to a fresh spawn state, then deactivates it.
            if( currentAnim == damageAnim)
            {
                 GetCorrectAnim();
            } else if (currentAnim == deathAnim || currentAnim == fallAnim)
            {
                Reset();
                bActive = false;
            }

            base.OnAnimEnd();
        }

        public override void HandleMapCollision()
        {
            Vector2 depth = CysavelState.map.CheckCollision( this );
            if( depth.X != 0 || depth.Y != 0 )
            {
                // Resolves along the axis with the smaller penetration and reverses that velocity:
                // depth (3, 10) moves X by -3 and flips Velocity.X. Equal depths use Y.
                if( Math.Abs( depth.X ) < Math.Abs( depth.Y ) )
                {
                    Position.X += -depth.X;
                    Velocity.X *= -1.0f;
                } else
                {
                    Position.Y += -depth.Y;
                    Velocity.Y *= -1.0f;
                }
                framesCollided++;
                // Counts consecutive overlapping frames, cleared by any clear frame. From the
                // seventh, position jitters by a whole number from -5 to 4 per axis.
                if( framesCollided > 6 )
                {
                    Position.X += CysavelState.randomGenerator.Next(10) - 5.0f;
                    Position.Y += CysavelState.randomGenerator.Next(10) - 5.0f;
                }
            } else
            {
                framesCollided = 0;
            }
        }
    }
}

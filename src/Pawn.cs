/*
 * Actor with health, three boxes given relative to Position, and collision against the play-area
 * edges and the map. Update runs the base animation and movement first, then clamps to the play
 * area, then resolves the map overlap, so the map check sees the already clamped position.
 */
using System;
using Microsoft.Xna.Framework;

namespace Cysavel
{
    public class Pawn : Actor
    {
        public enum eCollisionEdge
        {
            None = 0,
            Top,
            Bottom,
            Left,
            Right,
        }

        public double Health;

        /// <summary>
        /// Pushbox keeps the pawn inside the play area; an enemy's Hitbox touching the player's
        /// Hurtbox causes contact damage.
        /// </summary>
        public Rectangle Pushbox;
        public Rectangle Hitbox;
        public Rectangle Hurtbox;

        public eCollisionEdge Collided;

        public bool bDied;
        public bool bCollides;

        public Pawn() : base()
        {
        }
        public override void Initialize()
        {
            // Reset does not touch these boxes, so they keep their values across resets.
            Pushbox = new Rectangle(-25, -25, 50, 50);
            Hurtbox = new Rectangle(-25, -25, 50, 50);
            Hitbox = new Rectangle(-25, -25, 50, 50);

            base.Initialize();
        }
        public override void Reset()
        {
            base.Reset();
            bDrawFromCenter = true;

            bDied = false;

            Health = 100;
            bCollides = true;
            Collided = eCollisionEdge.None;
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            DoEdgeCollision();
            HandleMapCollision();
        }
        public virtual void DoEdgeCollision()
        {
            Collided = eCollisionEdge.None;
            // Clamps so the Pushbox stays inside the play area: with the default box, Position.X
            // is kept between 25 and c_playW - 25. When both axes clamp, the vertical edge is the
            // one left in Collided.
            if (Position.X < -Pushbox.X)
            {
                Collided = eCollisionEdge.Left;
                Position.X = -Pushbox.X;
            }
            else if (Position.X > CysavelState.c_playW-Pushbox.X - Pushbox.Width)
            {
                Collided = eCollisionEdge.Right;
                Position.X = CysavelState.c_playW - Pushbox.X - Pushbox.Width;
            }

            if (Position.Y < -Pushbox.Y)
            {
                Collided = eCollisionEdge.Top;
                Position.Y = -Pushbox.Y;
            }
            else if (Position.Y > CysavelState.c_playH - Pushbox.Y - Pushbox.Height)
            {
                Collided = eCollisionEdge.Bottom;
                Position.Y = CysavelState.c_playH - Pushbox.Y - Pushbox.Height;
            }
        }

        public virtual void HandleMapCollision()
        {
            Vector2 collide = CysavelState.map.CheckCollision(this);
            // Pushes back along one axis only, the one whose component has the smaller magnitude;
            // a tie takes the Y axis.
            if (Math.Abs(collide.X) < Math.Abs(collide.Y))
            {
                Position.X -= collide.X;
            }
            else
            {
                Position.Y -= collide.Y;
            }
        }

        /// <summary>
        /// Runs the full virtual Reset, then hides the pawn by clearing bActive.
        /// </summary>
        public virtual void Death()
        {
            bDied = true;
            Reset();
            bActive = false;
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Debug outlines in world space: Pushbox white, Hitbox red, Hurtbox green.
            if(CysavelGame.bDrawDebug)
            {
                DrawRectangle(RelativeRect(Pushbox), Color.AntiqueWhite);
                DrawRectangle(RelativeRect(Hitbox), Color.Red);
                DrawRectangle(RelativeRect(Hurtbox), Color.Green);
            }
        }

        /// <summary>
        /// Empty hook for subclasses that react to touching a deadly map tile.
        /// </summary>
        public virtual void TouchDeathTile() { }
    }
}

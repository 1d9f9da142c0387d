/*
 * Implements a Pawn shot that starts inactive, carries a damage range of 49 to 170 set on each
 * Reset, and leaves play on touching the play edge; it calls Death on any map overlap or death
 * tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Cysavel
{
    public class Projectile : Pawn
    {
        public int minDamage;
        public int maxDamage;
        public override void  Initialize()
        {
 	        base.Initialize();
            // Starts inactive after base setup, so it appears only once activated, for example by
            // a pool.
            bActive = false;
        }
        public override void Reset()
        {
            base.Reset();
            minDamage = 49;
            maxDamage = 170;
        }//end Reset
        
        public override void DoEdgeCollision()
        {
            base.DoEdgeCollision();

            // Any edge contact removes the projectile from play.
            if (Collided != eCollisionEdge.None)
            {
                bActive = false;
            }
        }

        public override void HandleMapCollision()
        {
            Vector2 fix = CysavelState.map.CheckCollision(this);
            // Any nonzero correction means the projectile hit map geometry.
            if(fix.X != 0.00f || fix.Y != 0.00f)
            {
                Death();
            }

        }//end HandleMapCollision

        public override void TouchDeathTile()
        {
            Death();
            base.TouchDeathTile();
        }
    }
}

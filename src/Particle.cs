/*
 * A particle with random position, tint and mirroring. It starts drifting once its animation
 * reaches frame 1, moving by velocity times frame time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Cysavel
{
    public class Particle : Actor
    {
        public Particle()
        {
            Position = new Vector2( CysavelState.randomGenerator.Next(400), CysavelState.randomGenerator.Next(400) );
            // Each channel, alpha included, is 0 to 254, so transparency varies too.
            drawColor = new Color(CysavelState.randomGenerator.Next(255), CysavelState.randomGenerator.Next(255), CysavelState.randomGenerator.Next(255), CysavelState.randomGenerator.Next(255) );
            bFlipSprite = (CysavelState.randomGenerator.Next(2)==1);
        }

        public override void Update(GameTime gameTime)
        {
            // Velocity is rolled only while X is zero on frame 1, as whole numbers -50 to 49 per
            // axis. A rolled X of zero leaves it eligible again.
            if( Velocity.X == 0 && currentFrame == 1)
                Velocity = new Vector2(CysavelState.randomGenerator.Next(100)-50, CysavelState.randomGenerator.Next(100)-50);

            Position.X += (Velocity.X*(float)gameTime.ElapsedGameTime.TotalSeconds);
            Position.Y += (Velocity.Y*(float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Update(gameTime);
        }
    }
}

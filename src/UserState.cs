/*
 * Base screen state whose Initialize, Update and Draw do nothing; subclasses such as CysavelState
 * override them and still call these base versions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Cysavel
{
    public class UserState
    {
        public UserState()
        {
        }
        public virtual void Draw(GameTime gameTime)
        {
        }
        public virtual void Update(GameTime gameTime)
        {
        }
        public virtual void Initialize()
        { 
        }
        
    }//end UserState


}//end namespace

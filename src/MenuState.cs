/*
 * Shows the title, controls and credits while waiting for input. A click inside the focused
 * window, or any of several keys or gamepad buttons, swaps in a new game state. Escape quits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cysavel
{
    public class MenuState : UserState
    {
        public override void Update(GameTime gameTime)
        {
            // && binds tighter than ||, so the bounds and IsActive checks apply only to the mouse
            // click. The listed keys and buttons start a game even when the window is unfocused.
            // Only the current state is read, so held input counts on every frame.
            if( CysavelGame.mouseState.LeftButton == ButtonState.Pressed &&
                CysavelGame.mouseState.X > 0 && CysavelGame.mouseState.Y > 0 && 
                CysavelGame.mouseState.X < CysavelGame.BackBufferWidth && CysavelGame.mouseState.Y < CysavelGame.BackBufferHeight && 
                CysavelGame.instance.IsActive ||
                CysavelGame.kbState.IsKeyDown(Keys.NumPad1) ||
                CysavelGame.kbState.IsKeyDown(Keys.Z) ||
                CysavelGame.kbState.IsKeyDown(Keys.Space) ||
                CysavelGame.kbState.IsKeyDown(Keys.Enter) ||
                CysavelGame.gpState.IsButtonDown( Buttons.A ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.B ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.X ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.Y ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.RightShoulder ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.RightTrigger ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.LeftShoulder ) ||
                CysavelGame.gpState.IsButtonDown( Buttons.LeftTrigger ) )
            {
                // A fresh CysavelState is built on every start, so nothing carries over from an
                // earlier round. It is assigned before Initialize is called on it.
                CysavelGame.currentState = new CysavelState();
                CysavelGame.currentState.Initialize();
            }
            // Checked after the start test, so Escape and fire in the same frame both act: a new
            // state is built and the game exits.
            if( CysavelGame.kbState.IsKeyDown(Keys.Escape) )
                CysavelGame.instance.Exit();

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw( gameTime );
            
            // Every line shares this orange, scale 0.52 and the same final flag. Positions are
            // fixed pixels, with the controls block 120 right of the x of 320 used by the rest.
            Color c = new Color( 255, 174, 0 );
            Actor.DrawString( "hamburger in hell", new Vector2( 320.0f, 220.0f ), c, 0.52f, true );
            Actor.DrawString( "PRESS FIRE TO PLAY", new Vector2( 320.0f, 240.0f ), c, 0.52f, true );
            Actor.DrawString( "ESC TO EXIT", new Vector2( 320.0f, 260.0f ), c, 0.52f, true );

            Actor.DrawString( "MOVEMENT: WASD, or ARROW KEYS, or NUMPAD ARROWS", new Vector2( 320.0f+120.0f, 300.0f ), c, 0.52f, true );
            Actor.DrawString( "SHOOT: Z, or SPACEBAR, or ENTER, or NUMPAD ONE", new Vector2( 320.0f+120.0f, 320.0f ), c, 0.52f, true );
            Actor.DrawString( "OR TRY AN XINPUT COMPATIBLE CONTROLLER", new Vector2( 320.0f+120.0f, 340.0f ), c, 0.52f, true );
            
            Actor.DrawString( "ART BY PIXELSMITH, PROGRAMMED BY CODEWRIGHT", new Vector2( 320.0f, 400.0f ), c, 0.52f, true );
            Actor.DrawString( "AUDIO BY THE SAMPLE SOUND COLLECTIVE", new Vector2( 320.0f, 420.0f ), c, 0.52f, true );
            Actor.DrawString( "ADDITIONAL PROGRAMMING BY HELPERDEV", new Vector2( 320.0f, 440.0f ), c, 0.52f, true );
            Actor.DrawString( "FONT BY JANE DOE", new Vector2( 320.0f, 460.0f ), c, 0.52f, true );
            Actor.DrawString( "WWW.GAMESITE.EXAMPLE", new Vector2( 320.0f, 480.0f ), c, 0.52f, true );
            Actor.DrawString( "WWW.SOUNDCLOUD.COM/SAMPLE-SOUND-COLLECTIVE", new Vector2( 320.0f, 500.0f ), c, 0.52f, true );
        }
    }
}

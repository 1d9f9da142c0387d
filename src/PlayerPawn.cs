/*
 * Drives the player character. It reads keyboard and gamepad state each frame to move in four
 * directions and fires onions from a fixed pool of 30 when an attack button is held. It also
 * tracks knockback, a hit-invincibility window and slow health regeneration. When health drops
 * below zero or a death tile is touched, Death switches to a dead state: input is ignored, a
 * second burgerTop actor may be launched, and pressing E, Start or Back swaps the game state to
 * the menu. Initialize must run before Reset or Update, since it builds the animation indices,
 * slash boxes, onion pool and burgerTop that those methods use.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Cysavel
{
    public class PlayerPawn : Pawn
    {
        public const float c_walkSpeed = 180.0f;
        public const float c_slashWalkSpeed = 110.0f;
        public const float c_pushbackVelocity = 200.0f;
        /// <summary>
        /// Seconds after a hit during which TakeDamage ignores further damage and the sprite is
        /// tinted.
        /// </summary>
        public const double c_hitInvincTime = 0.6;
        public const double c_defaultHealth = 100.0;
        /// <summary>
        /// Health regained per second while alive. Refilling from 0 to 100 takes about 278 seconds.
        /// </summary>
        public const double c_healthPerSec = 0.36;
        public const int c_numOnions = 30;

        public int StandingAnim = 0;

        public static int animWalking_D = 0;
        public static int animWalking_R = 0;
        public static int animWalking_U = 0;
        public static int animStanding_D = 0;
        public static int animStanding_R = 0;
        public static int animStanding_U = 0;
        public static int animSlash_D = 0;
        public static int animSlash_R = 0;
        public static int animSlash_U = 0;

        public static int animDamage = 0;
        public static int animDeathBottom = 0;
        public static int animDeathTop = 0;
        public static int animFall = 0;
        /// <summary>
        /// Four rectangles, indexed by casting facing to int, so their order follows eFacing's
        /// numeric values.
        /// </summary>
        public Rectangle[] slashBox;

        public Rectangle RelativeSlashBox
        {
            get
            {
                return RelativeRect(slashBox[(int)facing]);
            }
        }

        public enum ePlayerState
        {
            Standing,
            Walking,
            Slashing,
	    Dead
        }

        public Actor.eFacing facing;
        public ePlayerState state = ePlayerState.Standing;

        /// <summary>
        /// Seconds since the last applied hit. Reset sets it to 0, so the player also ignores
        /// damage for the first 0.6 s after a reset.
        /// </summary>
        public double timeLastDamage = 0;

        public List<Actor> onions;
        /// <summary>
        /// Latch that allows one onion per slash. ShootOnion sets it; OnAnimEnd clears it when the
        /// slash animation finishes, and Reset clears it too.
        /// </summary>
        public bool bShot = false;
        /// <summary>
        /// Cleared when a death animation finishes or a dead player touches a death tile, which
        /// stops the sprite and debug overlay from being drawn.
        /// </summary>
        public bool bDraw;
        
        /// <summary>
        /// Separate actor shown during the damage-death animation. It is launched from the player's
        /// position with twice the player's velocity.
        /// </summary>
        public Actor burgerTop;

        public PlayerPawn()
        {
            
        }

        public override void Reset()
        {
            base.Reset();
            bDraw = true;
            facing = Actor.eFacing.Down;
            state = ePlayerState.Standing;
            timeLastDamage = 0;
            Health = c_defaultHealth;
            layerDepth = 0.6f;
            bShot = false;
            SetCurrentAnim(animStanding_D);
        }

        /// <summary>
        /// Looks up the animations, builds the slash boxes and the onion pool, and sets the boxes
        /// and start position. The box values are assigned after base.Initialize, so they replace
        /// whatever the base class set.
        /// </summary>
        public override void Initialize()
        {
            animWalking_D = GetAnimFromName("content\\anim\\walk_d");
            animWalking_R = GetAnimFromName("content\\anim\\walk_r");
            animWalking_U = GetAnimFromName("content\\anim\\walk_u");

            // The standing animations load the same resources as the walking ones.
            animStanding_D = GetAnimFromName("content\\anim\\walk_d");
            animStanding_R = GetAnimFromName("content\\anim\\walk_r");
            animStanding_U = GetAnimFromName("content\\anim\\walk_u");

            animSlash_D = GetAnimFromName("content\\anim\\slash_d");
            animSlash_R = GetAnimFromName("content\\anim\\slash_r");
            animSlash_U = GetAnimFromName("content\\anim\\slash_u");

            animDamage = GetAnimFromName("content\\anim\\damage");
            animDeathTop = GetAnimFromName("content\\anim\\deathanimtop");
            animDeathBottom = GetAnimFromName("content\\anim\\deathanimbottom");
            animFall = GetAnimFromName("content\\anim\\fall");

            slashBox = new Rectangle[4];
            slashBox[0] = new Rectangle(-35, -40, 45, 30);
            slashBox[1] = new Rectangle(-35, 20, 45, 30);
            
            slashBox[2] = new Rectangle(-40, -35, 30, 45);
            slashBox[3] = new Rectangle(15, -35, 30, 45);

            // Thirty OnionProj instances are created once and reused. ShootOnion only activates
            // inactive ones, so at most 30 can be in flight.
            onions = new List<Actor>(PlayerPawn.c_numOnions);
            for (int i = 0; i < c_numOnions; ++i) {
                onions.Add(new OnionProj());
                onions[i].Initialize();
            }

            base.Initialize();
            Pushbox.X = -12;
            Pushbox.Y = -12;
            Pushbox.Width = 24;
            Pushbox.Height = 24;
            // c_numOnions sizes the hurtbox: 30 / 2 = 15, giving a 30 by 30 square from (-15, -15)
            // centred on the player.
            Hurtbox.X = -(PlayerPawn.c_numOnions / 2);
            Hurtbox.Y = -(PlayerPawn.c_numOnions / 2);
            Hurtbox.Width = PlayerPawn.c_numOnions;
            Hurtbox.Height = PlayerPawn.c_numOnions;

            Hitbox.X = 1;
            Hitbox.Y = 1;
            Hitbox.Width = 1;
            Hitbox.Height = 1;

            // burgerTop starts on the top-half death animation and is drawn at a higher layer
            // depth (0.8) than the player's 0.6.
            burgerTop = new Actor();
            burgerTop.Initialize();
            burgerTop.currentAnim = animDeathTop;
            burgerTop.layerDepth = 0.8f;
            burgerTop.bDrawFromCenter = true;

            Position.X = 326f;
            Position.Y = 166f;
        }

        /// <summary>
        /// Returns false, so Draw skips the debug slash rectangle.
        /// </summary>
        public bool IsSlashboxActive()
        {
            return false;
        }

        /// <summary>
        /// A finished animation while dead hides the sprite. A finished slash returns the player to
        /// Standing with the standing animation for the current facing, where Left reuses the
        /// right-facing animation flipped, and clears bShot so the next attack can fire.
        /// </summary>
        public override void OnAnimEnd()
        {
            if (bDied) {
                bDraw = false;
            }
            base.OnAnimEnd();
            if (state == ePlayerState.Slashing)
            {
                state = ePlayerState.Standing;
                bShot = false;
                if (facing == Actor.eFacing.Down)
                {
                   SetCurrentAnim(animStanding_D);
                   bFlipSprite = false;
                }
                else if (facing == Actor.eFacing.Left)
                {
                    SetCurrentAnim(animStanding_R);
                    bFlipSprite = true;
                }
                else if (facing == Actor.eFacing.Right)
                {
                    SetCurrentAnim(animStanding_R);
                    bFlipSprite = false;
                }
                else
                {
                    SetCurrentAnim(animStanding_U);
                    bFlipSprite = false;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Active onions are updated first, even after death, so shots in flight keep moving.
            for (int i = 0; i < c_numOnions; ++i) {
                if (onions[i].bActive) {
                    onions[i].Update(gameTime);
                }
            }

            if (bDied) {
                drawColor = Color.White;
                // base.Update still runs while dead. Velocity is zeroed after it every frame.
                base.Update(gameTime);
                Velocity.X = 0;
                Velocity.Y = 0;
                
                // burgerTop only updates during the bottom-half death animation from damage; a
                // fall uses animFall instead, so burgerTop stays still.
                if (currentAnim == animDeathBottom) {
                    burgerTop.Update(gameTime);
                }
                if (CysavelGame.kbState.IsKeyDown(Keys.E) || CysavelGame.gpState.IsButtonDown(Buttons.Start) 
                    || CysavelGame.gpState.IsButtonDown(Buttons.Back)) {
                    if (MediaPlayer.State == MediaState.Playing) {
                        MediaPlayer.Stop();
                    }
                    // Music is stopped before returning to the menu, and the whole game state is
                    // replaced with a new MenuState.
                    CysavelGame.currentState = new MenuState();
                }
                return;
            } else {
                // Regeneration scales with frame time. At 1/60 s per frame this adds 0.006 health.
                Heal(gameTime.ElapsedGameTime.TotalSeconds * c_healthPerSec);
                timeLastDamage += gameTime.ElapsedGameTime.TotalSeconds;
                // Inside the invincibility window the player is tinted. Once it passes, velocity
                // is cleared every frame, which ends the knockback that TakeDamage set.
                if (timeLastDamage < c_hitInvincTime)
                {
                    drawColor = Color.LightBlue;
                    drawColor.B = 255;
                }
                else
                {
                    drawColor = Color.White;
                    Velocity = new Vector2(0.0f, 0.0f);
                }
                // Debug-only keys: O turns debug drawing off, E changes the map's texture alpha,
                // and F generates a map region.
                if (CysavelGame.bDrawDebug){
                    if (CysavelGame.kbState.IsKeyDown(Keys.O)){
                        CysavelGame.bDrawDebug = false;
                    }
                    if (CysavelGame.kbState.IsKeyDown(Keys.E)) {
                        QuadrantMap.texAlpha = 0.2f;
                    }
                    if (CysavelGame.kbState.IsKeyDown(Keys.F)) {
                        CysavelState.map.GenerateRegion(20, 10, 20, 10, 0.1);
                    }
                }

                // Any attack button starts or continues a slash in the facing direction. The slash
                // animation is set every frame the button is held. An onion is fired only when
                // animTime is 0, and bShot blocks a second shot until the slash ends.
                if (CysavelGame.kbState.IsKeyDown(Keys.NumPad1)
                    || CysavelGame.kbState.IsKeyDown(Keys.Z) || CysavelGame.kbState.IsKeyDown(Keys.Space)
                    || CysavelGame.kbState.IsKeyDown(Keys.Enter) || CysavelGame.gpState.IsButtonDown(Buttons.X) 
                    || CysavelGame.gpState.IsButtonDown(Buttons.Y)
                    || CysavelGame.gpState.IsButtonDown(Buttons.A) || CysavelGame.gpState.IsButtonDown(Buttons.B)
                    || CysavelGame.gpState.IsButtonDown(Buttons.LeftShoulder) || CysavelGame.gpState.IsButtonDown(Buttons.LeftTrigger)
                    || CysavelGame.gpState.IsButtonDown(Buttons.RightShoulder) || CysavelGame.gpState.IsButtonDown(Buttons.RightTrigger)) {
                    if (facing == Actor.eFacing.Down) {
                        SetCurrentAnim(animSlash_D);
                        if (animTime == 0) {
                            ShootOnion(0.0f, 1.0f);
                        }
                        bFlipSprite = false;
                   } else if (facing == Actor.eFacing.Left) {
                       SetCurrentAnim(animSlash_R);
                       if (animTime == 0) {
                           ShootOnion(-1.0f, 0.0f);
                       }
                       bFlipSprite = true;
                   } else if (facing == Actor.eFacing.Right) {
                       SetCurrentAnim(animSlash_R);
                       if (animTime == 0) {
                           ShootOnion(1.0f, 0.0f);
                       }
                       bFlipSprite = false;
                   } else {
                       SetCurrentAnim(animSlash_U);
                       if (animTime == 0) {
                            ShootOnion(0.0f, -1.0f);
                       }
                       bFlipSprite = false;
                   }
                   state = ePlayerState.Slashing;
                }

                // Left is checked before right, so holding both moves left. While slashing, the
                // player moves at the slower 110 speed without changing facing or animation.
                if (CysavelGame.kbState.IsKeyDown(Keys.A) || CysavelGame.kbState.IsKeyDown(Keys.Left)
                    || CysavelGame.kbState.IsKeyDown(Keys.NumPad4) || CysavelGame.gpState.DPad.Left == ButtonState.Pressed
                    || CysavelGame.gpState.IsButtonDown(Buttons.LeftThumbstickLeft)) {
                    if (state != ePlayerState.Slashing) {
                        facing = Actor.eFacing.Left;
                        // The damage animation is kept during the invincibility window instead of
                        // being replaced by walking.
                        if (!(timeLastDamage <= c_hitInvincTime && currentAnim == animDamage))
                        {
                            SetCurrentAnim(animWalking_R);
                        }
                        Position.X -= PlayerPawn.c_walkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        bFlipSprite = true;
                        state = ePlayerState.Walking;
                    } else {
                        Position.X -= PlayerPawn.c_slashWalkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                } else {
                    if (CysavelGame.kbState.IsKeyDown(Keys.D) || CysavelGame.kbState.IsKeyDown(Keys.Right)
                    || CysavelGame.kbState.IsKeyDown(Keys.NumPad6) || CysavelGame.gpState.DPad.Right == ButtonState.Pressed
                    || CysavelGame.gpState.IsButtonDown(Buttons.LeftThumbstickRight)) {
                        if (state != ePlayerState.Slashing) {
                            facing = Actor.eFacing.Right;
                            if (!(timeLastDamage <= c_hitInvincTime && currentAnim == animDamage))
                            {
                                SetCurrentAnim(animWalking_R);
                            }
                            // Right and up use 181 instead of 180. At 1/60 s per frame, right
                            // moves about 3.017 px while left moves 3.0 px.
                            Position.X += (PlayerPawn.c_walkSpeed + 1) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            bFlipSprite = false;
                            state = ePlayerState.Walking;
                        } else {
                            Position.X += PlayerPawn.c_slashWalkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                    } else {
                        // With no horizontal input, Walking drops to Standing. The vertical check
                        // that follows can set Walking again the same frame.
                        if (state == ePlayerState.Walking) {
                            state = ePlayerState.Standing;
                        }
                    }
                }
                // Up is checked before down, so holding both moves up. The vertical branch has no
                // Standing fallback of its own.
                if (CysavelGame.kbState.IsKeyDown(Keys.W) || CysavelGame.kbState.IsKeyDown(Keys.Up)
                    || CysavelGame.kbState.IsKeyDown(Keys.NumPad8) || CysavelGame.gpState.DPad.Up == ButtonState.Pressed
                    || CysavelGame.gpState.IsButtonDown(Buttons.LeftThumbstickUp)) {
                    if (state != ePlayerState.Slashing) {
                        facing = Actor.eFacing.Up;
                        if (!(timeLastDamage <= c_hitInvincTime && currentAnim == animDamage))
                        {
                            SetCurrentAnim(animWalking_U);
                        }
                        Position.Y -= (PlayerPawn.c_walkSpeed + 1) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        bFlipSprite = false;
                        state = ePlayerState.Walking;
                    } else {
                        Position.Y -= PlayerPawn.c_slashWalkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                } else {
                    if (CysavelGame.kbState.IsKeyDown(Keys.S) || CysavelGame.kbState.IsKeyDown(Keys.Down)
                        || CysavelGame.kbState.IsKeyDown(Keys.NumPad2) || CysavelGame.gpState.DPad.Down == ButtonState.Pressed
                        || CysavelGame.gpState.IsButtonDown(Buttons.LeftThumbstickDown)) {
                        if (state != ePlayerState.Slashing) {
                            facing = Actor.eFacing.Down;
                            if (!(timeLastDamage <= c_hitInvincTime && currentAnim == animDamage))
                            {
                                SetCurrentAnim(animWalking_D);
                            }
                            Position.Y += PlayerPawn.c_walkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                            bFlipSprite = false;
                            state = ePlayerState.Walking;
                        } else {
                            Position.Y += PlayerPawn.c_slashWalkSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                    }
                }
                
                // Runs after input so the base update sees this frame's position, velocity and
                // animation.
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Fires one onion from the pool in direction (x, y). bShot is set before the pool lookup,
        /// so a slash with every onion active fires nothing at all. Each pool entry is cast to
        /// OnionProj, and a null result from GetInactive is skipped.
        /// </summary>
        public void ShootOnion(float x, float y)
        {
            if (bShot) {
                return;
            }
            bShot = true;
	        OnionProj newOnion = (OnionProj)CysavelState.GetInactive(onions);
            if (newOnion != null)
            {
                PlaySound(CysavelGame.soundProj);
                newOnion.Reset();
                newOnion.Position = Position;
                // Reset has already set the base velocity, then multVel is given the facing
                // direction.
                newOnion.multVel(x, y);
            } 
        }
        
        /// <summary>
        /// Returns true only when the hit is applied, meaning the player is alive and outside the
        /// 0.6 s invincibility window. An applied hit restarts the window, adds to the score and
        /// pushes the player away from the instigator on each axis; an equal coordinate leaves that
        /// axis's velocity unchanged.
        /// </summary>
        public bool TakeDamage(double Damage, Actor instigator)
        {
            if (bDied){
                return false;
            }
            if (timeLastDamage > c_hitInvincTime) {
                CysavelState.score++;
                SetCurrentAnim(animDamage);
                Health -= Damage;
                timeLastDamage = 0;
                if (Position.X < instigator.Position.X) {
                    Velocity.X = -c_pushbackVelocity;
                } else if (Position.X > instigator.Position.X) {
                    Velocity.X = c_pushbackVelocity;
                }
                if (Position.Y < instigator.Position.Y) {
                    Velocity.Y = -c_pushbackVelocity;
                } else if (Position.Y > instigator.Position.Y) {
                    Velocity.Y = c_pushbackVelocity;
                }
                // Death needs health strictly below zero. For example, 10 health taking 10 damage
                // leaves 0, and the player survives with the pain line and sound.
                if (Health < 0) {
                    SetCurrentAnim(animDeathBottom);
                    Death();
                } else {
                    CysavelState.currentFlavorString = CysavelState.stringsPain[CysavelState.randomGenerator.Next(CysavelState.stringsPain.Count)];
                    PlaySound(CysavelGame.soundProjHit);
                }
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Repeated calls do nothing once bDied is set. Velocity still holds any pushback from
        /// TakeDamage, so a 200 pushback launches burgerTop at 400 on that axis.
        /// </summary>
        public override void Death()
        {
            if (bDied) {
                return;
            }
            MediaPlayer.Stop();
            PlaySound(CysavelGame.soundFall);
            layerDepth = 0.4f;
            burgerTop.Position.X = Position.X;
            burgerTop.Position.Y = Position.Y;
            burgerTop.Velocity.X = Velocity.X*2;
            burgerTop.Velocity.Y = Velocity.Y*2;
            CysavelState.currentFlavorString = CysavelState.stringsDeath[CysavelState.randomGenerator.Next(CysavelState.stringsDeath.Count)];
            state = ePlayerState.Dead;
            // Positive health is clamped to 0. A negative value, such as the one set by a fall, is
            // kept and shown in the death screen's health text.
            if (Health > 0) {
                Health = 0;
            }
            bDied = true;
            AELogger.Log("yeah, i died", true, false);
        }

        public void Heal(double amt)
        {
            if (bDied) {
                return;
            }
            // The += stores Health + amt first, then Min caps it at 100. The net result is Health
            // = min(Health + amt, 100).
            Health = Math.Min(Health += amt, c_defaultHealth);
        }

        public override void Draw(GameTime gameTime)
        {
            // Onions and the health text are drawn before the bDraw check, so they still appear
            // after the player sprite is hidden.
            for (int i = 0; i < c_numOnions; ++i) {
                if (onions[i].bActive) {
                    onions[i].Draw(gameTime);
                }
            }
            if (bDied) {
                if (currentAnim == animDeathBottom) {
                    burgerTop.Draw(gameTime);
                }
                // The red copy sits 2 px right and down from the black one, at a different layer
                // depth.
                Actor.DrawString("GAME OVER!", new Vector2(642, 322), Color.Red, 0.8f, false);
                Actor.DrawString("GAME OVER!", new Vector2(640, 320), Color.Black, 0.9f, false);
                // Health is truncated to int for display, so 99.7 shows as 99.
                Actor.DrawString("HEALTH: " + ((int)Health).ToString(), new Vector2(10, 642), Color.Red, 0.9f, true);
                Actor.DrawString("PRESS E TO RETURN TO MAIN MENU", new Vector2(80, 662), Color.White, 0.8f, true);
            } else {
                Actor.DrawString("HEALTH: " + ((int)Health).ToString(), new Vector2(10,642), Color.Green, 0.9f, true);
            }
            if (!bDraw) {
                return;
            }
            if (CysavelGame.bDrawDebug) {
                Actor.DrawString(state.ToString() + currentFrame.ToString() + ", " + facing.ToString(), Position, Color.Black, 0.52f, true);
                if (IsSlashboxActive())
                {
                    Actor.DrawRectangle(new Rectangle(slashBox[(int)facing].X + (int)Position.X, slashBox[(int)facing].Y + (int)Position.Y,
                        slashBox[(int)facing].Width, slashBox[(int)facing].Height), Color.Red);
                }

                // Debug quadrant outline. Each row's height is (H / 16 - 5) / 2 * 16 in integer
                // math; for a 720 px back buffer that is 45 - 5 = 40, then 20, then 320. Four
                // rectangles tile half-width columns over two such rows.
                Actor.DrawRectangle(new Rectangle(0, 0, CysavelGame.graphics.PreferredBackBufferWidth / 2, (CysavelGame.graphics.PreferredBackBufferHeight/16-5)/2*16), Color.Orange);
                Actor.DrawRectangle(new Rectangle(CysavelGame.graphics.PreferredBackBufferWidth / 2, 0, CysavelGame.graphics.PreferredBackBufferWidth / 2, (CysavelGame.graphics.PreferredBackBufferHeight / 16 - 5) / 2 * 16), Color.Orange);
                Actor.DrawRectangle(new Rectangle(0, (CysavelGame.graphics.PreferredBackBufferHeight / 16 - 5) / 2 * 16, CysavelGame.graphics.PreferredBackBufferWidth / 2, (CysavelGame.graphics.PreferredBackBufferHeight / 16 - 5) / 2 * 16), Color.Orange);
                Actor.DrawRectangle(new Rectangle(CysavelGame.graphics.PreferredBackBufferWidth / 2, (CysavelGame.graphics.PreferredBackBufferHeight / 16 - 5) / 2 * 16, CysavelGame.graphics.PreferredBackBufferWidth / 2, (CysavelGame.graphics.PreferredBackBufferHeight / 16 - 5) / 2 * 16), Color.Orange);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// A dead player in the bottom death animation is hidden. A living player plays the fall
        /// animation, gets a random non-positive health value and dies; Death keeps that value
        /// because it only clamps positive health.
        /// </summary>
        public override void TouchDeathTile()
        {
            base.TouchDeathTile();
            if (bDied) {
                if (currentAnim == animDeathBottom) {
                    bDraw = false;
                }
            } else {
                SetCurrentAnim(animFall);
                Health = -CysavelState.randomGenerator.Next(767);
                Death();
            }
        }

        /// <summary>
        /// Pushes the player out of the map along the axis with the smaller overlap, re-checking
        /// after each move. The loop only runs while both components are non-zero, for at most 10
        /// passes. From the seventh pass on, each component is multiplied by a random factor, and a
        /// factor of 0 ends the loop. For example, a result of (3, -5) moves X by -3.
        /// </summary>
        public override void HandleMapCollision()
        {
            Vector2 mapColRet = CysavelState.map.CheckCollision(this);
            for (int i = 0; mapColRet.X != 0.0f && mapColRet.Y != 0.0f && i < 10; ++i) {
                if (i > 5) {
                    mapColRet.X *= CysavelState.randomGenerator.Next(3);
                    mapColRet.Y *= CysavelState.randomGenerator.Next(3);
                }
                if (Math.Abs(mapColRet.X) < Math.Abs(mapColRet.Y)) {
                    Position.X -= mapColRet.X;
                } else {
                    Position.Y -= mapColRet.Y;
                }
                mapColRet = CysavelState.map.CheckCollision(this);
            }
        }
    }
}

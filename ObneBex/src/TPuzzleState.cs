/*
 * Runs a one-player round: one player with one gem grid, driven by the keyboard and the first
 * gamepad, with particle effects handed to the grid. OnEnter builds the shared sprite batch, the
 * interface texture, the renderers, the player and the particle system, so it must run before
 * Update or either draw method uses them. Update writes input flags into the falling gem group,
 * then advances the player, the messenger and the particles. DrawInterface draws the grid and
 * messages in one sprite batch pass, then the particles with their own 2D matrices. Draw only adds
 * gem counts and the combo to the debug text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Burst.Game;
using Burst.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ObneBex.Game
{
	public class TPuzzleState : TGameState
	{
        TPlayer                  mPlayer;
        TGridRenderer            mGridRenderer;
        List<TParticleEmitter>   mParticleEmitters = new List<TParticleEmitter>();
        TPointParticleSystem     mGemParticleSystem;
        TParticleEmitter         mOverflowEmitter;
        Matrix                   mView2D;
        Matrix                   mProjection2D;
        SpriteBatch              mSpriteBatch;
        TMessenger               mMessenger;
        Texture2D                mInterfaceTexture;

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame game = this.BaseGame;

            // The grid renderer and the messenger share this sprite batch, and OnExit disposes it.
            mSpriteBatch = new SpriteBatch(game.GraphicsDevice);

            mInterfaceTexture = game.Content.Load<Texture2D>("Texture//inGame_HD");
            mGridRenderer = new TGridRenderer(mSpriteBatch, game.ContentManager, mInterfaceTexture);
            mMessenger = new TMessenger(mSpriteBatch, mInterfaceTexture);

            // The player is given no world. Its grid sits at screen point (100, 400), and its
            // messages go to the messenger drawn in DrawInterface.
            mPlayer = new TPlayer(null);
            mPlayer.Grid = new TGemGrid(new Point(100, 400));
            mPlayer.Messenger = mMessenger;

            // The camera sits at z = 1 and looks at the origin with Y up. Only the particle system
            // uses it.
            mView2D = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            int w = game.Viewport.Width, h = game.Viewport.Height;
            mProjection2D = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), w / h, 0.01f, 100.0f);
            // This orthographic projection replaces the perspective one and spans x 0..w and y
            // -h..0. A particle meant for screen pixel (x, y) therefore has to sit at (x, -y) in
            // world space.
            mProjection2D = Matrix.CreateOrthographicOffCenter(0, w, -h, 0, 1.0f, 50.0f);

            mGemParticleSystem = new TPointParticleSystem(game.GraphicsDevice, game.ContentManager, 3000);
            mGemParticleSystem.DiffuseTexture = game.ContentManager.Load<Texture2D>("Texture//Particle//Star2");
            // Source alpha added onto the destination (One) makes overlapping star sprites
            // brighten each other instead of covering each other.
            mGemParticleSystem.AlphaBlendFunction = BlendFunction.Add;
            mGemParticleSystem.SrcBlend = Blend.SourceAlpha;
            mGemParticleSystem.DestBlend = Blend.One;

            // The first emitter holds every shared setting and starts disabled; nothing in this
            // state enables it.
            TParticleEmitter emitter = new TParticleEmitter(Vector3.Zero);
            emitter.StartColor = Color.Red;
            emitter.EndColor = Color.White;
            emitter.Acceleration = Vector3.Down * 5.0f;
            emitter.Life1 = 0.3f;
            emitter.Life2 = 1.3f;
            emitter.Size1 = 40.5f;
            emitter.Size2 = 55.8f;
            emitter.EmitCount = 2;
            emitter.EmitMode = TEmitMode.PointMode;
            emitter.Radius1 = 0.05f;
            emitter.Radius2 = 0.2f;
            emitter.AngularSpeed1 = 0.5f;
            emitter.AngularSpeed2 = 3f;
            emitter.IsFadeOut = true;
            emitter.FadeOutFactor = 0.3f;
            emitter.IsEnabled = false;
            emitter.HasRotation = true;

            mParticleEmitters.Add(emitter);
            mGemParticleSystem.AddEmitter(emitter);

            // Each later emitter is built from the one before it and keeps all of its settings,
            // with only the colors changed; the order is red, yellow, blue, green.
            emitter = new TParticleEmitter(emitter);
            emitter.StartColor = Color.Yellow;
            emitter.EndColor = Color.White;

            mParticleEmitters.Add(emitter);
            mGemParticleSystem.AddEmitter(emitter);

            emitter = new TParticleEmitter(emitter);
            emitter.StartColor = Color.Blue;
            emitter.EndColor = Color.White;

            mParticleEmitters.Add(emitter);
            mGemParticleSystem.AddEmitter(emitter);

            emitter = new TParticleEmitter(emitter);
            emitter.StartColor = Color.Green;
            emitter.EndColor = Color.White;

            mParticleEmitters.Add(emitter);
            mGemParticleSystem.AddEmitter(emitter);

            // The grid receives this same list instance, in that color order.
            mPlayer.Grid.ParticleEmitters = mParticleEmitters;

            // Copied from the green emitter, then changed to sphere mode with upward velocities
            // ranging from 50 left to 50 right and six particles per emission.
            mOverflowEmitter = new TParticleEmitter(emitter);
            mGemParticleSystem.AddEmitter(mOverflowEmitter);
            mOverflowEmitter.EmitMode = TEmitMode.SphereMode;
            mOverflowEmitter.Normal = Vector3.Up;
            mOverflowEmitter.Velocity1 = Vector3.Up * 145.0f + Vector3.Left * 50.0f;
            mOverflowEmitter.Velocity2 = Vector3.Up * 145.0f + Vector3.Right * 50.0f;
            mOverflowEmitter.Size1 = 0.5f;
            mOverflowEmitter.Size2 = 50f;
            mOverflowEmitter.Radius1 = 0.5f;
            mOverflowEmitter.Radius2 = 3f;
            mOverflowEmitter.AngularSpeed1 = 0.5f;
            mOverflowEmitter.AngularSpeed2 = 10f;
            mOverflowEmitter.StartColor = Color.Aquamarine;
            mOverflowEmitter.EndColor = Color.Turquoise;
            mOverflowEmitter.EmitCount = 6;

            mPlayer.Grid.OverflowEmitter = mOverflowEmitter;

            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Only the sprite batch is disposed here.
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            TInputManager input = this.BaseGame.InputManager;

            // Keyboard movement is read first. When pad 0 is connected, its D-pad assignments
            // below overwrite these three flags, so the keyboard moves the group only when no pad
            // is present.
            mPlayer.Grid.FallingGemGroup.IsMovingLeft = input.CurrentKeyboardState.IsKeyDown(Keys.Left);
            mPlayer.Grid.FallingGemGroup.IsMovingRight = input.CurrentKeyboardState.IsKeyDown(Keys.Right);
            mPlayer.Grid.FallingGemGroup.IsFastFalling = input.CurrentKeyboardState.IsKeyDown(Keys.Down);
            // A new key press sets rotation to true, and the pad branch never resets it, so
            // keyboard and pad rotation both work.
            if (input.HasKeyPressed(Keys.Z))
                mPlayer.Grid.FallingGemGroup.IsRotateCW = true;

            if (input.HasKeyPressed(Keys.X))
                mPlayer.Grid.FallingGemGroup.IsRotateCCW = true;
            if (input.CurrentGamePadStates[0].IsConnected)
            {
                GamePadState pad = input.CurrentGamePadStates[0];
                mPlayer.Grid.FallingGemGroup.IsMovingLeft = pad.DPad.Left == ButtonState.Pressed;
                mPlayer.Grid.FallingGemGroup.IsMovingRight = pad.DPad.Right == ButtonState.Pressed;
                mPlayer.Grid.FallingGemGroup.IsFastFalling = pad.DPad.Down == ButtonState.Pressed;
                // Here the shoulder buttons rotate, right for clockwise, and HasButtonPressed is
                // called without a player index.
                if (input.HasButtonPressed(Buttons.RightShoulder))
                    mPlayer.Grid.FallingGemGroup.IsRotateCW = true;

                if (input.HasButtonPressed(Buttons.LeftShoulder))
                    mPlayer.Grid.FallingGemGroup.IsRotateCCW = true;
            }

            // Flags are written before the player update, so they take effect in this same frame.
            mPlayer.Update(dt);
            mMessenger.Update(dt);

            mGemParticleSystem.Update(dt);
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);

            StringBuilder sb = new StringBuilder();
            // Gem types 0 to 4 are listed by enum value, each with its GemsCount entry on its own
            // line, then the combo, for example "Combo: 3".
            for (int i = 0; i < 5; i++)
            {
                sb.Append((TGemType)i);
                sb.Append(" ");
                sb.Append(mPlayer.Grid.GemsCount[i]);
                sb.Append("\n");
            }
            sb.Append("Combo: ");
            sb.Append(mPlayer.Grid.ComboCount);

            this.BaseGame.DebugString += sb.ToString();
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            mSpriteBatch.Begin();
            mGridRenderer.Draw(mPlayer);
            mMessenger.Draw();
            mSpriteBatch.End();

            // Particles are drawn after the sprite batch pass has ended, using the view and
            // projection built in OnEnter.
            mGemParticleSystem.Draw(ref mView2D, ref mProjection2D);
        }
	}
}

/*
 * Runs a particle-effect test screen in screen space. OnEnter builds a 2D camera, a point particle
 * system with additive blending, a billboard system and two emitters that share one setup, and
 * stores the emitters in a list. Each Update advances the point system and every system in
 * mParticleSystems by dt. DrawInterface draws those same systems with the 2D matrices after an
 * empty sprite batch pass. OnEnter must run before Update or DrawInterface, since it creates every
 * object they use.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Burst.Game;
using Burst.Graphics;
using Burst.Audio;
using Burst.Utility;

namespace ObneBex.Game
{
    public class TEffectTestState : TGameState
    {
        private TPointParticleSystem mPointParticleSystem;
        private TBillboardParticleSystem mBillboardParticleSystem;
        private Matrix mView2D;
        private Matrix mProjection2D;
        private SpriteBatch mSpriteBatch;

        private List<TParticleSystem> mParticleSystems = new List<TParticleSystem>();
        private List<TParticleEmitter> mParticleEmitters = new List<TParticleEmitter>();

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame baseGame = BaseGame;
            mSpriteBatch = new SpriteBatch(baseGame.GraphicsDevice);

            int screenWidth = baseGame.Viewport.Width;
            int screenHeight = baseGame.Viewport.Height;
            // The camera sits at z = 1 looking at the origin, so particles on the z = 0 plane lie
            // 1 unit away, inside the near (1) and far (50) planes set below.
            mView2D = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            // X maps 0 to width and Y maps -height to 0, so screen positions use negated Y. For
            // example, (320, -400) appears 320 pixels right and 400 down from the top-left.
            mProjection2D = Matrix.CreateOrthographicOffCenter(0, screenWidth, -screenHeight, 0, 1, 50);

            mPointParticleSystem = new TPointParticleSystem(baseGame.GraphicsDevice, baseGame.ContentManager, 3000);
            mPointParticleSystem.DiffuseTexture = baseGame.ContentManager.Load<Texture2D>("Texture//Particle//Effect_Star8");
            // Source times alpha plus destination times one: overlapping particles add their light
            // together and only brighten.
            mPointParticleSystem.AlphaBlendFunction = BlendFunction.Add;
            mPointParticleSystem.SrcBlend = Blend.SourceAlpha;
            mPointParticleSystem.DestBlend = Blend.One;
            mBillboardParticleSystem = new TBillboardParticleSystem(baseGame.GraphicsDevice, baseGame.ContentManager, 1000);
            mBillboardParticleSystem.AlphaBlendFunction = BlendFunction.Add;
            mBillboardParticleSystem.SrcBlend = Blend.SourceAlpha;
            mBillboardParticleSystem.DestBlend = Blend.One;

            // Initialize the emitter
            TParticleEmitter emitter;

            // The negative Y follows the projection above and places the emitter 400 pixels below
            // the top edge.
            emitter = new TParticleEmitter(new Vector3(320, -400, 0));
            emitter.StartColor = Color.White;
            emitter.EndColor = Color.Blue;
            emitter.Velocity1 = new Vector3(0, 300, 0);
            emitter.Velocity2 = new Vector3(0, 100, 0);
            emitter.Acceleration = Vector3.Down * 5;
            emitter.Life1 = 0.3f;
            emitter.Life2 = 1.3f;
            emitter.Size1 = 80.5f;
            emitter.Size2 = 85.8f;
            emitter.EmitCount = 1;
            emitter.EmitMode = TEmitMode.PointMode;
            emitter.Radius1 = 0.05f;
            emitter.Radius2 = 3.2f;
            emitter.AngularSpeed1 = 0.5f;
            emitter.AngularSpeed2 = 3.0f;
            emitter.IsFadeOut = true;
            emitter.FadeOutFactor = 0.3f;
            emitter.IsEnabled = true;
            mParticleEmitters.Add(emitter);
            mPointParticleSystem.AddEmitter(emitter);

            // This emitter is built from the first one and then gets only new colors, so both
            // start from the same point with the same motion settings.
            emitter = new TParticleEmitter(emitter);
            emitter.StartColor = Color.Yellow;
            emitter.EndColor = Color.White;
            mParticleEmitters.Add(emitter);
            mPointParticleSystem.AddEmitter(emitter);

            // Set the flags
            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Frees the sprite batch that OnEnter creates; each entry makes a new one.
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            TInputManager inputHandler = BaseGame.InputManager;

            mPointParticleSystem.Update(dt);
            for (int i = 0; i < mParticleSystems.Count; i++)
            {
                mParticleSystems[i].Update(dt);
            }
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);
            
            mSpriteBatch.Begin();

            mSpriteBatch.End();

            // Particles are drawn after End, so they appear over any interface sprites, in the
            // same screen space as the emitter positions.
            mPointParticleSystem.Draw(ref mView2D, ref mProjection2D);
            for (int i = 0; i < mParticleSystems.Count; i++)
            {
                mParticleSystems[i].Draw(ref mView2D, ref mProjection2D);
            }
        }
    }
}

/*
 * Builds and draws a character-select screen. OnEnter loads the interface atlas, a leather
 * backdrop and five particle textures. SetupBackground then works out every layout rectangle once,
 * using the viewport and its title-safe area. Update only spins the magic signs. DrawInterface
 * draws the signs, the backdrop and the atlas pieces in one sprite batch. The sign and target
 * lists are only appended to, in SetupBackground, and this class never clears them. OnExit
 * disposes the sprite batch that OnEnter created.
 */
using System.Collections.Generic;
using Burst.Game;
using Burst.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ObneBex.Game
{
    public class TSelectCharacterState : TGameState
    {
        /// <summary>
        /// Pairs a source region of the interface atlas with the screen rectangle it is stretched
        /// into, so drawing needs no further calculation.
        /// </summary>
        private struct TDrawTarget
        {
            public Rectangle SrcRect;
            public Rectangle DestRect;

            public TDrawTarget(Rectangle srcRect, Rectangle destRect)
            {
                SrcRect = srcRect;
                DestRect = destRect;
            }
        }

        /// <summary>
        /// The members take the values 0 to 4, and TypeCount equals 5, one more than the last real
        /// member, so it can size arrays or bound loops.
        /// </summary>
        public enum TSkinType
        {
            BaseInterface,
            Adelia,
            Calla,
            Tessa,
            Zephyr,

            TypeCount
        }

        private SpriteBatch mSpriteBatch;

       
        private Texture2D mInterfaceTexture;

        private Texture2D mLeatherBackground;
        /// <summary>
        /// X is the horizontal center of the title-safe area. Y is the height of the dividing line,
        /// 41.67% of the way down that area. Many placements in SetupBackground are measured from
        /// this point.
        /// </summary>
        private Vector2 mMiddleLineCenter;
        private Rectangle mLeatherBackgroundDestRect;

        /// <summary>
        /// Filled in draw order, so later entries are drawn over earlier ones.
        /// </summary>
        private List<TDrawTarget> mDrawTargets = new List<TDrawTarget>();

        /// <summary>
        /// A decorative sprite spinning about its own middle. Rotation is passed straight to
        /// SpriteBatch.Draw, so it is in radians, and it advances by AngularVelocity per unit of
        /// dt.
        /// </summary>
        private class TMagicSign
        {
            public Texture2D Texture;
            public Vector2 Position;
            public float AngularVelocity;
            public float Rotation;
            public float Scale;
            public Vector2 Center;

            public TMagicSign(Texture2D texture, Vector2 position, float angularVelocity, float rotation, float scale)
            {
                Texture = texture;
                Position = position;
                AngularVelocity = angularVelocity;
                Rotation = rotation;
                Scale = scale;
                // Setting the origin to the texture middle makes the sign spin in place around
                // Position. Integer division drops the half pixel of odd sizes.
                Center = new Vector2(texture.Width / 2, texture.Height / 2);
            }
        }
        private List<TMagicSign> mMagicSigns = new List<TMagicSign>();
        Texture2D[] mMagicSignTextures;

        private class TCharacterInfo
        {
        }

        /// <summary>
        /// Screen rectangles of the four character panels and their name plates, stored by index as
        /// they are laid out.
        /// </summary>
        private Rectangle[] mCharacterBackgroundBounds;
        private Rectangle[] mCharacterNameBounds;

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame game = this.BaseGame;

            // A new sprite batch is made on every entry and is disposed in OnExit.
            mSpriteBatch = new SpriteBatch(game.GraphicsDevice);
           
            mInterfaceTexture = game.Content.Load<Texture2D>("Texture//inGame_HD");
            mLeatherBackground = game.ContentManager.Load<Texture2D>("Texture/LeatherBackground");
            // The order matters: SetupBackground picks these textures by index 0 to 4.
            mMagicSignTextures = new Texture2D[5]
            {
                game.ContentManager.Load<Texture2D>("Texture/Particle/Effect_Pattern_9"),
                game.ContentManager.Load<Texture2D>("Texture/Particle/Effect_Star8"),
                game.ContentManager.Load<Texture2D>("Texture/Particle/Effect_Pattern_5"),
                game.ContentManager.Load<Texture2D>("Texture/Particle/Effect_Pattern_2"),
                game.ContentManager.Load<Texture2D>("Texture/Particle/Effect_Pattern_3"),
            };

            // These must exist before SetupBackground runs, because it writes indexes 0 to 3 of
            // each.
            mCharacterBackgroundBounds = new Rectangle[4];
            mCharacterNameBounds = new Rectangle[4];

            SetupBackground();

            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            UpdateMagicSigns(dt);
        }

        public override void Draw(float dt)
        {
            base.Draw(dt);
        }

        public override void DrawInterface(float dt)
        {
            base.DrawInterface(dt);

            // The default Begin draws in call order. The signs therefore end up under the leather
            // backdrop, and the atlas pieces end up on top of both. In this sort mode the 0.1
            // layer depth has no effect.
            mSpriteBatch.Begin();
            for (int i = 0; i < mMagicSigns.Count; i++)
            {
                // Color.Gray dims each sign to about half brightness.
                mSpriteBatch.Draw(mMagicSigns[i].Texture, 
                    mMagicSigns[i].Position,
                    null,
                    Color.Gray,
                    mMagicSigns[i].Rotation,
                    mMagicSigns[i].Center,
                    mMagicSigns[i].Scale,
                    SpriteEffects.None,
                    0.1f);
            } 
            // Covers the screen from the top down to the dividing line. Any part of a sign above
            // that line is hidden.
            mSpriteBatch.Draw(mLeatherBackground, mLeatherBackgroundDestRect,
                Color.White);

            for (int i = 0; i < mDrawTargets.Count; i++)
            {
                mSpriteBatch.Draw(mInterfaceTexture, mDrawTargets[i].DestRect, mDrawTargets[i].SrcRect, Color.White);
            }
            mSpriteBatch.End();
        }

        private void SetupBackground()
        {
            TBaseGame game = this.BaseGame;
            Viewport viewport =game.Viewport;
            Rectangle titleBounds = viewport.TitleSafeArea;
            // Example: a title-safe area at Y 36 with height 648 gives a line at 36 + 270 = 306.
            mMiddleLineCenter.X = titleBounds.X + titleBounds.Width / 2;
            mMiddleLineCenter.Y = titleBounds.Y + (titleBounds.Height * 0.4166667f);

            // Sign 0 is centred on the left edge at the dividing line, so its upper half falls
            // under the leather. Signs with a positive velocity turn the opposite way to those
            // with a negative one.
            mMagicSigns.Add(new TMagicSign(mMagicSignTextures[0],
                new Vector2(0.0f, mMiddleLineCenter.Y),
                0.5f,
                0.0f, 1.0f));

            mMagicSigns.Add(new TMagicSign(mMagicSignTextures[1],
                new Vector2(mMiddleLineCenter.X - 50.0f, mMiddleLineCenter.Y + 30),
                -0.5f,
                0.0f, 0.7f));

            // These positions are offsets from the right and bottom edges, so the signs follow the
            // screen size.
            mMagicSigns.Add(new TMagicSign(mMagicSignTextures[2],
                new Vector2(viewport.X + viewport.Width - 80.0f, mMiddleLineCenter.Y + 70),
                -0.2f,
                0.0f,0.9f));

            mMagicSigns.Add(new TMagicSign(mMagicSignTextures[3],
                new Vector2(viewport.X + viewport.Width - 140.0f, viewport.Height - 70),
                0.42f,
                0.0f, 0.75f));
         
            mMagicSigns.Add(new TMagicSign(mMagicSignTextures[4],
                new Vector2(mMiddleLineCenter.X- 130.0f, viewport.Height - 30),
                -0.5f,
                0.0f, 0.88f));

            
            // Spans the full viewport width, not just the title-safe width.
            mLeatherBackgroundDestRect = new Rectangle(0, 0, viewport.Width, (int)mMiddleLineCenter.Y);

            Rectangle srcRect = new Rectangle();
            Rectangle drawRect = new Rectangle();

            int margin = 20;
            
            // The top-left piece is inset by margin and drawn at its native 250 by 38 size.
            srcRect = new Rectangle(256, 258, 250, 38);
            drawRect = new Rectangle(margin, margin, srcRect.Width, srcRect.Height);
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));

            // The rows below start at 38 + 2 * 20 = 78 pixels from the top.
            int logoBounds = srcRect.Height + margin * 2;
            srcRect = new Rectangle(128, 252, 120, 40);

            // The two columns meet at half the center X. With X at 640, one 120-wide piece runs
            // from 200 to 320 and its twin from 320 to 440.
            int xStart = (int)mMiddleLineCenter.X / 2 - srcRect.Width;
            int xEnd = (int)mMiddleLineCenter.X / 2 ;

            // Three rows, each 40 high, are stacked with no gap, covering Y 78 to 198.
            for (int i = 0; i < 3; i++)
            {
                drawRect = new Rectangle(xStart, logoBounds, srcRect.Width, srcRect.Height);
                mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));

                drawRect = new Rectangle(xEnd, logoBounds, srcRect.Width, srcRect.Height);
                mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
                
                logoBounds += srcRect.Height;
            }
      
            srcRect = new Rectangle(126, 350, 296, 162);
            // The bottom edge sits margin pixels above the dividing line, and the left edge is at
            // the screen center.
            drawRect = new Rectangle((int)mMiddleLineCenter.X, (int)mMiddleLineCenter.Y - margin - srcRect.Height,
                srcRect.Width, srcRect.Height);
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));

            srcRect = new Rectangle(488, 85, 18, 4);
            // A 4-pixel strip of the atlas is stretched across the whole width to form the
            // dividing line.
            drawRect = new Rectangle(0, (int)mMiddleLineCenter.Y,
                viewport.Width, srcRect.Height);
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));

            int yMargin = 40;

            srcRect = new Rectangle(0, 0, 124, 244);

            int middleBetween = viewport.Width / 2;

            // Shares half the viewport width between two 124-wide panels and three equal gaps. For
            // a width of 1280: (640 - 248) / 3 = 130.
            int margin2 = (middleBetween - (srcRect.Width*2))/3;

            // Panels start 40 pixels below the dividing line, offset from the title-safe left
            // edge.
            drawRect = new Rectangle(titleBounds.X + margin2, (int)mMiddleLineCenter.Y  + yMargin, srcRect.Width, srcRect.Height);
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterBackgroundBounds[0] = drawRect;

            drawRect.X += srcRect.Width + margin2;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterBackgroundBounds[1] = drawRect;

            // A double gap splits the left pair from the right pair. With the title-safe X at 64,
            // the panels land at 194, 448, 832 and 1086, and the last one ends at 1210.
            drawRect.X += srcRect.Width + margin2*2;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterBackgroundBounds[2] = drawRect;

            drawRect.X += srcRect.Width + margin2;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterBackgroundBounds[3] = drawRect;
            
            // The bottom of the panels. Name plates are centred on this edge by moving up half
            // their height.
            int textBounds =  drawRect.Y + srcRect.Height;

            srcRect = new Rectangle(353, 124, 158, 47);
            int textCenterBounds = srcRect.Width/2;
            margin2 = (middleBetween - (srcRect.Width*2))/3;
            textBounds -= srcRect.Height/2;

            // Each plate is centred on its panel at Center.X minus half the plate width. For the
            // panel at 194, Center.X is 256, so the plate X is 256 - 79 = 177.
            drawRect = new Rectangle(mCharacterBackgroundBounds[0].Center.X - textCenterBounds, textBounds, srcRect.Width, srcRect.Height);
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterNameBounds[0] = drawRect;

           
            drawRect.X = mCharacterBackgroundBounds[1].Center.X - textCenterBounds;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterNameBounds[1] = drawRect;

            drawRect.X = mCharacterBackgroundBounds[2].Center.X - textCenterBounds;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterNameBounds[2] = drawRect;

            drawRect.X = mCharacterBackgroundBounds[3].Center.X - textCenterBounds;
            mDrawTargets.Add(new TDrawTarget(srcRect, drawRect));
            mCharacterNameBounds[3] = drawRect;

        }

        private void SetupGUI()
        {
            TBaseGame game =this.BaseGame;

            mGuiManager = new TGUIManager(game);
            mGuiManager.AddSkin("Texture/Interface_LowRes");
            mGuiManager.AddSkin("Texture/character_textureSet_003");
            mGuiManager.AddSkin("Texture/character_textureSet_004");
            mGuiManager.AddSkin("Texture/character_textureSet_005");
            mGuiManager.AddSkin("Texture/character_textureSet_006");
            mGuiManager.AddButtonBound("CharacterIcon",
                new Rectangle[] { new Rectangle(0, 37, 120, 40) });       
        }

        private void UpdateMagicSigns(float dt)
        {
            for (int i = 0; i < mMagicSigns.Count; i++)
            {
                // Rotation keeps growing and is never wrapped back into a 0 to 2π range.
                mMagicSigns[i].Rotation += mMagicSigns[i].AngularVelocity * dt;
            }
        }     
    }
}

/*
 * Runs the menu GUI. Each frame, Update turns gamepad or keyboard input into focus moves on the
 * current TGUILayout, button presses and releases, and per-frame action flags. Draw renders that
 * layout and a highlight over the focused button inside one shared sprite batch, then draws the
 * line manager. Textures added with AddSkin and rectangles registered by name in mButtonBounds
 * form the skin, and LoadDefaultSkin fills both. The focus highlight in Draw reads the first
 * texture, so a skin must be added before Draw runs with a focused button. A layout assigned
 * through GUILayout is made visible, pointed back at this manager and focused.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Burst.Game;
using Burst.Graphics;

namespace Burst.GUI
{
    public class TGUIManager
    {
        TBaseGame mBaseGame;

        TGUILayout mGuiLayout;
        TLineManager mLineManager;

        SpriteBatch mSpriteBatch;

        /// <summary>
        /// Textures in the order AddSkin loaded them. Draw indexes 0 directly, while GetSkin takes
        /// a one-based ID.
        /// </summary>
        List<Texture2D> mSkinTextures = new List<Texture2D>();

        /// <summary>
        /// Named arrays of source rectangles. A highlighted variant uses the same name with "_H"
        /// appended, and Draw relies on that when it looks one up.
        /// </summary>
        Dictionary<string, Rectangle[]> mButtonBounds = new Dictionary<string, Rectangle[]>();
        SpriteFont mSpriteFont;

        /// <summary>
        /// When false, Update skips polling and only clears the action flags.
        /// </summary>
        bool mIsInputEnabled = true;
        Vector2 mTextOffset;
        
        /// <summary>
        /// These flags are public and only describe the current frame; ProcessInput clears them
        /// first, and Update clears them on frames where input is disabled, so they stay false
        /// there.
        /// </summary>
        public bool mHasUpAction;
        public bool mHasDownAction;
        public bool mHasLeftAction;
        public bool mHasRightAction;
        public bool mHasConfirmAction;
        public bool mHasCancelAction;

        /// <summary>
        /// When set, up/down input (and, with the next flag, left/right input) still raises the
        /// action flags but no longer moves the layout's focus.
        /// </summary>
        public bool mIsDisableVerticalFocusMove;
        public bool mIsDisableHorizontalFocusMove;

        public TGUIManager(TBaseGame baseGame)
        {
            mBaseGame = baseGame;

            mLineManager = new TLineManager(mBaseGame.GraphicsDevice);

            mSpriteBatch = new SpriteBatch(mBaseGame.GraphicsDevice);
            // A default layout is created here, so mGuiLayout stays non-null until null is
            // assigned to GUILayout.
            mGuiLayout = new TGUILayout(this);            
        }

        public void Update(float dt)
        {
            if (mIsInputEnabled)
            {
                ProcessInput(dt);
            }
            else
            {
                // Clearing here keeps flags from the last enabled frame from being read as new
                // input.
                ResetActions();
            }
        }

        public void Draw(float dt)
        {
            // starts the sprite batch
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            // Wrap addressing on sampler 0 lets tiled skins such as the background repeat instead
            // of clamping at the edge. Immediate mode applies the batch's states at Begin, so this
            // setting is not overridden when the sprites are drawn.
            mBaseGame.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            mBaseGame.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            // With a null layout, nothing is drawn here, but the batch is still begun and ended
            // and lines are still drawn.
            if (mGuiLayout != null)
            {
                mGuiLayout.Draw(dt);

                if (mGuiLayout.CurrentFocusButton != null)
                {
                    // Any button whose bound name contains "Ship", such as "Ship_Duck", shares the
                    // single "NetButton_H" highlight. Other buttons look up their own name plus
                    // "_H", so "OrangeButton" becomes "OrangeButton_H". A name with no entry
                    // yields null bounds.
                    if (mGuiLayout.CurrentFocusButton.ButtonBoundName.Contains("Ship"))
                        mGuiLayout.CurrentFocusButton.Draw(mSpriteBatch, mSkinTextures[0],
                            GetButtonBounds("NetButton_H"));

                    else
                        mGuiLayout.CurrentFocusButton.Draw(mSpriteBatch, mSkinTextures[0],
                            GetButtonBounds(mGuiLayout.CurrentFocusButton.ButtonBoundName + "_H"));
                }
            }
            // ends the sprite batch
            mSpriteBatch.End();

            // Lines are drawn after End, outside the sprite batch, with identity view and
            // projection matrices.
            mLineManager.Draw(Matrix.Identity, Matrix.Identity);
        }

        public void ResetActions()
        {
            mHasUpAction = false;
            mHasDownAction = false;
            mHasLeftAction = false;
            mHasRightAction = false;
            mHasConfirmAction = false;
            mHasCancelAction = false;
        }

        public void ProcessInput(float dt)
        {
            // Flags are cleared before polling, so each frame reports only that frame's presses.
            ResetActions();

            int connectedGamePadCount = 0;
            // Each of the four pads is checked, and every connected one is handled in turn, so two
            // pads pressing Up in one frame call FocusMoveUp twice.
            for (int pi = 0; pi < 4; pi++)
            {
                PlayerIndex playerIndex = (PlayerIndex)pi;
                if (GamePad.GetState(playerIndex).IsConnected)
                {   
                    ProcessInputGamePad(playerIndex);
                    connectedGamePadCount++;
                }
            }

            // The keyboard is read only when no pad is connected; with any pad plugged in, keys
            // are ignored.
            if (connectedGamePadCount == 0)
                ProcessInputKeyboard();
        }

        void ProcessInputGamePad(PlayerIndex playerIndex)
        {
            if (mGuiLayout == null)
                return;

            TInputManager inputManager = mBaseGame.InputManager;

            // Up is tested before down with else-if, so if both report a press in one frame only
            // up counts. Left wins over right the same way.
            if (inputManager.HasButtonPressed(playerIndex, Buttons.DPadUp) ||
                inputManager.HasButtonPressed(playerIndex, Buttons.LeftThumbstickUp))
            {
                if (!mIsDisableVerticalFocusMove)
                    mGuiLayout.FocusMoveUp();
                // The flag is set even when vertical focus movement is disabled, so callers can
                // still act on the direction.
                mHasUpAction = true;
            }
            else if (inputManager.HasButtonPressed(playerIndex, Buttons.DPadDown) ||
                     inputManager.HasButtonPressed(playerIndex, Buttons.LeftThumbstickDown))
            {
                if (!mIsDisableVerticalFocusMove)
                    mGuiLayout.FocusMoveDown();
                mHasDownAction = true;
            }

            if (inputManager.HasButtonPressed(playerIndex, Buttons.DPadLeft) ||
                inputManager.HasButtonPressed(playerIndex, Buttons.LeftThumbstickLeft))
            {
                if (!mIsDisableHorizontalFocusMove)
                    mGuiLayout.FocusMoveLeft();
                mHasLeftAction = true;
            }
            else if (inputManager.HasButtonPressed(playerIndex, Buttons.DPadRight) ||
                     inputManager.HasButtonPressed(playerIndex, Buttons.LeftThumbstickRight))
            {
                if (!mIsDisableHorizontalFocusMove)
                    mGuiLayout.FocusMoveRight();
                mHasRightAction = true;
            }

            if (inputManager.HasButtonPressed(playerIndex, Buttons.A))
            {
                // Press reaches only an enabled focused button, but the confirm flag is raised
                // whether or not any button took the press.
                if (mGuiLayout.CurrentFocusButton != null && mGuiLayout.CurrentFocusButton.IsEnabled)
                {
                    mGuiLayout.CurrentFocusButton.Press(playerIndex);
                }

                mHasConfirmAction = true;
            }
            else if (inputManager.HasButtonReleased(playerIndex, Buttons.A))
            {
                // Release reaches the focused button even if it is disabled, and only on a frame
                // where A was not newly pressed.
                if (mGuiLayout.CurrentFocusButton != null)
                    mGuiLayout.CurrentFocusButton.Release();
            }

            if (inputManager.HasButtonPressed(playerIndex, Buttons.B))
            {
                mHasCancelAction = true;
            }
        }

        void ProcessInputKeyboard()
        {
            if (mGuiLayout == null)
                return;
            
            TInputManager inputManager = mBaseGame.InputManager;

            // Same mapping as the gamepad path: arrow keys move, Enter confirms and Escape
            // cancels. Presses are credited to PlayerIndex.One.
            if (inputManager.HasKeyPressed(Keys.Up))
            {
                if (!mIsDisableVerticalFocusMove)
                    mGuiLayout.FocusMoveUp();
                mHasUpAction = true;
            }
            else if (inputManager.HasKeyPressed(Keys.Down))
            {
                if (!mIsDisableVerticalFocusMove)
                    mGuiLayout.FocusMoveDown();
                mHasDownAction = true;
            }

            if (inputManager.HasKeyPressed(Keys.Left))
            {
                if (!mIsDisableHorizontalFocusMove)
                    mGuiLayout.FocusMoveLeft();
                mHasLeftAction = true;
            }
            else if (inputManager.HasKeyPressed(Keys.Right))
            {
                if (!mIsDisableHorizontalFocusMove)
                    mGuiLayout.FocusMoveRight();
                mHasRightAction = true;
            }

            if (inputManager.HasKeyPressed(Keys.Enter))
            {
                if (mGuiLayout.CurrentFocusButton != null)
                {
                    if (mGuiLayout.CurrentFocusButton.IsEnabled)
                        mGuiLayout.CurrentFocusButton.Press(PlayerIndex.One);
                }

                mHasConfirmAction = true;
            }
            else if (inputManager.HasKeyRelease(Keys.Enter))
            {
                if (mGuiLayout.CurrentFocusButton != null)
                    mGuiLayout.CurrentFocusButton.Release();
            }

            if (inputManager.HasKeyPressed(Keys.Escape))
            {
                mHasCancelAction = true;
            }
        }

        /// <summary>
        /// Reads only the flags, so it is true for direction input even when focus movement was
        /// disabled.
        /// </summary>
        public bool HasMoveFocus()
        {
            return mHasLeftAction || mHasRightAction || mHasUpAction || mHasDownAction;
        }

        public void AddSkin(string skinFileID)
        {
            // Each call appends, so a texture's index equals the number of skins added before it.
            // Loading the same ID twice adds a second entry.
            mSkinTextures.Add(mBaseGame.ContentManager.Load<Texture2D>(skinFileID));
        }

        public void LoadFont(string fontFileID)
        {
            mSpriteFont = mBaseGame.ContentManager.Load<SpriteFont>(fontFileID);
        }

        public void AddButtonBound(string name, Rectangle[] bounds)
        {
            // Dictionary.Add throws ArgumentException if the name is already registered, including
            // names that LoadDefaultSkin added.
            mButtonBounds.Add(name, bounds);
        }

        public Rectangle[] GetButtonBounds(string name)
        {
            // An unknown name returns null rather than throwing.
            if (mButtonBounds.ContainsKey(name))
                return mButtonBounds[name];
            return null;
        }

        public void ClearLayout()
        {
            // Requires a non-null layout.
            mGuiLayout.ClearButtonGroups();
        }

        public Texture2D GetSkin(int skinID)
        {
            // skinID is one-based: GetSkin(1) returns mSkinTextures[0]. An ID of 0, or one above
            // the count, throws ArgumentOutOfRangeException.
            return mSkinTextures[skinID-1];
        }


        public Vector2 DrawStringCenter(string s, Vector2 center)
        {            
            // Needs a font loaded through LoadFont. The measured size is returned to the caller.
            Vector2 stringSize = mSpriteFont.MeasureString(s);
            // The x position is center.X minus half the string width, so the text is centered on
            // it. The method must be called between Begin and End of the shared batch.
            mSpriteBatch.DrawString(mSpriteFont,s, new Vector2(center.X-stringSize.X/2,center.Y), Color.White);            
            return stringSize;
        }
        public TGUILayout GUILayout
        {
            get
            {
                return mGuiLayout;
            }
            set
            {
                mGuiLayout = value;
                // Assigning null is allowed; Draw and input handling then skip the layout.
                if (mGuiLayout != null)
                {
                    mGuiLayout.IsVisible = true;
                    mGuiLayout.GuiManager = this;
                    mGuiLayout.Focus();
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it affect the lookups in Draw and
        /// GetButtonBounds.
        /// </summary>
        public Dictionary<string, Rectangle[]> ButtonBounds
        {
            get
            {
                return mButtonBounds;
            }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return mSpriteBatch;
            }
        }

        /// <summary>
        /// Returns the live list, so adding or removing textures shifts the indices used by Draw
        /// and GetSkin.
        /// </summary>
        public List<Texture2D> SkinTextures
        {
            get
            {
                return mSkinTextures;
            }
        }

        public TLineManager LineManager
        {
            get
            {
                return mLineManager;
            }
        }

        public SpriteFont Font
        {
            get
            {
                return mSpriteFont;
            }
        }

        public bool IsInputEnabled
        {
            get
            {
                return mIsInputEnabled;
            }
            set
            {
                mIsInputEnabled = value;
            }
        }

        public Vector2 TextOffset
        {
            get
            {
                return mTextOffset;
            }
            set
            {
                mTextOffset = value;
            }
        }

        public void LoadDefaultSkin()
        {
            // The font and four textures load on every call. The textures land after any skins
            // already added, so the trailing index comments hold only when the list starts empty.
            LoadFont("Arial");
            AddSkin("Texture//GUISkin");	//0	:GUISkin
            AddSkin("Texture//NetPattern");	//1	:Net
            AddSkin("Texture//Logo");  //2 :Logo
            AddSkin("Texture//bkgdTile");  //3 :Bkgd Tile

            // Bounds are added only to an empty dictionary. A second call, or an earlier
            // AddButtonBound, therefore skips all of them and never hits the duplicate-key
            // exception from Add.
            if (mButtonBounds.Count == 0)
            {
                // store skin bounds
                mButtonBounds.Add("OrangeButton", new Rectangle[3]{  new Rectangle (100,470,14,26),
                                            new Rectangle (114,470,14,26),
                                            new Rectangle (128,470,14,26),});

                mButtonBounds.Add("OrangeButton_H", new Rectangle[3]{   new Rectangle (150,470,14,26),
                                            new Rectangle (164,470,14,26),
                                            new Rectangle (178,470,14,26),});

                // NetButton_H is also the highlight Draw uses for every button whose name contains
                // "Ship".
                mButtonBounds.Add("NetButton", new Rectangle[1] { new Rectangle(231, 268, 27, 27) });
                mButtonBounds.Add("NetButton_H", new Rectangle[1] { new Rectangle(203, 146, 83, 83) });

                mButtonBounds.Add("TeamBlue_Bg", new Rectangle[3] { new Rectangle(96, 0, 49, 217), 
                      new Rectangle(145, 0, 26, 217), new Rectangle(171, 0, 26, 217)});
                mButtonBounds.Add("TeamRed_Bg", new Rectangle[3] { new Rectangle(96, 232, 49, 217), 
                      new Rectangle(145, 232, 26, 217), new Rectangle(171, 232, 26, 217)});

                mButtonBounds.Add("ShortMenu_Bg", new Rectangle[3] { new Rectangle(0, 0, 29, 85), 
                      new Rectangle(29, 0, 29, 85), new Rectangle(58, 0, 29, 85)});
                mButtonBounds.Add("MiddleMenu_Bg", new Rectangle[3] { new Rectangle(203, 0, 29, 133), 
                      new Rectangle(232, 0, 29, 133), new Rectangle(261, 0, 29, 133)});
                mButtonBounds.Add("LongMenu_Bg", new Rectangle[3] { new Rectangle(0, 103, 29, 409), 
                      new Rectangle(29, 103, 29, 409), new Rectangle(58, 103, 29, 409)});

                // All six ship entries share this rectangle as their third element.
                Rectangle panelBound = new Rectangle(373, 417, 126, 95);
                mButtonBounds.Add("Ship_Duck", new Rectangle[3] { new Rectangle(297, 0, 121, 89), 
                      new Rectangle(437, 68, 54, 54), panelBound});
                mButtonBounds.Add("Ship_Forky", new Rectangle[3] { new Rectangle(299, 88, 121, 89), 
                      new Rectangle(438, 306, 54, 54), panelBound});
                mButtonBounds.Add("Ship_Bath", new Rectangle[3] { new Rectangle(295, 179, 121, 89), 
                      new Rectangle(438, 8, 54, 54), panelBound});
                mButtonBounds.Add("Ship_Rubber", new Rectangle[3] { new Rectangle(300, 264, 121, 89), 
                      new Rectangle(438, 126, 54, 54), panelBound});
                mButtonBounds.Add("Ship_Fish", new Rectangle[3] { new Rectangle(200, 334, 121, 89), 
                      new Rectangle(437, 245, 54, 54), panelBound});
                mButtonBounds.Add("Ship_Shark", new Rectangle[3] { new Rectangle(212, 418, 121, 89), 
                      new Rectangle(438, 187, 54, 54), panelBound});
            }
        }
    }
}

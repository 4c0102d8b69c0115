/*
 * Draws a skinned GUI button and tracks whether it is enabled, focused and pressed. Each
 * constructor stores the manager and the destination rectangle, looks up the source pieces for the
 * bound name, installs empty default callbacks and then splits the destination into pieces. That
 * order matters because the split reads the source widths. A bound name with three source
 * rectangles gives a three-piece button whose middle stretches to fill the width, and a name with
 * one rectangle gives a single stretched image. Press and Release flip the pressed flag and call
 * the press and release delegates, and Draw tints the background and the centred text with the
 * custom, disabled, pressed or normal colour.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Burst.GUI
{
    public class TButton
    {
        // Delegate
        public delegate void TButtonEvent(TButton button);
        /// <summary>
        /// Press callbacks also receive the PlayerIndex passed to Press, so a handler can tell
        /// which controller pressed the button.
        /// </summary>
        public delegate void TButtonPressEvent(TButton button, PlayerIndex playerIndex);

        //----------------------------------------------------------
        // Constructor
        //----------------------------------------------------------
        public TButton(TGUIManager guiManager, string buttonBoundName, Rectangle destRect)
        {
            
            // The manager must be set before SetButtonBoundName, which asks it for the source
            // rectangles. mDestRect must be set first too, because the single-piece case copies
            // mDestRect into mDestRect1.
            mGuiManager = guiManager;
            mDestRect = destRect;
            SetButtonBoundName(buttonBoundName);
            SetupDefaultCallback();
            // Fine adjustment for source and destination rectangle
            UpdateDestRect();
        }

        /// <summary>
        /// Same steps as the first constructor, except that Draw passes this skin index to GetSkin
        /// instead of the default 1.
        /// </summary>
        public TButton(TGUIManager guiManager, string buttonBoundName, Rectangle destRect, int skinID)
        {
            
            mGuiManager = guiManager;
            mDestRect = destRect;
            mSkinID = skinID;
            SetButtonBoundName(buttonBoundName);
            SetupDefaultCallback();
            // Fine adjustment for source and destination rectangle
            UpdateDestRect();
        }

        /// <summary>
        /// Also sets the label; the other constructors leave mText as an empty string, which
        /// measures to zero size and draws no visible text.
        /// </summary>
        public TButton(TGUIManager guiManager, string buttonBoundName, Rectangle destRect, int skinID, string text)
        {

            mGuiManager = guiManager;
            mDestRect = destRect;
            mSkinID = skinID;
            mText = text;
            SetButtonBoundName(buttonBoundName);
            SetupDefaultCallback();
            // Fine adjustment for source and destination rectangle
            UpdateDestRect();
        }

        //----------------------------------------------------------
        // Setup default callback delegate
        //----------------------------------------------------------
        private void SetupDefaultCallback()
        {
            // Every delegate starts as an empty method, so Press and Release can invoke PressEvent
            // and ReleaseEvent without a null check unless a caller assigns null to them.
            mPressEvent = new TButtonPressEvent(OnPressed);
            mReleaseEvent = new TButtonEvent(OnRelease);
            mFocusEvent = new TButtonEvent(OnFocus);
            mLostFocusEvent = new TButtonEvent(OnLostFocus);
        }

        //----------------------------------------------------------
        // Draw
        //----------------------------------------------------------
        public void Draw(float dt)
        {
            SpriteBatch spriteBatch = mGuiManager.SpriteBatch;
            Texture2D skin = mGuiManager.GetSkin(mSkinID);
            // The three-piece path chooses only among the custom, normal and pressed tints, and
            // mIsEnabled is checked only in the single-piece path and for the text. A mDrawCount
            // other than 3 or 1 draws no background, only the text.
            if (mDrawCount == 3)
            {
                // A custom colour takes precedence over the pressed state, so with
                // IsUseCustomColor the background shows no change when pressed.
                if (mIsUseCustomColor)
                {
                    spriteBatch.Draw(skin, mDestRect1, mSrcRect1, mCustomColor);
                    spriteBatch.Draw(skin, mDestRect2, mSrcRect2, mCustomColor);
                    spriteBatch.Draw(skin, mDestRect3, mSrcRect3, mCustomColor);

                }
                else
                {
                    if (!mIsPressed)
                    {
                        spriteBatch.Draw(skin, mDestRect1, mSrcRect1, mNormalColor);
                        spriteBatch.Draw(skin, mDestRect2, mSrcRect2, mNormalColor);
                        spriteBatch.Draw(skin, mDestRect3, mSrcRect3, mNormalColor);
                    }
                    else 
                    {
                        spriteBatch.Draw(skin, mDestRect1, mSrcRect1, mPressedColor);
                        spriteBatch.Draw(skin, mDestRect2, mSrcRect2, mPressedColor);
                        spriteBatch.Draw(skin, mDestRect3, mSrcRect3, mPressedColor);

                    }
                }
            }
            else if (mDrawCount == 1)
            {
                if (mIsUseCustomColor)
                {
                    // The single piece stretches across the whole mDestRect, not mDestRect1.
                    spriteBatch.Draw(skin, mDestRect, mSrcRect1, mCustomColor);
                }
                else
                {
                    if (!mIsEnabled)
                    {
                        spriteBatch.Draw(skin, mDestRect, mSrcRect1, mDisabledColor);
                    }
                    else
                    {
                        if (!mIsPressed)
                        {
                            spriteBatch.Draw(skin, mDestRect, mSrcRect1, mNormalColor);
                        }
                        else
                        {
                            spriteBatch.Draw(skin, mDestRect, mSrcRect1, mPressedColor);
                        }
                    }
                }
            }

            // Draw text
            if (mText != null)
            {
                // Half the measured string size becomes the origin, so subtracting it from mCenter
                // centres the text, and adding TextOffset to the origin shifts the text up and
                // left by that offset. For example, a 40x12 string with offset (0,2) gives origin
                // (20,8), so on centre (60,35) the text starts at (40,27).
                Vector2 origin = mGuiManager.Font.MeasureString(mText) / 2;
                Vector2 textOffset = mGuiManager.TextOffset;
                origin.X += textOffset.X;
                origin.Y += textOffset.Y;
                if (!mIsEnabled)
                {
                    spriteBatch.DrawString(mGuiManager.Font, mText, mCenter - origin, mDisabledColor);
                }
                else
                {
                    if (!mIsPressed)
                    {
                        spriteBatch.DrawString(mGuiManager.Font, mText, mCenter - origin, mNormalColor);
                    }
                    else
                    {
                        spriteBatch.DrawString(mGuiManager.Font, mText, mCenter - origin, mPressedColor);
                    }
                }
            }
        }

        /// <summary>
        /// Draws with source rectangles supplied by the caller instead of the bound ones, always
        /// untinted, and reuses the piece layout already computed; a null array, or one of any
        /// other length, draws nothing.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D skin, Rectangle[] srcRect) 
        {
            if (srcRect != null)
            {
                if (srcRect.Length == 3)
                {
                    spriteBatch.Draw(skin, mDestRect1, srcRect[0], Color.White);
                    spriteBatch.Draw(skin, mDestRect2, srcRect[1], Color.White);
                    spriteBatch.Draw(skin, mDestRect3, srcRect[2], Color.White);
                }
                else if (srcRect.Length == 1)
                {
                    spriteBatch.Draw(skin, mDestRect, srcRect[0], Color.White);
                }            
            }
        }

        //----------------------------------------------------------
        // Update the destination rectangles if a new destination.
        //----------------------------------------------------------
        private void UpdateDestRect()
        {
            // Example: mDestRect at X 10 and width 100, with end pieces 8 wide, gives a middle
            // piece 84 wide at X 18 and a right piece at X 102. Each piece keeps its source
            // height, so mDestRect.Height does not stretch them, and a width smaller than both
            // ends together gives the middle a negative width.
            if (mDrawCount == 3)
            {
                mDestRect1 = new Rectangle(mDestRect.X, mDestRect.Y, mSrcRect1.Width, mSrcRect1.Height);
                int centerDesWidth = mDestRect.Width - mSrcRect1.Width - mSrcRect3.Width;
                mDestRect2 = new Rectangle(mDestRect.X + mSrcRect1.Width, mDestRect.Y, centerDesWidth, mSrcRect2.Height);
                mDestRect3 = new Rectangle(mDestRect.X + mSrcRect1.Width + centerDesWidth, mDestRect.Y, mSrcRect3.Width, mSrcRect3.Height);
            }

            // The centre is floored to whole pixels: a rectangle at (10,20) sized 100x31 gives
            // (60,35.5), which becomes (60,35).
            mCenter = new Vector2(mDestRect.X + mDestRect.Width / 2.0f, mDestRect.Y + mDestRect.Height / 2.0f);
            mCenter.X = (float)(Math.Floor(mCenter.X));
            mCenter.Y = (float)(Math.Floor(mCenter.Y));
        }

        public void SetButtonBoundName(string name)
        {
            mButtonBoundName = name;
            // Only the three-rectangle and one-rectangle cases fill the source pieces, but
            // mDrawCount takes the array length in every case, so any other length leaves Draw
            // with no background. Called on its own, this does not recompute the three destination
            // pieces; setting DestRect or calling SetWidth does that.
            Rectangle[] boundRect = mGuiManager.GetButtonBounds(mButtonBoundName);
            if (boundRect.Length == 3)
            {
                mSrcRect1 = boundRect[0];
                mSrcRect2 = boundRect[1];
                mSrcRect3 = boundRect[2];
            }
            else if (boundRect.Length == 1)
            {
                mSrcRect1 = boundRect[0];
                mDestRect1 = mDestRect;
            }

            mDrawCount = boundRect.Length;
        }

        /// <summary>
        /// Pieces set here are overwritten the next time UpdateDestRect runs through DestRect or
        /// SetWidth.
        /// </summary>
        public void SetDestBounds(Rectangle destRect1, Rectangle destRect2, Rectangle destRect3)
        {
            mDestRect1 = destRect1;
            mDestRect2 = destRect2;
            mDestRect3 = destRect3;
        }

        /// <summary>
        /// Only the width changes; the height of each piece still comes from its source rectangle.
        /// </summary>
        public void SetWidth(int width)
        {
            mDestRect.Width = width;
            UpdateDestRect();
        }

        /// <summary>
        /// Fires the press callback on every call, even when the button is already pressed.
        /// </summary>
        public void Press(PlayerIndex playerIndex)
        {
            mIsPressed = true;
            PressEvent(this, playerIndex);
        }

        /// <summary>
        /// Fires its callback only when the button is pressed, so repeated releases, or a release
        /// without a press, do nothing.
        /// </summary>
        public void Release()
        {
            if (mIsPressed == true)
            {
                mIsPressed = false;
                ReleaseEvent(this);
            }
        }

        /// <summary>
        /// Empty default handlers installed by SetupDefaultCallback.
        /// </summary>
        private void OnPressed(TButton button, PlayerIndex playerIndex)
        {

        }

        private void OnRelease(TButton button)
        {

        }

        private void OnFocus(TButton button)
        {

        }

        private void OnLostFocus(TButton button)
        {

        }

        /// <summary>
        /// Assigning a rectangle recomputes the pieces and the text centre.
        /// </summary>
        public Rectangle DestRect
        {
            get { return mDestRect; }
            set { mDestRect = value; UpdateDestRect(); }
        }

        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { mIsEnabled = value; }
        }

        public bool IsFocused
        {
            get { return mIsFocused; }
            set { mIsFocused = value; }
        }

        /// <summary>
        /// Setting IsPressed directly changes the tint without calling PressEvent or ReleaseEvent.
        /// </summary>
        public bool IsPressed
        {
            get { return mIsPressed; }
            set { mIsPressed = value; }
        }

        public TButtonPressEvent PressEvent
        {
            get { return mPressEvent; }
            set { mPressEvent = value; }
        }

        public TButtonEvent ReleaseEvent
        {
            get { return mReleaseEvent; }
            set { mReleaseEvent = value; }
        }

        public TButtonEvent FocusEvent
        {
            get { return mFocusEvent; }
            set { mFocusEvent = value; }
        }

        public TButtonEvent LostFocusEvent
        {
            get { return mLostFocusEvent; }
            set { mLostFocusEvent = value; }
        }


        public string ButtonBoundName
        {
            get { return mButtonBoundName; }
        }

        /// <summary>
        /// Setting DrawCount does not reload the source rectangles; Draw uses whatever pieces
        /// SetButtonBoundName last loaded.
        /// </summary>
        public int DrawCount 
        {
            get { return mDrawCount; }  
            set { mDrawCount = value; }
        }

        public int SkinID
        {
            get { return mSkinID; }
            set { mSkinID = value; }
        }

        public string ButtonText
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// Draw and the press methods never read these three integers; they only hold what callers
        /// store.
        /// </summary>
        public int UserIndex
        {
            get { return mUserIndex; }
            set { mUserIndex = value; }
        }

        public int UserIndex2
        {
            get { return mUserIndex2; }
            set { mUserIndex2 = value; }
        }

        public int UserIndex3
        {
            get { return mUserIndex3; }
            set { mUserIndex3 = value; }
        }

        public bool IsUseCustomColor
        {
            get { return mIsUseCustomColor; }
            set { mIsUseCustomColor = value;  }
        }

        public Color CustomColor
        {
            get { return mCustomColor; }
            set { mCustomColor = value; }
        }

        private Rectangle mSrcRect1;
        private Rectangle mSrcRect2;
        private Rectangle mSrcRect3;
        private Rectangle mDestRect;

        private Rectangle mDestRect1;
        private Rectangle mDestRect2;
        private Rectangle mDestRect3;

        private bool mIsEnabled = true;
        private bool mIsFocused;
        private bool mIsPressed;

        private TButtonPressEvent mPressEvent;
        private TButtonEvent mReleaseEvent;
        private TButtonEvent mFocusEvent;
        private TButtonEvent mLostFocusEvent;

        private TGUIManager mGuiManager;

        /// <summary>
        /// Every constructor overwrites this default through SetButtonBoundName with the length of
        /// the bound array.
        /// </summary>
        private int mDrawCount = 3;
        private int mSkinID = 1;

        private string mButtonBoundName;

        /// <summary>
        /// The normal tint is slightly darker than the full white used while pressed, so a press
        /// brightens the button; the disabled tint is darker still.
        /// </summary>
        private Color mNormalColor = new Color(200,200,200);
        private Color mPressedColor = Color.White;
        private Color mDisabledColor = new Color(100,100,100);

        private string mText = "";
        private Vector2 mCenter = Vector2.Zero;

        private int mUserIndex;

        private int mUserIndex2;

        private int mUserIndex3;

        private bool mIsUseCustomColor;
        private Color mCustomColor = Color.BurlyWood;
    }
}

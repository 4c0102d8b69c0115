/*
 * A battle setup screen where four role slots, a time limit and a computer level are chosen before
 * a free battle starts. OnEnter loads the font and textures, clears any slot whose gamepad is
 * disconnected, then builds the button rows; button press handlers write the shared fields mRoles,
 * mTimeIndex and mComIndex, which DrawInterface reads back as labels. Pressing a role button
 * toggles a choosing mode that locks focus movement, so up and down cycle that slot's role in
 * Update. Leaving that mode re-checks the Start button, which needs a role in slot 0 or 1 and one
 * in slot 2 or 3.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Burst.Audio;
using Burst.GUI;
using Burst.Game;

namespace ObneBex.Game
{
    /// <summary>
    /// Holds the setup choices between frames and hands them to TFreeBattleState when Start is
    /// pressed; cancel returns to TTitleState instead.
    /// </summary>
    public class TVersusSetupState : TGameState
    {
        SpriteBatch mSpriteBatch = null;
        Texture2D mBackgroundTexture = null;
        Texture2D mInterfaceTexture = null;
        SpriteFont mFont = null;
        Viewport mViewport;
        Vector2 mCenter;

        //Setting vars.
        int mVersusIndex = 0;
        /// <summary>
        /// Index into sTimeLimit; 0 selects the zero entry, which is shown as "No Limit" rather
        /// than as minutes.
        /// </summary>
        int mTimeIndex = 0;
        /// <summary>
        /// Cast to TAIController.TLevel for display and for the battle; the buttons offer 0 to 2,
        /// and the default of 1 starts on the second level.
        /// </summary>
        int mComIndex = 1;

        /// <summary>
        /// Chains to the parameterless constructor so mRoles holds four None slots before the index
        /// is stored.
        /// </summary>
        public TVersusSetupState(int versusIndex) : this()
        {
            mVersusIndex = versusIndex;
        }

        public TVersusSetupState()
        {
            mRoles = new TPlayer.TRole[] { TPlayer.TRole.None, TPlayer.TRole.None,
                                           TPlayer.TRole.None, TPlayer.TRole.None };
        }

        /// <summary>
        /// Keeps the caller's array itself, not a copy, so OnEnter and role cycling write into it;
        /// ValidateStartButton reads indexes 0 to 3, so the array needs at least four entries.
        /// </summary>
        public TVersusSetupState(TPlayer.TRole[] roles)
        {
            mRoles = roles;
        }

        public override void OnEnter(TGameStateManager gameStateManager)
        {
            base.OnEnter(gameStateManager);

            TBaseGame baseGame = BaseGame;

            mSpriteBatch = new SpriteBatch(baseGame.GraphicsDevice); 
            mFont = baseGame.ContentManager.Load<SpriteFont>("Arial");
            mBackgroundTexture =
                baseGame.ContentManager.Load<Texture2D>("Background/Bkgd_title");

            mInterfaceTexture = baseGame.Content.Load<Texture2D>("Texture//inGame_HD");
            mViewport = baseGame.Viewport;

            // Integer division, so a 1280x720 viewport gives a centre of (640, 360).
            mCenter = new Vector2(mViewport.Width / 2, mViewport.Height / 2);

            //Delete any disconnected gamepad roles.
            GamePadState[] gamePadStates = BaseGame.InputManager.CurrentGamePadStates;
            // IsConnected treats roles whose numeric value is past the gamepad array as connected,
            // so only gamepad-indexed roles can be reset to None here.
            for (int i = 0; i < mRoles.Length; ++i)
            {
                if (!IsConnected(ref gamePadStates, mRoles[i]))
                    mRoles[i] = TPlayer.TRole.None;
            }

            // Must follow the role clean-up and the viewport read, because button captions come
            // from mRoles and every position is derived from mViewport.
            SetupGUI();

            mIsGameStarted = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            // The batch is created in OnEnter, so the state has to be entered again before it can
            // draw after this.
            mSpriteBatch.Dispose();
        }

        public override void Update(float dt)
        {
            // Once exiting, GUI input and sounds stop, but the cancel check and role cycling below
            // still run each frame.
            if ((!mIsGameExiting))
            {
                mGuiManager.Update(dt);
                ProcessGuiSound();
            }

            // Checked every frame, even while a role is being chosen, so B or Escape always leaves
            // for the title screen.
            if (HasCancelSignal())
            {
                mGameStateManager.SetActiveGameState(new TTitleState());
            }

            // Runs after mGuiManager.Update so the up and down flags it reads belong to this
            // frame.
            if (mIsChoosingRole)
            {
                UpdateChoosingRole();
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

            //Draw the background first.
            Rectangle bkgdRect = new Rectangle(0, 0, mViewport.Width, mViewport.Height);
            mSpriteBatch.Draw(mBackgroundTexture, bkgdRect, Color.White);

            // mLeftTops is filled in SetupGUI; the title sits 30 pixels left of centre and 160
            // pixels above the time label.
            mSpriteBatch.DrawString(mFont, "Battle Setup",
                new Vector2(mCenter.X - 30, mLeftTops[0].Y - 160), Color.White);

            //Draw the left variables.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("Versus Type: ");

            mSpriteBatch.DrawString(mFont, strBuilder, new Vector2(mLeftTops[0].X, mLeftTops[0].Y - 100), Color.White);
            
            // mLeftTops[2] places the VS emblem in the gap between the slot 1 and slot 2 buttons.
            mSpriteBatch.Draw(mInterfaceTexture, mLeftTops[2], TRect.sRects[(int)TRect.TRectType.VS], Color.White);

            mSpriteBatch.DrawString(mFont, "Time: ", mLeftTops[0], Color.White);
            // Entry 0 of sTimeLimit is zero minutes, so it gets its own caption instead of "0
            // minutes".
            if (mTimeIndex == 0)
            {
                mSpriteBatch.DrawString(mFont, "No Limit", 
                    new Vector2(mLeftTops[0].X + 250, mLeftTops[0].Y), Color.White);
            }
            else
            {
                StringBuilder strBuilder2 = new StringBuilder();
                strBuilder2.Append(sTimeLimit[mTimeIndex]);
                strBuilder2.Append(" minutes");

                mSpriteBatch.DrawString(mFont, strBuilder2,
                    new Vector2(mLeftTops[0].X + 250, mLeftTops[0].Y), Color.White);
            }

            mSpriteBatch.DrawString(mFont, "COM Level: ", mLeftTops[1], Color.White);
            // The level name is the enum member's name, matching the COM button captions.
            mSpriteBatch.DrawString(mFont, ((TAIController.TLevel)mComIndex).ToString(),
                new Vector2(mLeftTops[1].X + 250, mLeftTops[1].Y), Color.White);

            // Drawn inside this batch, before mGuiManager draws the buttons; the bars lie just
            // outside the button rectangle, so the buttons do not cover them.
            DrawFocusButton();

            if (mIsChoosingRole)
            {
                //Draw the arrow buttons.
                Rectangle upScreenRect = TRect.sRects[(int)TRect.TRectType.UpArrow];
                Rectangle downScreenRect = TRect.sRects[(int)TRect.TRectType.DownArrow];

                Rectangle destRect = mChoosingRoleButton.DestRect;

                // The up arrow is centred on the button with its bottom edge on the button's top
                // edge; the down arrow starts at the button's bottom edge.
                mSpriteBatch.Draw(mInterfaceTexture,
                    new Vector2(destRect.Center.X - upScreenRect.Width / 2,
                                destRect.Y - upScreenRect.Height), upScreenRect, Color.White);

                mSpriteBatch.Draw(mInterfaceTexture,
                    new Vector2(destRect.Center.X - downScreenRect.Width / 2,
                                destRect.Bottom), downScreenRect, Color.White);
            }

            mSpriteBatch.End();

            // The GUI manager draws after End, so the buttons appear over the background and
            // labels.
            mGuiManager.Draw(dt);
        }

        /// <summary>
        /// Lays out a nine-slice frame around frameBottomRect: the centre tile fills it, the
        /// corners sit diagonally outside each corner, and the sides are stretched along each edge,
        /// with a thickness taken from the corner size.
        /// </summary>
        void DrawMenuBackgroundFrame()
        {
            Point center = new Point(mViewport.Width / 2, mViewport.Height / 2);

            Rectangle frameBottomRect;
            frameBottomRect = new Rectangle();

            //Draw middle looping frame background.
            mSpriteBatch.Draw(mInterfaceTexture, frameBottomRect, TRect.sRects[(int)TRect.TRectType.FrameCenter], Color.White);

            //Draw four corner frames.
            Rectangle cornerFrame = TRect.sRects[(int)TRect.TRectType.FrameLeftTop];
            Color frameColor = Color.White;
            cornerFrame.X = frameBottomRect.X - cornerFrame.Width;
            cornerFrame.Y = frameBottomRect.Y - cornerFrame.Height;
            mSpriteBatch.Draw(mInterfaceTexture, cornerFrame, TRect.sRects[(int)TRect.TRectType.FrameLeftTop], frameColor);

            // cornerFrame is moved rather than rebuilt, so each step below relies on the X or Y
            // set by the step before it.
            cornerFrame.X = frameBottomRect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, cornerFrame, TRect.sRects[(int)TRect.TRectType.FrameRightTop], frameColor);

            cornerFrame.Y = frameBottomRect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, cornerFrame, TRect.sRects[(int)TRect.TRectType.FrameRightBottom], frameColor);

            cornerFrame.X = frameBottomRect.X - cornerFrame.Width;
            mSpriteBatch.Draw(mInterfaceTexture, cornerFrame, TRect.sRects[(int)TRect.TRectType.FrameLeftBottom], frameColor);

            //Draw four sides' frames.
            Color sideColor = Color.White;
            Rectangle sideRect = new Rectangle(
                frameBottomRect.X, frameBottomRect.Y - cornerFrame.Height,
                frameBottomRect.Width, cornerFrame.Height);

            mSpriteBatch.Draw(mInterfaceTexture, sideRect, TRect.sRects[(int)TRect.TRectType.FrameTop], sideColor);

            sideRect.Y = frameBottomRect.Bottom;
            mSpriteBatch.Draw(mInterfaceTexture, sideRect, TRect.sRects[(int)TRect.TRectType.FrameBottom], sideColor);

            sideRect = new Rectangle(
                frameBottomRect.X - cornerFrame.Width, frameBottomRect.Y,
                cornerFrame.Width, frameBottomRect.Height);

            mSpriteBatch.Draw(mInterfaceTexture, sideRect, TRect.sRects[(int)TRect.TRectType.FrameLeft], sideColor);

            sideRect.X = frameBottomRect.Right;
            mSpriteBatch.Draw(mInterfaceTexture, sideRect, TRect.sRects[(int)TRect.TRectType.FrameRight], sideColor);
        }

        /// <summary>
        /// A press of A on any of the four pads counts; Z or Enter only counts while pad 0 is
        /// disconnected, so the keyboard stands in for the first pad.
        /// </summary>
        bool HasNextSignal()
        {
            TInputManager inputManager = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.A))
                    return true;
            }

            //Keyboard next.
            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Z) ||
                    inputManager.HasKeyPressed(Keys.Enter))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors HasNextSignal with B and Escape; Escape is only read while pad 0 is
        /// disconnected.
        /// </summary>
        bool HasCancelSignal()
        {
            TInputManager inputManager = BaseGame.InputManager;

            for (int i = 0; i < 4; ++i)
            {
                if (inputManager.HasButtonPressed((PlayerIndex)i, Buttons.B))
                    return true;
            }

            //The same as back button.
            if (!inputManager.CurrentGamePadStates[0].IsConnected)
            {
                if (inputManager.HasKeyPressed(Keys.Escape))
                    return true;
            }

            return false;
        }

        #region GUI

        /// <summary>
        /// Builds four button groups in order: roles, time, COM level and Start. FocusButton(0, 0)
        /// therefore lands on the first role button, and the label anchors in mLeftTops are filled
        /// as the rows are placed.
        /// </summary>
        void SetupGUI()
        {
            mGuiManager = new TGUIManager(BaseGame);
            mGuiManager.LoadFont("Arial");
            mGuiManager.AddSkin("Texture/inGame_HD");

            mGuiManager.AddButtonBound("Black", new Rectangle[] { TRect.sRects[(int)TRect.TRectType.Black] });

            mLeftTops = new Vector2[3];
            mMainLayout = new TGUILayout(mGuiManager);
            mGuiManager.GUILayout = mMainLayout;

            // The layout centre is raised by an eighth of the height; at 720 pixels high, that
            // gives y = 360 - 90 = 270.
            Point center = new Point(
                mViewport.Width / 2, mViewport.Height / 2 - mViewport.Height / 8);

            int space = 10;
            Point buttonSize = new Point(180, 50);

            // Every row starts 400 pixels left of the layout centre.
            int lineRootX = center.X - 400;

            //Role button group.
            TButtonGroup buttonGroup = new TButtonGroup();
            buttonGroup.ButtonDirection = TButtonDirection.Horizontal;

            Point topLeft = new Point(lineRootX, center.Y + space);
            for (int i = 0; i < mRoles.Length; ++i)
            {
                int extraSpace = 0;
                // Slots 2 and 3 shift right by one button width to open a gap for the VS emblem;
                // the x offsets come out at 0, 190, 560 and 750 from lineRootX.
                if (i > 1) extraSpace = buttonSize.X;

                TButton button = new TButton(mGuiManager, "Black",
                    new Rectangle(topLeft.X + i * (buttonSize.X + space) + extraSpace, topLeft.Y,
                        buttonSize.X, buttonSize.Y), 1, mRoles[i].ToString());

                buttonGroup.AddButton(button);
                // UserIndex is the slot index that UpdateChoosingRole uses to find which mRoles
                // entry to change.
                button.UserIndex = i;
                button.PressEvent += OnRoleButtonPressed;
                
                if (i == 2)
                {
                    Rectangle size = TRect.sRects[(int)TRect.TRectType.VS];
                    // The emblem is centred horizontally at slot 2's x minus 90, which is offset
                    // 470, inside the 370 to 560 gap, and vertically on the role row.
                    mLeftTops[2] = new Vector2(button.DestRect.X - buttonSize.X / 2 - size.Width / 2,
                        topLeft.Y + buttonSize.Y / 2 - size.Height / 2);
                }
            }

            mMainLayout.AddButtonGroup(buttonGroup);

            //Time limit group.
            TButtonGroup buttonGroup2 = new TButtonGroup();
            buttonGroup2.ButtonDirection = TButtonDirection.Horizontal;
            TButton button2 = null;

            int timesNum = sTimeLimit.Length;
            // The time row sits two row heights (2 × 60) below the role row. Its label goes one
            // button height above it, in mLeftTops[0].
            Point topLeft2 = new Point(lineRootX, center.Y + (space + buttonSize.Y) * 2);
            mLeftTops[0] = new Vector2(topLeft2.X, topLeft2.Y - buttonSize.Y);

            // Each button's UserIndex equals its sTimeLimit index, so OnTimeButtonPressed can
            // store it directly in mTimeIndex.
            for (int i = 0; i < timesNum; ++i)
            {
                if (i == 0)
                {
                    button2 = new TButton(mGuiManager, "Black",
                        new Rectangle(topLeft2.X, topLeft2.Y, buttonSize.X, buttonSize.Y),
                        1, "No Limit");
                }
                else
                {
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append(sTimeLimit[i]);
                    strBuilder.Append(" mins");

                    // Buttons step 190 pixels apart (180 wide plus 10 of space), the same pitch as
                    // the other rows.
                    button2 = new TButton(mGuiManager, "Black",
                        new Rectangle(topLeft2.X + i * (buttonSize.X + space), topLeft2.Y,
                        buttonSize.X, buttonSize.Y), 1, strBuilder.ToString());
                }

                buttonGroup2.AddButton(button2);
                button2.UserIndex = i;
                button2.PressEvent += OnTimeButtonPressed;
            }

            mMainLayout.AddButtonGroup(buttonGroup2);

            //Com group.
            TButtonGroup buttonGroup3 = new TButtonGroup();
            buttonGroup3.ButtonDirection = TButtonDirection.Horizontal;
            TButton button3 = null;

            // Three levels, from 0 to 2; with the spacing above, the COM row sits at +240, its
            // label at +190, and the Start row at +300.
            int comNum = 3;
            Point topLeft3 = new Point(lineRootX, center.Y + (space + buttonSize.Y) * 4);
            mLeftTops[1] = new Vector2(topLeft3.X, topLeft3.Y - buttonSize.Y);

            for (int i = 0; i < comNum; ++i)
            {
                button3 = new TButton(mGuiManager, "Black", 
                    new Rectangle(topLeft3.X + i * (buttonSize.X + space), topLeft3.Y,
                    buttonSize.X, buttonSize.Y), 1, ((TAIController.TLevel)i).ToString());

                buttonGroup3.AddButton(button3);
                button3.UserIndex = i;
                button3.PressEvent += OnComLevelButtonPressed;
            }

            mMainLayout.AddButtonGroup(buttonGroup3);
            
            //Start button.
            Point startTopLeft = new Point(lineRootX, center.Y + (space + buttonSize.Y) * 5);

            TButtonGroup buttonGroup4 = new TButtonGroup();
            buttonGroup4.ButtonDirection = TButtonDirection.Horizontal;

            TButton button4 = new TButton(mGuiManager, "Black",
                new Rectangle(startTopLeft.X, startTopLeft.Y,
                200, buttonSize.Y), 1, "Start!");

            buttonGroup4.AddButton(button4);
            button4.PressEvent += OnStartButtonPressed;
            mStartButton = button4;
            // Applies the initial roles, so Start begins disabled if either side has no slot
            // filled.
            ValidateStartButton();

            mMainLayout.AddButtonGroup(buttonGroup4);

            mMainLayout.FocusButton(0, 0);
        }

        /// <summary>
        /// Marks the focused button with 5-pixel aqua bars just above and below it, tinting the
        /// texture's White source rectangle.
        /// </summary>
        void DrawFocusButton()
        {
            if (mGuiManager.GUILayout != null)
            {
                TButton focusButton = mGuiManager.GUILayout.CurrentFocusButton;

                if (focusButton != null)
                {
                    Rectangle focusDestRect = focusButton.DestRect;
                    int lineWidth = 5;
                    Color lineColor = Color.Aqua;
                    Rectangle lineRect = new Rectangle(
                        focusDestRect.Left, focusDestRect.Top - lineWidth,
                        focusDestRect.Width, lineWidth);

                    mSpriteBatch.Draw(mInterfaceTexture, lineRect, TRect.sRects[(int)TRect.TRectType.White], lineColor);
                    lineRect.Y = focusDestRect.Bottom;
                    mSpriteBatch.Draw(mInterfaceTexture, lineRect, TRect.sRects[(int)TRect.TRectType.White], lineColor);
                }
            }
        }

        /// <summary>
        /// Plays one cue for each GUI event this frame; a confirm plays a different cue depending
        /// on whether the focused button is enabled.
        /// </summary>
        void ProcessGuiSound()
        {
            if (mGuiManager.HasMoveFocus())
            {
                TAudioManager.PlayCue2D("Se_10");
            }

            if (mGuiManager.mHasCancelAction)
            {
                TAudioManager.PlayCue2D("Se_12");
            }

            if (mGuiManager.mHasConfirmAction)
            {
                if (mGuiManager.GUILayout != null)
                {
                    if (mGuiManager.GUILayout.CurrentFocusButton.IsEnabled)
                    {
                        TAudioManager.PlayCue2D("Se_11");
                    }
                    else
                    {
                        TAudioManager.PlayCue2D("Se_14");
                    }
                }
            }
        }

        /// <summary>
        /// Steps the edited slot's role by one in the pressed direction, wrapping across positions
        /// 0 to 5. It keeps stepping past roles that another slot already holds and past roles
        /// whose gamepad is disconnected.
        /// </summary>
        void UpdateChoosingRole()
        {
            TInputManager inputManager = BaseGame.InputManager;
            GamePadState[] gamePadStates = inputManager.CurrentGamePadStates;

            if (mGuiManager.mHasUpAction || mGuiManager.mHasDownAction)
            {
                int buttonIndex = mChoosingRoleButton.UserIndex;
                // The role's numeric value serves as its cycle position; for example, moving up
                // from 5 wraps to 0, and moving down from 0 wraps to 5.
                int nextRoleIndex = (int)mRoles[buttonIndex];
                int roleNum = 6;

                if (mGuiManager.mHasUpAction)
                {
                    ++nextRoleIndex;
                    if (nextRoleIndex >= roleNum)
                    {
                        nextRoleIndex -= roleNum;
                    }

                    // IsRoleOverlapped also scans the slot being edited, but its old role is
                    // already behind the step, so it only matters if the cycle comes all the way
                    // round.
                    while (IsRoleOverlapped((TPlayer.TRole)nextRoleIndex)
                        || !IsConnected(ref gamePadStates, (TPlayer.TRole)nextRoleIndex))
                    {
                        ++nextRoleIndex;
                        if (nextRoleIndex >= roleNum)
                            nextRoleIndex -= roleNum;
                    }
                }
                else if (mGuiManager.mHasDownAction)
                {
                    --nextRoleIndex;
                    if (nextRoleIndex < 0)
                    {
                        nextRoleIndex += roleNum;
                    }

                    while (IsRoleOverlapped((TPlayer.TRole)nextRoleIndex)
                        || !IsConnected(ref gamePadStates, (TPlayer.TRole)nextRoleIndex))
                    {
                        --nextRoleIndex;
                        if (nextRoleIndex < 0)
                            nextRoleIndex += roleNum;
                    }
                }

                // The caption is updated at once, but the Start button is only checked again when
                // choosing ends.
                mRoles[buttonIndex] = (TPlayer.TRole)nextRoleIndex;
                mChoosingRoleButton.ButtonText = mRoles[buttonIndex].ToString();
            }
        }

        /// <summary>
        /// Com and None may fill any number of slots; any other role may appear in only one slot,
        /// and all slots are searched.
        /// </summary>
        bool IsRoleOverlapped(TPlayer.TRole role)
        {
            if ((role == TPlayer.TRole.Com) || role == TPlayer.TRole.None)
                return false;

            for (int i = 0; i < mRoles.Length; ++i)
            {
                if (mRoles[i] == role)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A role's numeric value doubles as its gamepad index; values past the end of the array
        /// have no pad and count as connected.
        /// </summary>
        bool IsConnected(ref GamePadState[] gamePadStates, TPlayer.TRole role)
        {
            if ((int)role >= gamePadStates.Length)
                return true;

            return gamePadStates[(int)role].IsConnected;
        }

        /// <summary>
        /// Each side, slots 0 to 1 and slots 2 to 3, needs at least one role other than None.
        /// </summary>
        void ValidateStartButton()
        {
            if ((mRoles[0] == TPlayer.TRole.None && mRoles[1] == TPlayer.TRole.None)
                || (mRoles[2] == TPlayer.TRole.None && mRoles[3] == TPlayer.TRole.None))
            {
                mStartButton.IsEnabled = false;
            }
            else
            {
                mStartButton.IsEnabled = true;
            }
        }

        void OnTimeButtonPressed(TButton button, PlayerIndex playerIndex)
        {
            //Time button pressed.
            mTimeIndex = button.UserIndex;
        }

        void OnComLevelButtonPressed(TButton button, PlayerIndex playerIndex)
        {
            //Com level button pressed.
            mComIndex = button.UserIndex;
        }

        /// <summary>
        /// The minutes become a TimeSpan, so index 0 gives a zero span for no limit; the mRoles
        /// array is passed on as is.
        /// </summary>
        void OnStartButtonPressed(TButton button, PlayerIndex playerIndex)
        {
            //Start button pressed.
            mGameStateManager.SetActiveGameState(new TFreeBattleState(mRoles,
                (TAIController.TLevel)mComIndex, new TimeSpan(0, sTimeLimit[mTimeIndex], 0)));
        }

        /// <summary>
        /// A first press enters choosing mode for this button, and a second press leaves it and
        /// re-checks Start.
        /// </summary>
        void OnRoleButtonPressed(TButton button, PlayerIndex playerIndex)
        {
            //Role button pressed.
            if (mIsChoosingRole)
            {
                mIsChoosingRole = false;
                mChoosingRoleButton = null;
                mGuiManager.mIsDisableHorizontalFocusMove = false;
                mGuiManager.mIsDisableVerticalFocusMove = false;

                //Validate the Start button.
                ValidateStartButton();
            }
            else
            {
                mIsChoosingRole = true;
                mChoosingRoleButton = button;
                // Locking both focus directions keeps up and down from moving focus, so
                // UpdateChoosingRole can use them to cycle the role.
                mGuiManager.mIsDisableHorizontalFocusMove = true;
                mGuiManager.mIsDisableVerticalFocusMove = true;
            }
        }

        #endregion GUI

        Vector2 mMargin = new Vector2(20, 20);

        TGUILayout mMainLayout;

        //Role button indexes.
        TPlayer.TRole[] mRoles;

        /// <summary>
        /// True between the two presses of a role button; mChoosingRoleButton is the button being
        /// edited and is null otherwise.
        /// </summary>
        bool mIsChoosingRole = false;
        TButton mChoosingRoleButton = null;
        TButton mStartButton = null;

        /// <summary>
        /// Minutes for each time button; its length sets the number of time buttons, and the zero
        /// entry means no limit.
        /// </summary>
        public static int[] sTimeLimit = new int[] { 0, 5, 10, 15 };
        /// <summary>
        /// Index 0 anchors the time label, 1 the COM label and 2 the VS emblem; SetupGUI fills it
        /// and DrawInterface reads it.
        /// </summary>
        Vector2[] mLeftTops;
    }
}

/*
 * Keeps one screen's background images and button groups, paints them in that order, and tracks
 * focus across the groups. Focus state is three fields kept in step: the group index, that group,
 * and the focused button, and SetFocus raises the lost and gained focus events on the buttons. The
 * four FocusMove methods move within the focused group when its direction matches the key, and
 * otherwise hand off to FocusNextGroup or FocusPreviousGroup. Those carry the button position
 * across groups and rely on FocusGroup to skip groups that cannot take focus. AddMenu builds a
 * three-piece frame plus a group of evenly spaced buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.GUI
{
    public class TGUILayout
    {
        #region Fields
        // background image
        private List<TBackgroundImage> mBackgroundImages = new List<TBackgroundImage>();

        // buttongroup
        private List<TButtonGroup> mButtonGroups = new List<TButtonGroup>();

        /// <summary>
        /// Makes FocusNextGroup and FocusPreviousGroup wrap from the last group to the first and
        /// back; nothing in this class changes it from true.
        /// </summary>
        private bool mIsCircular = true;
        private bool mIsVisible = true;

        // focus
        private TButtonGroup mFocusButtonGroup;
        /// <summary>
        /// Position in mButtonGroups of the focused group; next and previous group moves step from
        /// it, and LostFocus resets it to 0.
        /// </summary>
        private int mCurrentGroupIndex = 0;
        /// <summary>
        /// Last button passed to SetFocus or taken from a group by Focus; read through
        /// CurrentFocusButton.
        /// </summary>
        private TButton mFocusButton;

        // root
        private TGUIManager mGuiManager;
        #endregion Fields

        #region Methods

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TGUILayout"/> class.
        /// </summary>
        /// <param name="guiManager">GUI manager.</param>
        public TGUILayout(TGUIManager guiManager)
        {
            mGuiManager = guiManager;
        }

        #endregion // Constructors and Destructors

        #region Methods

        /// <summary>
        /// Draw.
        /// </summary>
        public void Draw(float dt)
        {
            // A hidden layout draws neither its images nor its groups; the focus methods still
            // work while hidden.
            if (!mIsVisible)
                return;
            SpriteBatch sprite = mGuiManager.SpriteBatch;
            
            // Images are painted in list order before any group, so buttons always appear on top
            // of the backgrounds.
            foreach (TBackgroundImage image in mBackgroundImages)
            {
                // A tile image uses mDestRect twice: its corner as the screen position and the
                // whole rectangle as the region read from the skin, so that region is drawn
                // unscaled at the same coordinates.
                if (image.mIsTile == true)
                {
                    sprite.Draw(
                        mGuiManager.GetSkin(image.mSkinID), 
                        new Vector2(image.mDestRect.X, image.mDestRect.Y), 
                        image.mDestRect, 
                        image.mColor);
                }
                else
                {
                    // Otherwise the mSrcRect region of the skin is stretched to fill mDestRect; a
                    // 10x10 source drawn into a 200x40 destination is scaled 20 times wide and 4
                    // times high.
                    sprite.Draw(
                        mGuiManager.GetSkin(image.mSkinID), 
                        image.mDestRect, 
                        image.mSrcRect, 
                        image.mColor);
                }
            }            
            
            foreach (TButtonGroup buttongroup in mButtonGroups)
            {
                buttongroup.Draw(dt);
            }            
        }

        #endregion // Methods
        #region ButtonGroup
        /// <summary>
        /// Adds a button group.
        /// </summary>
        /// <param name="buttonGroup">Button group.</param>
        public void AddButtonGroup(TButtonGroup buttonGroup)
        {
            mButtonGroups.Add(buttonGroup);
        }

        /// <summary>
        /// Removes a button group.
        /// </summary>
        /// <param name="buttonGroup">Button group.</param>
        public void RemoveButtonGroup(TButtonGroup buttonGroup)
        {
            // Focus is cleared first so no field refers to the removed group, then Focus picks the
            // first group that can take focus, which may differ from the one focused before.
            LostFocus();
            mButtonGroups.Remove(buttonGroup);
            Focus();
        }

        /// <summary>
        /// Clears the button groups.
        /// </summary>
        public void ClearButtonGroups()
        {
            // Focus is cleared before the groups are emptied, and Focus is not called afterwards,
            // so nothing is focused until a later focus call.
            LostFocus();

            foreach (TButtonGroup buttongroup in mButtonGroups)
            {
                buttongroup.RemoveAllButtons();
            }
            mButtonGroups.Clear();
        }
        #endregion

        #region Background Images
        /// <summary>
        /// Adds a background image.
        /// </summary>
        /// <param name="image">Image.</param>
        public void AddBackgroundImage(TBackgroundImage image)
        {
            mBackgroundImages.Add(image);
        }

        /// <summary>
        /// Removes a background image.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveBackgroundImage(int index)
        {
            // Images are removed by position, so indices of later images shift down by one; an
            // index outside the list makes List.RemoveAt throw ArgumentOutOfRangeException.
            mBackgroundImages.RemoveAt(index);
        }
        #endregion

        #region Focus
        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <param name="button">Button.</param>
        public void SetFocus(TButton button)
        {
            // The old button gets LostFocusEvent before the new one gets FocusEvent; passing null
            // only clears the focus, and passing the current button raises both events on it.
            if (mFocusButton!=null)
            {
                mFocusButton.LostFocusEvent(mFocusButton);
            }
            mFocusButton = button;
            if (mFocusButton!=null)
            {
                mFocusButton.FocusEvent(mFocusButton);
            }
        }

        /// <summary>
        /// Focus.
        /// </summary>
        public void Focus()
        {
            // Scans from group 0 and stops at the first group whose CanFocus is true; the button
            // is taken from that group without going through SetFocus, so no focus events are
            // raised here.
            if (mButtonGroups.Count > 0)
            {
                mCurrentGroupIndex = 0;
                // If no group can take focus, the loop ends with the index equal to the group
                // count and the focus group and button left as they were.
                while (mCurrentGroupIndex < mButtonGroups.Count)
                {
                    if (mButtonGroups[mCurrentGroupIndex].CanFocus == true)
                    {
                        mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                        mFocusButtonGroup.Focus();
                        mFocusButton = mFocusButtonGroup.FocusButton;
                        break;
                    }
                    mCurrentGroupIndex++;
                }
            }
        }

        /// <summary>
        /// LostFocuses.
        /// </summary>
        public void LostFocus()
        {
            // Only forgets the focus; the previously focused button receives no LostFocusEvent.
            mFocusButtonGroup = null;
            mFocusButton = null;
            mCurrentGroupIndex = 0;
        }

        /// <summary>
        /// Focuses the group.
        /// </summary>
        /// <param name="index">Index.</param>
        public void FocusGroup(int index)
        {
            if (mButtonGroups.Count > 0)
            {
                // An index past the end is clamped to the last group; if that group cannot take
                // focus, the focus stays where it is.
                if (mButtonGroups.Count <= index)
                {
                    if (mButtonGroups[mButtonGroups.Count - 1].CanFocus == false)
                        return;
                    mCurrentGroupIndex = mButtonGroups.Count - 1;
                    mFocusButtonGroup = mButtonGroups[mButtonGroups.Count - 1];
                    mFocusButtonGroup.Focus();
                    SetFocus(mFocusButtonGroup.FocusButton);
                    return;
                }
                if (index < 0)
                {
                    FocusGroup(0);
                    return;
                }
                if (mButtonGroups[index].CanFocus == true)
                {
                    mCurrentGroupIndex = index;
                    mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                    mFocusButtonGroup.Focus();
                    SetFocus(mFocusButtonGroup.FocusButton);
                    return;
                }
                // A group that cannot take focus is skipped by recursing on the next index, so the
                // search only moves forward. With CanFocus false, true, false, FocusGroup(0) lands
                // on group 1, while FocusGroup(2) steps to 3, is clamped to group 2, finds it
                // unfocusable and leaves focus as it was.
                this.FocusGroup(index + 1);
            }
        }

        /// <summary>
        /// Focuses the button.
        /// </summary>
        /// <param name="groupIndex">Group index.</param>
        /// <param name="buttonIndex">Button index.</param>
        public void FocusButton(int groupIndex, int buttonIndex)
        {
            if (mButtonGroups.Count > 0)
            {
                // Unlike FocusGroup, this does not check CanFocus; a group index past the end is
                // clamped to the last group, and the group itself picks the button from
                // buttonIndex.
                if (mButtonGroups.Count <= groupIndex)
                {
                    mCurrentGroupIndex = mButtonGroups.Count - 1;
                    mFocusButtonGroup = mButtonGroups[mButtonGroups.Count - 1];
                    mFocusButtonGroup.Focus(buttonIndex);
                    SetFocus(mFocusButtonGroup.FocusButton);
                    return;
                }
                mCurrentGroupIndex = groupIndex;
                mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                mFocusButtonGroup.Focus(buttonIndex);
                SetFocus(mFocusButtonGroup.FocusButton);
            }
        }

        /// <summary>
        /// Focuses the next group.
        /// </summary>
        public void FocusNextGroup()
        {
            if (mCurrentGroupIndex < mButtonGroups.Count - 1)
            {
                if (mButtonGroups[mCurrentGroupIndex + 1].CanFocus == true)
                {
                    // The next group is asked to focus the position the current group has, so the
                    // cursor keeps its row or column; leaving button 2 of group 0 tries button 2
                    // of group 1.
                    mButtonGroups[mCurrentGroupIndex + 1].Focus(mButtonGroups[mCurrentGroupIndex].CurrentFocusIndex);
                    // The index and focus fields move only if that group ended up with a focused
                    // button; otherwise the current focus stays.
                    if (mButtonGroups[mCurrentGroupIndex + 1].FocusButton != null)
                    {
                        mCurrentGroupIndex = mCurrentGroupIndex + 1;
                        mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                        SetFocus(mFocusButtonGroup.FocusButton);
                    }
                }
                else
                {
                    // An unfocusable neighbour is skipped by searching forward from two ahead;
                    // past the end FocusGroup clamps to the last group.
                    this.FocusGroup(mCurrentGroupIndex + 2);
                }
            }
            else
            {
                // At the last group with wrapping on, the move goes to group 0, or searches
                // forward from group 1 when group 0 cannot take focus; with wrapping off it does
                // nothing.
                if (mIsCircular)
                {
                    if (mButtonGroups[0].CanFocus == true)
                    {
                        mButtonGroups[0].Focus(mButtonGroups[mCurrentGroupIndex].CurrentFocusIndex);
                        if (mButtonGroups[0].FocusButton != null)
                        {
                            mCurrentGroupIndex = 0;
                            mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                            SetFocus(mFocusButtonGroup.FocusButton);
                        }
                    }
                    else
                    {
                        this.FocusGroup(1);
                    }
                }
            }
        }

        /// <summary>
        /// Focuses the previous group.
        /// </summary>
        public void FocusPreviousGroup()
        {
            if (mCurrentGroupIndex > 0)
            {
                if (mButtonGroups[mCurrentGroupIndex - 1].CanFocus == true)
                {
                    mButtonGroups[mCurrentGroupIndex - 1].Focus(mButtonGroups[mCurrentGroupIndex].CurrentFocusIndex);
                    if (mButtonGroups[mCurrentGroupIndex - 1].FocusButton != null)
                    {
                        mCurrentGroupIndex = mCurrentGroupIndex - 1;
                        mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                        SetFocus(mFocusButtonGroup.FocusButton);
                    }
                }
                else
                {
                    // FocusGroup searches forward, so this skip can land on a later group: with
                    // current group 2 and group 1 unfocusable, FocusGroup(0) takes group 0 if it
                    // can, otherwise goes on past group 1 to group 2.
                    this.FocusGroup(mCurrentGroupIndex - 2);
                }
            }
            else
            {
                // At group 0 with wrapping on, the move goes to the last group, or to a forward
                // search from the one before it when the last cannot take focus.
                if (mIsCircular)
                {
                    if (mButtonGroups[mButtonGroups.Count-1].CanFocus == true)
                    {
                        mButtonGroups[mButtonGroups.Count-1].Focus(mButtonGroups[mCurrentGroupIndex].CurrentFocusIndex);
                        if (mButtonGroups[mButtonGroups.Count - 1].FocusButton != null)
                        {
                            mCurrentGroupIndex = mButtonGroups.Count - 1;
                            mFocusButtonGroup = mButtonGroups[mCurrentGroupIndex];
                            SetFocus(mFocusButtonGroup.FocusButton);
                        }
                    }
                    else
                    {
                        this.FocusGroup(mButtonGroups.Count - 2);
                    }
                }
            }
        }

        /// <summary>
        /// Focuses the down.
        /// </summary>
        public void FocusMoveDown()
        {
            // With nothing focused, the first move only sets the initial focus and does not step
            // it.
            if (mFocusButtonGroup == null)
            {
                Focus();
                return;
            }
            // In a vertical group, down steps to the next button; in a horizontal group it moves
            // to the next group instead.
            if (mFocusButtonGroup.ButtonDirection == TButtonDirection.Vertical)
            {
                mFocusButtonGroup.FocusNext();
                SetFocus(mFocusButtonGroup.FocusButton);
            }
            else
            {
                this.FocusNextGroup();
            }
        }

        /// <summary>
        /// Focuses the up.
        /// </summary>
        public void FocusMoveUp()
        {
            if (mFocusButtonGroup == null)
            {
                Focus();
                return;
            }
            if (mFocusButtonGroup.ButtonDirection == TButtonDirection.Vertical)
            {
                mFocusButtonGroup.FocusPrevious();
                SetFocus(mFocusButtonGroup.FocusButton);
            }
            else
            {
                this.FocusPreviousGroup();
            }
        }

        /// <summary>
        /// Focuses the left.
        /// </summary>
        public void FocusMoveLeft()
        {
            if (mFocusButtonGroup == null)
            {
                Focus();
                return;
            }
            // Left steps back within a horizontal group and otherwise moves to the previous group;
            // up does the same for vertical groups.
            if (mFocusButtonGroup.ButtonDirection == TButtonDirection.Horizontal)
            {
                mFocusButtonGroup.FocusPrevious();
                SetFocus(mFocusButtonGroup.FocusButton);
            }
            else
            {
                this.FocusPreviousGroup();
            }
        }

        /// <summary>
        /// Focuses the right.
        /// </summary>
        public void FocusMoveRight()
        {
            if (mFocusButtonGroup == null)
            {
                Focus();
                return;
            }
            if (mFocusButtonGroup.ButtonDirection == TButtonDirection.Horizontal)
            {
                mFocusButtonGroup.FocusNext();
                SetFocus(mFocusButtonGroup.FocusButton);
            }
            else
            {
                this.FocusNextGroup();
            }
        }
        #endregion

        /// <summary>
        /// Adds the menu.
        /// </summary>
        /// <param name="srcRects">Source rects.</param>
        /// <param name="leftTop">Left top.</param>
        /// <param name="menuMiddleWidth">Menu middle width.</param>
        /// <param name="buttonOffset">Button offset.</param>
        /// <param name="buttonTexts">Button texts.</param>
        /// <param name="buttonDirection">Button direction.</param>
        public void AddMenu(
            Rectangle[] srcRects,
            Point leftTop,
            int menuMiddleWidth,
            Point buttonOffset,
            string[] buttonTexts,
            TButtonDirection buttonDirection)
        {
            // The left piece keeps its source size at leftTop; its height also sets the height of
            // the button area below.
            AddBackgroundImage(
                new TBackgroundImage(
                    srcRects[0], 
                    new Rectangle(leftTop.X, 
                        leftTop.Y, 
                        srcRects[0].Width,
                        srcRects[0].Height)));
            // The middle piece starts right after the left piece and is stretched to
            // menuMiddleWidth, keeping its own source height.
            AddBackgroundImage(
                new TBackgroundImage(
                    srcRects[1],
                    new Rectangle(leftTop.X + srcRects[0].Width, 
                        leftTop.Y,
                        menuMiddleWidth,
                        srcRects[1].Height)));
            // The right piece starts after the left piece plus the middle width, so the frame
            // spans srcRects[0].Width + menuMiddleWidth + srcRects[2].Width.
            AddBackgroundImage(
                new TBackgroundImage(
                    srcRects[2],
                    new Rectangle(leftTop.X + srcRects[0].Width + menuMiddleWidth, 
                        leftTop.Y,
                        srcRects[2].Width, 
                        srcRects[2].Height)));

            TButtonGroup buttongroup = new TButtonGroup();

            // The group is registered before it is filled; the list holds the group itself, so
            // buttons added below are drawn and focusable through it.
            this.AddButtonGroup(buttongroup);

            buttongroup.ButtonDirection = buttonDirection;

            // Buttons start inside the middle piece, inset by buttonOffset from its left edge and
            // from the frame's top.
            Point beginPoint = new Point(leftTop.X + srcRects[0].Width + buttonOffset.X, leftTop.Y + buttonOffset.Y);
            if (buttonDirection == TButtonDirection.Horizontal)
            {
                // The middle width minus an offset at each end and one between each pair is shared
                // evenly, with integer division dropping the remainder: width 300, offset 10 and
                // three buttons give (300 - 20 - 20) / 3 = 86, placed 96 apart.
                int buttonWidth = (menuMiddleWidth - 2 * buttonOffset.X - buttonOffset.X * (buttonTexts.Length - 1)) / buttonTexts.Length;
                int buttonHeight = srcRects[0].Height - 2 * buttonOffset.Y;
                                
                for (int i = 0; i < buttonTexts.Length; i++)
                {
                    TButton button = new TButton(
                        mGuiManager,
                        "NetButton",
                        new Rectangle(
                            beginPoint.X + i * (buttonWidth + buttonOffset.X),
                            beginPoint.Y,
                            buttonWidth,
                            buttonHeight),
                        2,
                        buttonTexts[i]);
                    // UserIndex records each button's position in buttonTexts.
                    button.UserIndex = i;
                    buttongroup.AddButton(button);
                }
            }
            else
            {
                int buttonWidth = menuMiddleWidth - 2 * buttonOffset.X;
                // The vertical case shares srcRects[0].Height the same way: height 100, offset 5
                // and four buttons give (100 - 10 - 15) / 4 = 18, placed 23 apart, each as wide as
                // the middle piece minus both insets.
                int buttonHeight = (srcRects[0].Height - 2 * buttonOffset.Y - buttonOffset.Y * (buttonTexts.Length - 1)) / buttonTexts.Length;

                for (int i = 0; i < buttonTexts.Length; i++)
                {
                    TButton button = new TButton(
                        mGuiManager,
                        "NetButton",
                        new Rectangle(
                            beginPoint.X,
                            beginPoint.Y + i * (buttonHeight + buttonOffset.Y),
                            buttonWidth,
                            buttonHeight),                        
                        2,
                        buttonTexts[i]);
                    button.UserIndex = i;
                    buttongroup.AddButton(button);
                }
            }
        }

        #region Properties
        /// <summary>
        /// Returns the list itself, so changes made through it alter drawing and the indices the
        /// focus methods use.
        /// </summary>
        public List<TButtonGroup> ButtonGroups
        {
            get
            {
                return mButtonGroups;
            }
        }

        public TButton CurrentFocusButton
        {
            get
            {
                return mFocusButton;
            }
        }

        public TGUIManager GuiManager
        {
            get{return mGuiManager;}
            // Draw and AddMenu read the manager at call time, so a new one is used from the next
            // call; buttons AddMenu already made were given the earlier one.
            set { mGuiManager = value; }
        }

        public bool IsVisible
        {
            get { return mIsVisible; }
            set { mIsVisible = value; }
        }

        #endregion
        #endregion // Methods
    }
}

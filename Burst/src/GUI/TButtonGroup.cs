/*
 * Keeps an ordered list of buttons and tracks the focused one both by reference and by its list
 * index, which the focus methods set together. Focus and Focus(int) pick a button directly.
 * FocusNext and FocusPrevious step through the list and release the button they leave. The removal
 * methods clear focus before the list changes. Draw passes the frame time to every button in list
 * order.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.GUI
{
    /// <summary>
    /// help manage multiple buttons
    /// </summary>
    public class TButtonGroup
    {
        #region Members

        #region Variable

        #region Basic
        /// <summary>
        /// group of buttons
        /// </summary>
        private List<TButton> mButtons = new List<TButton>();

        /// <summary>
        /// button direction
        /// </summary>
        private TButtonDirection mButtonDirection = TButtonDirection.Vertical;

        /// <summary>
        /// The focused button, or null when none. Focus, Focus(int), FocusNext and FocusPrevious
        /// set it together with mCurrentFocusIndex.
        /// </summary>
        private TButton mFocusButton = null;

        /// <summary>
        /// Index of the focused button, and the starting point for FocusNext and FocusPrevious.
        /// </summary>
        private int mCurrentFocusIndex = 0;

        /// <summary>
        /// When true, stepping past either end wraps to the other end. When false, stepping stops
        /// at the first or last button.
        /// </summary>
        private bool mIsCircular = true;

        private bool mCanFocus = true;
        #endregion

        #endregion

        #endregion

        #region Constructors

        public TButtonGroup()
        { }

        #endregion

        #region Methods

        public void Draw(float dt)
        {
            foreach (TButton button in mButtons)
            {
                button.Draw(dt);
            }
        }

        /// <summary>
        /// add a button
        /// </summary>
        public void AddButton(TButton button)
        { mButtons.Add(button); }

        /// <summary>
        /// add a button in specified index
        /// </summary>
        public void AddButton(int index, TButton button)
        { mButtons.Insert(index, button); }

        /// <summary>
        /// remove a button from the group
        /// </summary>
        public void RemoveButton(TButton button)
        {
            // Focus below moves focus to the first remaining button whatever was focused before.
            // With an empty list it leaves the reference untouched, which is why a removed focused
            // button is cleared here first.
            if (mFocusButton == button)
                mFocusButton = null;
            mButtons.Remove(button);
            this.Focus();
        }

        public void RemoveAllButtons()
        {
            // Clears the focused button and its index, so no old index outlives the buttons.
            this.LostFocus();
            mButtons.Clear();
            mCurrentFocusIndex = 0;
        }

        /// <summary>
        /// set the first button to focused
        /// </summary>
        public void Focus()
        {
            if (mButtons.Count > 0)
            {
                mCurrentFocusIndex = 0;
                mFocusButton = mButtons[0];
            }
        }

        public void Focus(int index)
        {
            if (mButtons.Count > 0)
            {
                // An index at or past the end clamps to the last button: with three buttons,
                // Focus(7) focuses index 2. A negative index is not clamped and throws from the
                // list indexer.
                if (mButtons.Count <= index)
                {
                    mCurrentFocusIndex = mButtons.Count - 1;
                    mFocusButton = mButtons[mButtons.Count - 1];
                }
                else
                {
                    mCurrentFocusIndex = index;
                    mFocusButton = mButtons[index];
                }
            }
        }

        public void FocusPrevious()
        {
            // With no buttons there is nothing to step to, and indexing the list would throw.
            if (mButtons.Count < 1)
                return;

            // The button being left is released before focus moves. The reference is null after
            // LostFocus or before anything was focused.
            if (mFocusButton != null)
                mFocusButton.Release();
            // Example with three buttons at index 0: with IsCircular true, focus wraps to index 2.
            // With IsCircular false, the index stays 0 and the same button stays focused.
            if (mCurrentFocusIndex > 0)
            {
                mCurrentFocusIndex--;
                mFocusButton = mButtons[mCurrentFocusIndex];
            }
            else if (mIsCircular)
            {
                mCurrentFocusIndex = mButtons.Count-1;
                mFocusButton = mButtons[mCurrentFocusIndex];
            }
        }

        public void FocusNext()
        {
            if (mButtons.Count < 1)
                return;

            if (mFocusButton != null)
                mFocusButton.Release();
            // From the last index, circular mode wraps to 0. Otherwise the index stays on the last
            // button.
            if (mCurrentFocusIndex < mButtons.Count - 1)
            {
                mCurrentFocusIndex++;
                mFocusButton = mButtons[mCurrentFocusIndex];
            }
            else if (mIsCircular)
            {
                mCurrentFocusIndex = 0;
                mFocusButton = mButtons[0];
            }
        }

        /// <summary>
        /// lost focus
        /// </summary>
        public void LostFocus()
        {
            // Only the reference is cleared and mCurrentFocusIndex is kept, so a later FocusNext
            // continues from the old position.
            mFocusButton = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live list, so changes made through it bypass the focus bookkeeping done by
        /// the add and remove methods.
        /// </summary>
        public List<TButton> Buttons
        { get { return mButtons; } }

        public TButton FocusButton
        { get { return mFocusButton; } }

        public TButtonDirection ButtonDirection
        {
            get { return mButtonDirection; }
            set { mButtonDirection = value; }
        }

        public int CurrentFocusIndex
        {
            get { return mCurrentFocusIndex; }
            // The setter stores the index without a bounds check and without updating FocusButton.
            // FocusNext and FocusPrevious then index the list from this value.
            set { mCurrentFocusIndex = value; }
        }

        public bool IsCircular
        {
            get { return mIsCircular; }
            set { mIsCircular = value; }
        }

        public int ButtonCount
        { get { return mButtons.Count; } }

        /// <summary>
        /// wheter or not this group can take focus
        /// </summary>
        public bool CanFocus
        {
            get { return mCanFocus; }
            set { mCanFocus = value; }
        }
        #endregion
    }
}

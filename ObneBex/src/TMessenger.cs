/*
 * Animates sprite messages, each a region of TRect.sRects in one texture, from a start point
 * toward a target. Each message slows and fades once near its target and is removed after
 * mStayTime. Five parallel lists share an index: every Add appends to all of them and Update
 * removes from all at the same index. Combo and number messages are built from per-digit glyphs
 * plus a Combo glyph.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObneBex.Game
{
	public class TMessenger
	{
		private List<Vector2> mTargetPoints = new List<Vector2>();
		private List<Vector2> mCurrentPoints = new List<Vector2>();
		private List<Vector2> mMoveDirections = new List<Vector2>();
		private List<float> mStayTimeCounter = new List<float>();
		private List<TRect.TRectType> mMessages = new List<TRect.TRectType>();
		
		private SpriteBatch mSpriteBatch;
		private Texture2D mTexture;
		/// <summary>
		/// Speed in pixels per second.
		/// </summary>
		private float mVelocity = 800;
		
		/// <summary>
		/// Time in seconds a message lingers once within 50 px of its target; it also sets the
		/// fade.
		/// </summary>
		private float mStayTime = 1.5f;
		
		private int mScreenBoundY = 480;

		public TMessenger(SpriteBatch spriteBatch, Texture2D texture)
		{
			mSpriteBatch = spriteBatch;
			mTexture = texture;
		}
		
		public void Update(float dt)
		{
			// The index advances only when nothing is removed, since RemoveAt shifts later entries
			// down.
			for (int i = 0; i < mTargetPoints.Count; )
			{
				if (mStayTimeCounter[i] >= mStayTime)
				{
					mMessages.RemoveAt(i);
					mCurrentPoints.RemoveAt(i);
					mTargetPoints.RemoveAt(i);
					mStayTimeCounter.RemoveAt(i);
					mMoveDirections.RemoveAt(i);
				}
				else
				{
					Vector2 current = mCurrentPoints[i];
					float moveLength = 1;
					// Within 50 px the stay time accumulates and speed drops to 10%. The Min
					// factor slows movement in the last second: with a counter of 1.0 the speed is
					// scaled by 0.5.
					if ((current - mTargetPoints[i]).LengthSquared() < 50 * 50)
					{
						mStayTimeCounter[i] += dt;
						moveLength = 0.1f;
					}
					
					moveLength *= mVelocity * dt * Math.Min(mStayTime - mStayTimeCounter[i], 1);
					
					current.X += mMoveDirections[i].X * moveLength;
					current.Y += mMoveDirections[i].Y * moveLength;
					mCurrentPoints[i] = current;
					
					i++;
				}
			}
		}
		
		public void Draw()
		{
			for (int i = 0; i < mCurrentPoints.Count; i++)
			{
				// Alpha falls linearly from 1 to 0 over the stay time.
				float alpha = 1 - mStayTimeCounter[i] / mStayTime;
				mSpriteBatch.Draw(mTexture, mCurrentPoints[i], TRect.sRects[(int)mMessages[i]], new Color(Color.White, alpha));
			}
		}
		
		public void AddMessage(Vector2 targetLeftTop, TRect.TRectType message)
		{
			mMessages.Add(message);
			mTargetPoints.Add(targetLeftTop);
			// Starts 100 px above the screen's top at the target's X.
			Vector2 current = new Vector2(targetLeftTop.X, -100);
			mCurrentPoints.Add(current);
			mStayTimeCounter.Add(0);
			
			Vector2 dir = targetLeftTop - current;
			dir.Normalize();
			mMoveDirections.Add(dir);
		}
		
		public void AddMessage(Vector2 currentPoint, Vector2 targetLeftTop, TRect.TRectType message)
		{
			mMessages.Add(message);
			mTargetPoints.Add(targetLeftTop);
			mCurrentPoints.Add(currentPoint);
			mStayTimeCounter.Add(0);
			
			Vector2 dir = targetLeftTop - currentPoint;
			dir.Normalize();
			mMoveDirections.Add(dir);
		}
		
		/// <summary>
		/// The number goes one digit height above the target. The Combo glyph goes its own height
		/// above, shifted right by digit count times digit width. Both start above the screen.
		/// </summary>
		public void AddComboMessage(Vector2 targetLeftTop, int comboCount)
		{
			Vector2 current = targetLeftTop;
			int height = TRect.sRects[(int)TRect.TRectType.Zero].Height;
			current.Y = -100 - height;
			AddNumberMessage(current, new Vector2(targetLeftTop.X, targetLeftTop.Y - height), comboCount);
			
			int length = comboCount.ToString().Length;
			height = TRect.sRects[(int)TRect.TRectType.Combo].Height;
			int offset = length * TRect.sRects[(int)TRect.TRectType.Zero].Width;
			current.Y = -100 - height;
			current.X += offset;
			AddMessage(current, new Vector2(targetLeftTop.X + offset, targetLeftTop.Y - height), TRect.TRectType.Combo);
		}
		
		/// <summary>
		/// Digits are 15 px apart and centred on the point: for "12", halfLength is 1, so the
		/// offsets are -15 and 0. Each digit value is cast directly to TRect.TRectType.
		/// </summary>
		public void AddNumberMessage(Vector2 currentPoint, Vector2 targetPoint, int number)
		{
			string numString = number.ToString();
			float halfLength = numString.Length * 0.5f;
			float width = 15;
			for (int i = 0; i < numString.Length; i++)
			{
				Vector2 offset = new Vector2((i - halfLength) * width, 0);
				AddMessage(currentPoint + offset, targetPoint + offset, (TRect.TRectType)(int.Parse(numString.Substring(i, 1))));
			}
		}
		
		public int ScreenBoundY
		{
			get { return mScreenBoundY; }
			set { mScreenBoundY = value; }
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Burst.Scene;

namespace Burst.Graphics
{
    /// <summary>
    /// Billboard 파티클 시스템
    /// Normal Align, View Align방식이 있다
    /// </summary>
    public class TBillboardSystem : TParticleSystem
    {
        #region Align Mode
        /// <summary>
        /// Each value is used as an index into sEffectFiles, so the two must stay in the same
        /// order. ModeCount only counts the modes and has no effect file.
        /// </summary>
        public enum TAlignMode
        {
            ViewAilgn,
            NormalAlign,

            ModeCount
        }
        #endregion

        /// <summary>
        /// Indexed by (Int32)TAlignMode in the AlignMode setter. Entry 0 pairs with ViewAilgn and
        /// entry 1 with NormalAlign.
        /// </summary>
        public static readonly String[] sEffectFiles = { "Effect//Billboard", 
                                                           "Effect//NormalAlignBillboard"};

        private TAlignMode mAlignMode;

        // 실제로 출력하기 위한 버텍스 리스트
        private TBillboardParticleBase[] mBaseBillboards;

        // Billboard 리스트(Display list)
        private List<TBillboard> mBillboards = new List<TBillboard>();
        // 비어있는 빌보드들(Free List)
        private Stack<TBillboard> mFreeBillboards = new Stack<TBillboard>();

        // 빌보드가 트레일 모드로 렌더링이 되고있는지 여부
        private bool mIsTrailMode = false;

        // 트레일 모드일 때 늘어지는 총 길이
        private float mTrailLength = 1.0f;

        // 마지막 렌더링 이후 누적된 업데이트 시간
        private float mAccumulatedTime = 0.0f;

        // 현재 활성화되어있는 빌보드 수
        private int mActiveBillboardCount = 0;

        // 생성자
        public TBillboardSystem(GraphicsDevice graphicsDevice, ContentManager contentManager)
            : base(graphicsDevice, contentManager)
        {
            // Sets mMaxParticle and allocates 6 vertices per billboard, so 50 gives 300 vertices.
            // It must run before any AddBillboard call, because the capacity check reads
            // mMaxParticle.
            SetCapacity(50);

            // GraphicsDevice에 세팅할 버텍스 포맷 생성
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TBillboardParticleBase.VertexElements);

            // 이펙트 로드 및 파라미터 설정
            mEffect = mContentManager.Load<Effect>("Effect//Billboard").Clone(mGraphicsDevice);

            // 빌보드 텍스쳐 로드
            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Star");

            // 이펙트에 텍스쳐 설정
            mEffect.Parameters["Texture"].SetValue(mTexture);

            // 기본값 false
            IsTrailMode = false;
        }

        // 생성자
        public TBillboardSystem(GraphicsDevice graphicsDevice, ContentManager contentManager, int capacity)
            : base(graphicsDevice, contentManager)
        {
            // The vertex array holds capacity * 6 entries, so a capacity of 100 allocates 600
            // vertices.
            SetCapacity(capacity);

            // GraphicsDevice에 세팅할 버텍스 포맷 생성
            mVertexDeclaration = new VertexDeclaration(mGraphicsDevice, TBillboardParticleBase.VertexElements);

            // 이펙트 로드 및 파라미터 설정
            mEffect = mContentManager.Load<Effect>("Effect//Billboard").Clone(mGraphicsDevice);

            // 빌보드 텍스쳐 로드
            mTexture = mContentManager.Load<Texture2D>("Texture//Particle//Star");

            // 이펙트에 텍스쳐 설정
            mEffect.Parameters["Texture"].SetValue(mTexture);

            // 기본값 false
            IsTrailMode = false;
        }

        // 시간이 지남에 데이터를 업데이트 시켜줘야 하는 것들의 처리
        // 빌보드의 로테이션 등이 고려된 부분
        public override void Update(float dt)
        {
            // 업데이트 시간 누적
            mAccumulatedTime += dt;

            // 빌보드 업데이트
            for (int i = 0; i < mBillboards.Count; i++)
            {
                // 비활성화능 업데이트 X
                if (!mBillboards[i].mIsActive)
                    continue;

                // 회전이 필요없는 빌보드는 업데이트하지 않고 넘어간다(최적화)
                if (mBillboards[i].mAngularVelocity == 0.0f && mBillboards[i].mAngularAcceleration == 0.0f)
                    continue;

                // 회전
                mBillboards[i].mAngularVelocity += mBillboards[i].mAngularAcceleration * dt;
                // W stores the rotation angle. Velocity is advanced before the angle, so this
                // step's acceleration already affects this step's rotation. A billboard with zero
                // velocity and zero acceleration is skipped above and never rotates.
                mBillboards[i].mNormalAndRotation.W += mBillboards[i].mAngularVelocity * dt;

            }
        }

        // 렌더링 처리
        public override void Draw(ref Matrix view, ref Matrix projection)
        {
            // 버텍스에 빌보드 업데이트
            UpdateBillboards();

            // 활성화된 빌보드가 없으면 리턴
            if (mActiveBillboardCount < 1)
                return;

            // GraphicsDevice에 버텍스 포맷 설정
            mGraphicsDevice.VertexDeclaration = mVertexDeclaration;

            // 이펙트 파라미터 설정
            mEffect.Parameters["View"].SetValue(view);
            // The light values come from static TRenderManager fields and are re-sent every frame,
            // so changes to the sun take effect on the next Draw.
            mEffect.Parameters["Projection"].SetValue(projection);
            mEffect.Parameters["LightDirection"].SetValue(TRenderManager.sSunDirection);
            mEffect.Parameters["LightColor"].SetValue(TRenderManager.sSunColor.ToVector3());
            mEffect.Parameters["AmbientColor"].SetValue(TRenderManager.sAmbientColor.ToVector3());  

            // SaveState restores the device render state at End(), so this draw leaves no state
            // behind for later passes.
            mEffect.Begin(SaveStateMode.SaveState);
            for (int i = 0; i < mEffect.CurrentTechnique.Passes.Count; i++)
            {
                // Each billboard is 6 vertices, which is 2 triangles. For example, 10 active
                // billboards use 60 vertices and 20 triangles.
                mEffect.CurrentTechnique.Passes[i].Begin();

                // 파티클 출력
                mGraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList,
                                                mBaseBillboards,
                                                0,
                                                mActiveBillboardCount * 2);

                mEffect.CurrentTechnique.Passes[i].End();
            }
            mEffect.End();
        }

        // 빌보드 추가
        public TBillboard AddBillboard(Vector3 position, Vector2 size, Vector4 color)
        {
            // The display list is capped at mMaxParticle. When it is full this returns null, and
            // callers must check for that.
            if (mBillboards.Count >= mMaxParticle)
                return null;

            TBillboard billboard = null;
            if (mFreeBillboards.Count > 0)
            {
                // 데이터 초기화
                billboard = mFreeBillboards.Pop();
                // A recycled billboard keeps the index it was given when first constructed. Only
                // position, color and size are reset before it is marked active again.
                billboard.ResetValues(position,
                                        color,
                                        size);
                billboard.mIsActive = true;
            }
            else
            {
                // 객체풀 안에 비어있는 빌보드가 없으면 생성
                billboard = new TBillboard(mAvailableStartIndex++, position, color, size);

            }

            // Display list에 추가
            mBillboards.Add(billboard);

            // 파티클 수 증가
            mCurrentParticle++;

            return billboard;
        }

        /// <summary>
        /// The default color Vector4.One is opaque white.
        /// </summary>
        public TBillboard AddBillboard(Vector3 position, Vector2 size)
        {
            return AddBillboard(position, size, Vector4.One);
        }

        public TBillboard AddBillboard(Vector3 position, Vector4 normalAndRotation, Vector2 size, Vector4 color)
        {
            // Same capacity rule as the other overload. When the display list is full this returns
            // null.
            if (mBillboards.Count >= mMaxParticle)
                return null;

            TBillboard billboard = null;
            if (mFreeBillboards.Count > 0)
            {
                // 데이터 초기화
                billboard = mFreeBillboards.Pop();
                // ResetValues takes position, color and size; the given normal and rotation are
                // set after it, as a newly constructed billboard gets them.
                billboard.ResetValues(position,
                                        color,
                                        size);
                billboard.mNormalAndRotation = normalAndRotation;
                billboard.mIsActive = true;
            }
            else
            {
                // 객체풀 안에 비어있는 빌보드가 없으면 생성
                billboard = new TBillboard(mAvailableStartIndex++, position, normalAndRotation, color, size);
            }

            // Display list에 추가
            mBillboards.Add(billboard);

            // 파티클 수 증가
            mCurrentParticle++;

            return billboard;
        }

        public TBillboard AddBillboard(Vector3 position, Vector4 normalAndRotation, Vector2 size)
        {
            return AddBillboard(position, normalAndRotation, size, Vector4.One);
        }

        // Display list에서 지워주고 free list로 옮김
        public void RemoveBillboard(TBillboard billboard)
        {
            // Marking the billboard inactive makes UpdateBillboards skip it even while a reference
            // to it is still held elsewhere. List.Remove is a linear search.
            billboard.mIsActive = false;
            mFreeBillboards.Push(billboard);
            mBillboards.Remove(billboard);

            // 파티클 수 감소
            mCurrentParticle--;
        }

        // 빌보드 리스트의 index번째 빌보드를 리턴
        public TBillboard GetBillboard(int index)
        {
            // The index is into the display list, and removals shift later entries down.
            // Out-of-range indices return null.
            if (index >= 0 && index < mBillboards.Count)
                return mBillboards[index];
            return null;
        }

        // 빌보드 정보를 업데이트(버텍스에 넣어줌)
        // 버텍스에 빌보드 정보를 세팅해준다
        private void UpdateBillboards()
        {
            // Active billboards are packed at the front of the vertex array. This lets Draw submit
            // only the first mActiveBillboardCount * 6 vertices.
            mActiveBillboardCount = 0;
            for (int j = 0; j < mBillboards.Count; j++)
            {
                // 비활성화된 빌보드는 업데이트 X
                if (!mBillboards[j].mIsActive)
                    continue;

                // 빌보드 정보 변경
                for (int i = 0; i < 6; i++)
                {
                    // The third active billboard (count 2) fills vertices 12 to 17, whatever its
                    // position in mBillboards.
                    int index = mActiveBillboardCount * 6 + i;
                    mBaseBillboards[index].mPosition = mBillboards[j].mPosition;
                    mBaseBillboards[index].mColor = mBillboards[j].mColor;
                    mBaseBillboards[index].mLastPosition = mBillboards[j].mLastPosition;
                    mBaseBillboards[index].mNormalAndRotation = mBillboards[j].mNormalAndRotation;
                    mBaseBillboards[index].mTexCoordAndSize.Z = mBillboards[j].mSize.X;
                    mBaseBillboards[index].mTexCoordAndSize.W = mBillboards[j].mSize.Y;
                    // TexCoordAndSize packs the corner texcoord in XY and the size in ZW. The six
                    // entries of sBillboardTexcoords give one corner per vertex.
                    mBaseBillboards[index].mTexCoordAndSize.X = TBillboardParticleSystem.sBillboardTexcoords[i].X;
                    mBaseBillboards[index].mTexCoordAndSize.Y = TBillboardParticleSystem.sBillboardTexcoords[i].Y;
                }

                mActiveBillboardCount++;
            }

            // 누적 시간 초기화
            mAccumulatedTime = 0.0f;
        }

        // 캐퍼시티 세팅(max파티클 세팅) 예를 들어 500개라면 어차피 500개를 쓸 필요가 없음. 보통 최대 쓰는 캐퍼시티에 준하는 파티클을 세팅해주면 됨
        private void SetCapacity(int capacity)
        {
            // This replaces the vertex array, so vertex data from a previous capacity is
            // discarded.
            mMaxParticle = capacity;

            // 베이스 빌보드 및 버텍스 리스트를 캐퍼시티에 맞게 할당
            mBaseBillboards = new TBillboardParticleBase[mMaxParticle * 6];
        }

        /// <summary>
        /// Returns mAvailableStartIndex. That value grows each time a billboard is newly
        /// constructed and does not drop on removal. The per-frame active count is
        /// mActiveBillboardCount.
        /// </summary>
        public Int32 ActiveBillboardCount {
            get { return mAvailableStartIndex; }
        }

        // 빌보드 타입
        public TAlignMode AlignMode {
            get { return mAlignMode; }
            set 
            { 
                mAlignMode = value;
                // A fresh clone is loaded for the new mode, and Texture, IsTrailMode and
                // TrailLength are re-set on it. The previous clone is released.
                mEffect.Dispose();
                mEffect = mContentManager.Load<Effect>(sEffectFiles[(Int32)mAlignMode]).Clone(mGraphicsDevice);
                mEffect.Parameters["Texture"].SetValue(mTexture);
                mEffect.Parameters["IsTrailMode"].SetValue(mIsTrailMode);
                mEffect.Parameters["TrailLength"].SetValue(mTrailLength);
            }
        }

        // 사용할 텍스쳐
        public Texture2D BillboardTexture {
            get { return mTexture; }
            set 
            { 
                mTexture = value;

                // 이펙트에 텍스쳐 설정
                mEffect.Parameters["Texture"].SetValue(mTexture);
            }
        }

        // 트레일 형태로 렌더링 되는지 여부
        public bool IsTrailMode {
            get { return mIsTrailMode; }
            set
            {
                mIsTrailMode = value;
                // Writes straight to the current effect. The constructors set this once so the
                // effect starts with trail mode off.
                mEffect.Parameters["IsTrailMode"].SetValue(mIsTrailMode);
            }
        }

        // 트레일 길이
        public float TrailLength {
            get { return mTrailLength; }
            set
            {
                mTrailLength = value;

                // Only the current effect receives this value. A later AlignMode change sets it
                // again on the new effect.
                mEffect.Parameters["TrailLength"].SetValue(mTrailLength);
            }
        }
    }
}

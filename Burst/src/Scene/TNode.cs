using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Burst.Scene
{
    /// <summary>
    /// A scene graph node with a local transform and a derived world transform. The world transform
    /// is recomputed lazily from dirty flags.
    /// </summary>
    public class TNode
    {
        protected TNode mParent;
        protected String mName;

        protected List<TNode> mChildren = new List<TNode>();

        // 로컬 트랜스폼
        protected Vector3 mPosition = Vector3.Zero;
        protected Quaternion mOrientation = Quaternion.Identity;
        protected Vector3 mScale = Vector3.One;
        protected Matrix mRotation = Matrix.Identity;
        protected Boolean mUseRotationMatrix = true;

        // 월드트랜스폼(부모의 영향을 받은 트랜스폼)
        protected Vector3 mDerivedPosition = Vector3.Zero;
        protected Quaternion mDerivedOrientation = Quaternion.Identity;
        protected Vector3 mDerivedScale = Vector3.One;
        protected Matrix mDerivedRotation = Matrix.Identity;
        protected bool mInheritOrientation = true;
        protected bool mInheritScale = true;

        // 트랜스폼을 이루고있는 요소들로부터 계산한 최종 트랜스폼 행렬
        protected Matrix mCachedTransform = Matrix.Identity;



        // 씬 그래프 내의 로직은 룰 기반으로 동작되는데 그 룰의 디폴트는 다음과 같다.
        // 1. 노드는 부모가 변경되었을 때 완벽히 현재 상태를 공유하고 있다. 즉, 부모의 변경사항에 의해 자식노드가 변경될 일이 없다.
        // 2. 노드는 부모의 next tick이 흐를 때 까지는 자신의 모든 자식 노드로의 변경사항을 전파하지 않는다.
        // 3. 여러 노드가 dirty flag(mNeedUpdateAllChildren == true)되었을 경우 가장 높은 top node 하나만 캐시된다.

        // 최적화를 하기 위해서는 씬 그래프 전체 트리 내에서 최대한 이 규칙들이 동작주지 않도록 해야한다.
        // 예를 들어서 트리 내에서 가장 자식 쪽에 노드를 두면 업데이트 되어야 하는 노드의 수가 줄어들 뿐만 아니라 전파규칙도 최적화된다.

        protected Boolean mNeedUpdateFromParent;
        /// <summary>
        /// Starts true so that the first Update pushes into every child.
        /// </summary>
        protected Boolean mNeedUpdateAllChildren = true;
        protected Boolean mNeedRebuildTransform = true;

        /// <summary>
        /// Holds the children that asked for an update. It is only walked when this node is not
        /// already updating all of its children.
        /// </summary>
        protected List<TNode> mChildrenToUpdate = new List<TNode>();

        public TNode(String name)
        {
            mName = name;
        }

        #region 노드 구조 관리 관련
        public void AddChild(TNode node)
        {
            mChildren.Add(node);
            // Assigning Parent calls RequireUpdate, which marks the child dirty and sends an
            // update request up through this node.
            node.Parent = this;
        }

        public void RemoveChild(TNode node)
        {
            mChildren.Remove(node);
        }
        #endregion

        /// <summary>
        /// Without a pending parent update, a forced child update, children still to push into or
        /// children that asked for an update this returns at once. Clean subtrees therefore cost
        /// nothing.
        /// </summary>
        public void Update(Boolean parentChanged, Boolean needUpdateChild)
        {
            // needUpdateFromParent 부모의 next tick에 강제로 업데이트를 true로 만들어주지 않는 한
            // 부모가 세팅되고 첫 번째 tick에만 작동한다.
            if (!mNeedUpdateFromParent && !needUpdateChild && !mNeedUpdateAllChildren && mChildrenToUpdate.Count == 0)
                return;

            // 부모가 있을 시 기에는 부모의 derived transform을 갱신해준다.
            if (parentChanged || mNeedUpdateFromParent)
            {
                UpdateFromParent();
            }

            if (mNeedUpdateAllChildren || parentChanged)
            {
                foreach (TNode child in mChildren)
                {
                    // Children are told their parent changed, so each one recomputes its derived
                    // values from this node.
                    child.Update(true, true);
                }
                mChildrenToUpdate.Clear();
            }
            else
            {
                foreach (TNode child in mChildrenToUpdate)
                {
                    // Only the children that requested an update are visited, and they do not
                    // force their own children.
                    child.Update(true, false);
                }
                mChildrenToUpdate.Clear();
            }

            mNeedUpdateAllChildren = false;
        }

        /// <summary>
        /// Walks the whole tree every frame, separately from the dirty-flag propagation.
        /// </summary>
        public virtual void Update(float dt)
        {
            for (int i = 0; i < mChildren.Count; i++)
            {
                mChildren[i].Update(dt);
            }
        }

        protected void UpdateFromParent()
        {
            // Position is added without applying the parent's rotation or scale. A parent at
            // (10,0,0) and a local (0,5,0) give (10,5,0).
            if (mParent != null)
            {
                // 오리엔테이션 혹은 로테이션 행렬 계산
                if (mInheritOrientation)
                {
                    if (mUseRotationMatrix)
                    {
                        // Row vectors: the local rotation applies first, then the parent's world one.
                        mDerivedRotation = mRotation * mParent.DerivedRotation;
                    }
                    else
                    {
                        mDerivedOrientation = mParent.DerivedOrientation * mOrientation;
                    }
                }
                else
                {
                    if (mUseRotationMatrix)
                    {
                        mDerivedRotation = mRotation;
                    }
                    else
                    {
                        mDerivedOrientation = mOrientation;
                    }
                }

                // 스케일 적용
                if (mInheritScale)
                {
                    // The product is component-wise. Parent (2,2,2) times local (1,0.5,1) gives
                    // (2,1,2).
                    mDerivedScale = mParent.DerivedScale * mScale;
                }
                else
                {
                    mDerivedScale = mScale;
                }

                // 포지션 적용
                mDerivedPosition = mParent.DerivedPosition + mPosition;
            }
            else
            {
                mDerivedPosition = mPosition;
                mDerivedOrientation = mOrientation;
                mDerivedScale = mScale;
                mDerivedRotation = mRotation;
            }

            mNeedUpdateFromParent = false;
            // The derived values just changed, so the cached matrix must be rebuilt on the next
            // WorldTransform read.
            mNeedRebuildTransform = true;
        }

        // 자신 및 부유하는 모든 노드가 dirty라고 마킹해줌
        protected void RequireUpdate()
        {
            mNeedUpdateFromParent = true;
            mNeedUpdateAllChildren = true;
            mNeedRebuildTransform = true;

            // 파싱되는 비용이 있음으로 독립적으로 dirty 시간을 가지는 노드가 많지 않다면 많이 저장하는 것은 좋지 않음.
            // 또한 노드 갯수만큼 리퀘스트를 보냄
            if(mParent != null)
                mParent.RequestUpdate(this);

            // 직접 트랜스폼 업데이트. 다른 로직에서 간섭을 못하도록 한다.
            UpdateTransform();
        }

        // 모든 노드를 업데이트해주면 매우 느리다.
        // 여러 노드를 하나의 뷰에서 처리하지 못할 경우에만 동작시킨다.
        protected void RequestUpdate(TNode node)
        {
            // 리스트에는 노드가 1개 이상 들어갈 수 없다.(이미 리스트에 추가되었다면 추가 X)
            if (mNeedUpdateAllChildren == false && mChildrenToUpdate.Contains(node) == false)
            {
                // Each child is added at most once. When all children are already flagged, the
                // list is skipped because Update visits every child anyway.
                mChildrenToUpdate.Add(node);
            }

            // Recurses up to the root, so every ancestor records the path down to the dirty node.
            if(mParent != null)
                mParent.RequestUpdate(this);
        }

        /// <summary>
        /// Called from RequireUpdate after the flags are set. The base class does nothing here.
        /// </summary>
        protected virtual void UpdateTransform()
        {
        }

        public TNode Parent
        {
            get { return mParent; }
            set {
                mParent = value;
                RequireUpdate();
            }
        }

        public List<TNode> Children
        {
            get { return mChildren; }
        }

        public String Name
        {
            get { return mName; }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set {
                mPosition = value;
                RequireUpdate();
            }
        }

        public Quaternion Orientation
        {
            get { return mOrientation; }
            set {
                mOrientation = value;
                RequireUpdate();
            }
        }

        public Vector3 Scale
        {
            get { return mScale; }
        }

        public Matrix Rotation
        {
            get { return mRotation; }
            set {
                mRotation = value;
                RequireUpdate();
            }
        }

        public Vector3 DerivedPosition
        {
            get
            {
                // Reading derived values recomputes them on demand. The parent's getters recurse
                // upward in the same way.
                if (mNeedUpdateFromParent)
                {

                    UpdateFromParent();
                }

                return mDerivedPosition;
            }
        }

        public Quaternion DerivedOrientation
        {
            get
            {
                if (mNeedUpdateFromParent)
                {
                    UpdateFromParent();
                }

                return mDerivedOrientation;
            }
        }

        public Matrix DerivedRotation
        {
            get
            {
                if (mNeedUpdateFromParent)
                {
                    UpdateFromParent();
                }

                return mDerivedRotation;
            }
        }

        public Vector3 DerivedScale
        {
            get
            {
                if (mNeedUpdateFromParent)
                {
                    UpdateFromParent();
                }

                return mDerivedScale;
            }
        }

        public Matrix WorldTransform
        {
            get
            {
                // 월드 트랜스폼이 세팅 or 업데이트된 이후에는 modelview행렬을 rebuild한다(2번은 일어서는 안된다)
                if (mNeedRebuildTransform)
                {
                    // The flag is cleared before the rebuild, so later reads return the cache
                    // until UpdateFromParent marks it dirty again.
                    mNeedRebuildTransform = false;

                    if (mUseRotationMatrix)
                    {
                        // XNA multiplies row vectors, so a vertex is scaled along its local axes
                        // first and then rotated.
                        mCachedTransform = Matrix.CreateScale(mDerivedScale) * mDerivedRotation;
                    }
                    else
                    {
                        mCachedTransform = Matrix.CreateScale(mDerivedScale) * Matrix.CreateFromQuaternion(mDerivedOrientation);
                    }
                    // Setting Translation overwrites only the fourth row, which places the derived
                    // position after rotation and scale.
                    mCachedTransform.Translation = mDerivedPosition;
                }

                return mCachedTransform;
            }
        }

        public Boolean UseRotationMatrix
        {
            get { return mUseRotationMatrix; }
            // Changing this does not mark the node dirty. It takes effect at the next transform
            // rebuild.
            set { mUseRotationMatrix = value; }
        }
    }
}

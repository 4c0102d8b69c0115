/*
 * Generic pool that reuses released objects before constructing new ones with new T():
 * CreateObject pops the free stack or allocates, and RemoveObject moves an object from the active
 * list to the free stack.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Burst.Utility
{
    public class TObjectPool<T> where T : new()
    {
        private List<T> mObjects = new List<T>();
        private Stack<T> mFreeObjects = new Stack<T>();

        public TObjectPool()
        {
        }

        public T CreateObject()
        {
            if (mFreeObjects.Count > 0)
            {
                // A reused object keeps whatever state it had when released; nothing resets it.
                T freeObj = mFreeObjects.Pop();
                mObjects.Add(freeObj);
                return freeObj;
            }

            T obj = new T();
            mObjects.Add(obj);

            return obj;
        }

        public void RemoveObject(T obj)
        {
            mObjects.Remove(obj);
            mFreeObjects.Push(obj);
        }

        public Int32 ActiveObjectCount { get { return mObjects.Count; } }
        public Int32 FreeObjectCount { get { return mFreeObjects.Count; } }
    }
}

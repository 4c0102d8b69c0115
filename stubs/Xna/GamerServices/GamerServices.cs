// Stand-in for XNA Framework 3.1 (not served by any registry): GamerServicesComponent and the Guide,
// whose storage selector picks the one storage device at once.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static readonly StorageDevice device = new StorageDevice();

        /// <summary>
        /// Always false; XNA gives true while the Guide is on screen.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            callback?.Invoke(result);
            return result;
        }

        /// <summary>
        /// Never null and always the same device here, so StorageDeviceManager never sees a cancel;
        /// XNA gives null when the player cancels the selector.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return device; }

        sealed class CompletedResult : IAsyncResult
        {
            WaitHandle handle;
            public CompletedResult(object state) { AsyncState = state; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return handle ??= new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}

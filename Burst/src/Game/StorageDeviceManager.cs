using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Burst.Game
{
    /// <summary>
    /// Handed to the storage events; a handler sets EventResponse to say whether to ask again.
    /// </summary>
    public class StorageDeviceEventArgs : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse { get; set; }
    }

    /// <summary>
    /// Chooses a storage device through the Guide's selector. PromptForDevice asks; the selector
    /// answers in a later Update, which sets Device. A canceled selector or a device that goes
    /// away raises an event whose response can make it ask again.
    /// </summary>
    public class StorageDeviceManager : GameComponent
    {
        private StorageDevice mDevice;
        private bool mIsPromptPending;
        private IAsyncResult mSelectorResult;

        public event EventHandler<StorageDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<StorageDeviceEventArgs> DeviceDisconnected;

        public StorageDeviceManager(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }

        public StorageDevice Device
        {
            get { return mDevice; }
        }

        public void PromptForDevice()
        {
            if (mSelectorResult == null)
                mIsPromptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (mDevice != null && !mDevice.IsConnected)
            {
                mDevice = null;
                Respond(DeviceDisconnected);
            }

            if (mIsPromptPending && !Guide.IsVisible)
            {
                mIsPromptPending = false;
                mSelectorResult = Guide.BeginShowStorageDeviceSelector(null, null);
            }
            else if (mSelectorResult != null && mSelectorResult.IsCompleted)
            {
                mDevice = Guide.EndShowStorageDeviceSelector(mSelectorResult);
                mSelectorResult = null;
                if (mDevice == null)
                    Respond(DeviceSelectorCanceled);
            }
        }

        private void Respond(EventHandler<StorageDeviceEventArgs> handler)
        {
            StorageDeviceEventArgs args = new StorageDeviceEventArgs();
            if (handler != null)
                handler(this, args);
            if (args.EventResponse != StorageDeviceSelectorEventResponse.None)
                PromptForDevice();
        }
    }
}

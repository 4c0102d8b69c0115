using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Burst.Game;

namespace ObneBex.Tests
{
    public class EngineTests
    {
        [Fact]
        public void InputManagerReportsAPressForOneFrameOnly()
        {
            InputState.Reset();
            TInputManager input = new TInputManager();
            InputState.Hold("Z", "Pad2.A");
            input.Update(1 / 60f);
            Assert.True(input.HasKeyPressed(Keys.Z));
            Assert.True(input.HasButtonPressed(PlayerIndex.Two, Buttons.A));
            Assert.False(input.HasButtonPressed(PlayerIndex.One, Buttons.A));
            Assert.Equal(1, input.GetConnectedGamePadCount());

            input.Update(1 / 60f);
            Assert.False(input.HasKeyPressed(Keys.Z));
            Assert.False(input.HasButtonPressed(PlayerIndex.Two, Buttons.A));

            InputState.Hold();
            input.Update(1 / 60f);
            Assert.True(input.HasKeyRelease(Keys.Z));
            Assert.True(input.HasButtonReleased(PlayerIndex.Two, Buttons.A));
            InputState.Reset();
        }

        [Fact]
        public void StorageDeviceManagerGivesADeviceSoonAfterThePrompt()
        {
            using (Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game())
            {
                StorageDeviceManager manager = new StorageDeviceManager(game);
                game.Components.Add(manager);
                Assert.Null(manager.Device);
                manager.PromptForDevice();
                game.Tick();
                game.Tick();
                Assert.NotNull(manager.Device);
                Assert.True(manager.Device.IsConnected);
            }
        }
    }
}

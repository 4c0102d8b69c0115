using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Burst.Graphics;

namespace ObneBex.Tests
{
    public class GraphicsTests
    {
        private static object Value(Effect effect, string name)
        {
            // The parameter's value sits in a private field, so it is read by reflection rather
            // than through a typed getter.
            return GameDriver.Field<object>(effect.Parameters[name], "<Value>k__BackingField");
        }

        [Fact]
        public void ParticlesCompareByValueEmitQueuedPointsAndRestoreTheDevice()
        {
            // Swapped fields give equal OR-ed hash codes.
            Assert.False(new TBillboardParticleBase(Vector3.One, Vector4.One, Vector3.Zero) ==
                new TBillboardParticleBase(Vector3.Zero, Vector4.One, Vector3.One));
            // Swapping the two colours must not make point particles compare equal either.
            Assert.False(new TPointParticleBase(Vector4.One, Vector4.Zero, 1f) == new TPointParticleBase(Vector4.Zero, Vector4.One, 1f));

            using (GameDriver driver = new GameDriver())
            {
                driver.Frames(1);
                GraphicsDevice device = driver.Game.GraphicsDevice;
                TPointParticleSystem system = new TPointParticleSystem(device, driver.Game.ContentManager, 100);
                TParticleEmitter emitter = new TParticleEmitter(Vector3.Zero);
                // The emitter is disabled but still has a queued point. After these updates the
                // system is expected to hold 10 particles from that point.
                emitter.IsEnabled = false;
                emitter.AddEmitPoint(Vector3.One);
                emitter.Update(1 / 60f);
                system.AddEmitter(emitter);
                system.Update(1 / 60f);
                Assert.Equal(10, system.CurrentParticle);

                // A blend mode is set before Draw and must be the same afterwards, so Draw puts
                // back the device state it changes.
                device.RenderState.SourceBlend = Blend.SourceAlpha;
                Matrix identity = Matrix.Identity;
                system.Draw(ref identity, ref identity);
                Assert.Equal(Blend.SourceAlpha, device.RenderState.SourceBlend);

                TBillboardSystem billboards = new TBillboardSystem(device, driver.Game.ContentManager);
                // Adds and removes one billboard so that the next AddBillboard can reuse its slot.
                billboards.RemoveBillboard(billboards.AddBillboard(Vector3.Zero, new Vector4(1, 0, 0, 0), Vector2.One));
                Vector4 normal = new Vector4(0, 1, 0, 0.5f);
                // The reused billboard must carry the new normal and rotation (0, 1, 0, 0.5), not
                // the removed one's (1, 0, 0, 0).
                Assert.Equal(normal, billboards.AddBillboard(Vector3.Zero, normal, Vector2.One).mNormalAndRotation);
            }
        }

        [Fact]
        public void BlurMaterialAndLightSetTheirEffectParameters()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Frames(1);
                TRenderManager render = driver.Game.RenderManager;
                TGaussianBlurPass blur = new TGaussianBlurPass(render);
                blur.Render();
                // After Render, the active effect's second sample offset is expected to point
                // along +Y with no X part.
                Vector2 offset = ((Vector2[])Value(blur.ActiveEffect, "sampleOffsets"))[1];
                Assert.True(offset.X == 0f && offset.Y > 0f);

                TMaterial material = new TMaterial("m", driver.Game.ContentManager, render,
                    driver.Game.ContentManager.Load<Effect>("Effect//PhongShade"));
                // A new material writes a specular factor of 1 into its effect.
                Assert.Equal((object)1f, Value(material.EffectInstance, "specularFactor"));
                material.SpecularFactor = 0.5f;
                // After the effect is swapped, the new effect must receive the 0.5 set before the
                // swap, and the cached light-depth parameter must be the new effect's own.
                material.EffectInstance = driver.Game.ContentManager.Load<Effect>("Effect//PhongShadeAlpha");
                Assert.Equal((object)0.5f, Value(material.EffectInstance, "specularFactor"));
                Assert.Same(material.EffectInstance.Parameters["lightDepthTexture"],
                    GameDriver.Field<EffectParameter>(material, "mLightDepthTextureParameter"));

                Vector3 sun = TRenderManager.sSunDirection;
                TRenderManager.sSunDirection = new Vector3(1, -1, 0);
                // The sun direction is static, so finally puts it back even if UpdateLight throws.
                // The light view built from (1, -1, 0) must have no NaN in it.
                try { render.UpdateLight(); } finally { TRenderManager.sSunDirection = sun; }
                Assert.False(float.IsNaN(render.LightView.M11));
            }
        }
    }
}

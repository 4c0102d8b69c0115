/*
 * Renders the scene into off-screen render targets and then shows the result as textured quads on
 * the back buffer. DrawScene can first draw a shadow depth map from an orthographic light aligned
 * with the sun, then draws the skybox and the active camera's entities into a scene target. In
 * split-screen mode, EndDrawScene joins the two half-height camera targets into the scene target.
 * PostDraw either copies the scene target to the screen or runs it through gray-scale, blur and
 * fake-bloom passes. All quad helpers share one vertex array, one color field and one BasicEffect,
 * so each call changes that state for the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Burst.Game;
using Burst.Scene;

namespace Burst.Graphics
{
    public class TRenderManager
    {
        /// <summary>
        /// Static lighting and clear values shared by every instance; DrawScene passes them to the
        /// effect manager on every call, and UpdateLight builds the shadow light from
        /// sSunDirection.
        /// </summary>
        public static Color      sClearColor     = new Color( 40, 40, 40 );
        public static Color      sAmbientColor   = new Color( new Vector3( 0.3f, 0.3f, 0.3f ) );
        public static Vector3    sSunDirection   = Vector3.Down;
        public static Color      sSunColor       = Color.White;
        
        private TBaseGame        mBaseGame;
        private TSceneManager    mSceneManager;
        private TEffectManager   mEffectManager;

        private GraphicsDevice   mDevice;
        private ContentManager   mContentManager;

        private VertexDeclaration              mQuadVertexDeclaration;
        /// <summary>
        /// Four corners whose positions are rewritten on every quad draw; only their texture
        /// coordinates stay fixed from the constructor.
        /// </summary>
        private VertexPositionColorTexture[]   mQuadVertices;
        /// <summary>
        /// Two triangles, 0-1-2 and 2-3-0, which together cover the rectangle formed by the four
        /// quad corners.
        /// </summary>
        private short[]                        mQuadIndexBuffer;
        private BasicEffect                    mQuadBasicEffect;

        private RenderTarget2D  mDepthTarget;
        private RenderTarget2D  mSceneTarget;
        /// <summary>
        /// Half-height targets used only after CreateSplitRenderTargets; while mSceneTarget1 is
        /// null, DrawScene renders into mSceneTarget.
        /// </summary>
        private RenderTarget2D  mSceneTarget1;
        private RenderTarget2D  mSceneTarget2;
        private RenderTarget2D  mRenderTarget1;
        /// <summary>
        /// Targets 2 and 3 are created lazily by the first PostDraw that runs with luminance
        /// enabled.
        /// </summary>
        private RenderTarget2D  mRenderTarget2;
        private RenderTarget2D  mRenderTarget3;

        private bool            mIsShadowEnabled;
        private RenderTarget2D  mLightDepthTarget;
        private DepthStencilBuffer mShadowStencilBuffer;
        /// <summary>
        /// Width and height in pixels of both the light depth target and its matching depth-stencil
        /// buffer.
        /// </summary>
        private int             mShadowMapSize = 512;
        private Matrix          mLightView;
        private Matrix          mLightProjection;
        private Vector3         mLightPosition;
        private float           mDistToCamera = 5f;
        private float           mLightDist    = 40f;
        private List< TEntity > mLightViewEntities = new List<TEntity>();
        private BoundingFrustum mLightFrustum = new BoundingFrustum( Matrix.Identity );

        /// <summary>
        /// Vertex color written into every quad corner; the textured overloads set it to white so
        /// the texture is not tinted.
        /// </summary>
        private Color mQuadColor = Color.Black;

        private List< TRenderPass > mPostPasses = new List<TRenderPass>();
        private TGaussianBlurPass   mGaussianBlurPass;
        private TGrayScalePass      mGrayScalePass;
        private TGaussianBlurPass   mBloomBlurPass;
        private TFakeBloomPass      mFakeBloomPass;
        private Effect              mDepthEffect;
        private Effect              mLightDepthEffect;

        private bool                mIsLuminanceEnabled;

        public TRenderManager( TBaseGame baseGame )
        {
            mBaseGame       = baseGame;
            mDevice         = baseGame.GraphicsDevice;
            mContentManager = baseGame.ContentManager;
            mSceneManager   = baseGame.SceneManager;
            mEffectManager  = baseGame.EffectManager;
            // Registers this instance with the effect manager before any drawing happens.
            mEffectManager.RenderManager = this;

            mQuadVertexDeclaration = new VertexDeclaration( mDevice, VertexPositionColorTexture.VertexElements );

            // Vertex positions start at zero and are filled in by DrawQuad; UVs map corner 0 to
            // the bottom-right and corner 2 to the top-left of the texture.
            mQuadVertices = new VertexPositionColorTexture[] {
                new VertexPositionColorTexture( Vector3.Zero, mQuadColor, new Vector2( 1, 1 ) ),
                new VertexPositionColorTexture( Vector3.Zero, mQuadColor, new Vector2( 0, 1 ) ),
                new VertexPositionColorTexture( Vector3.Zero, mQuadColor, new Vector2( 0, 0 ) ),
                new VertexPositionColorTexture( Vector3.Zero, mQuadColor, new Vector2( 1, 0 ) ),
            };

            mQuadIndexBuffer = new short[] { 0, 1, 2, 2, 3, 0 };

            mQuadBasicEffect = new BasicEffect( mDevice, null );
            mQuadBasicEffect.VertexColorEnabled = true;

            SurfaceFormat surface = mDevice.PresentationParameters.BackBufferFormat;
            // The depth target stores one float per pixel; the color target and scene target use
            // the back-buffer format, with fallback handled in CreateRenderTarget.
            mDepthTarget    = CreateRenderTarget( mDevice, 1, SurfaceFormat.Single );
            mRenderTarget1  = CreateRenderTarget( mDevice, 1, surface );
            mSceneTarget    = CreateRenderTarget( mDevice, 1, surface );

            mDepthEffect = mContentManager.Load< Effect >( @"Effect//DepthPass" );
            // The shadow map gets its own 512x512 depth buffer, because the device's default depth
            // buffer is sized for the back buffer.
            mLightDepthTarget = new RenderTarget2D( mDevice, mShadowMapSize, mShadowMapSize, 1, SurfaceFormat.Color );
            mShadowStencilBuffer = new DepthStencilBuffer( mDevice, mShadowMapSize, mShadowMapSize, DepthFormat.Depth24 );
            mLightDepthEffect = mContentManager.Load< Effect >( @"Effect//LightDepthPass" );

            mGaussianBlurPass = new TGaussianBlurPass( this );

            mGrayScalePass = new TGrayScalePass( this );
            mFakeBloomPass = new TFakeBloomPass( this );

            mBloomBlurPass = new TGaussianBlurPass( this );
            // The bloom blur is set up for half the scene target's size as it was at construction;
            // for example, a 1280x720 target gives 640x360.
            mBloomBlurPass.SetBlurParameters( mSceneTarget.Width / 2, mSceneTarget.Height / 2 );
        }

        public void Clear()
        {
            mDevice.Clear( sClearColor );
        }

        /// <summary>
        /// Draws one camera's view into the current scene target. When shadows are on, the light
        /// depth map is drawn first, because that step changes the render target and the depth
        /// buffer.
        /// </summary>
        public void DrawScene( float dt, TSkyBox skyBox )
        {
            if ( mIsShadowEnabled )
            {
                DrawLightDepth();
            }
            // Unbinds the light depth target, if one was bound, before a scene target is chosen.
            mDevice.SetRenderTarget( 0, null );

            // With split targets, camera ID 1 draws into the first half-height target and every
            // other ID draws into the second.
            if ( mSceneTarget1 == null )
                mDevice.SetRenderTarget( 0, mSceneTarget );
            else if ( mSceneManager.ActiveCameraID == 1 )
                mDevice.SetRenderTarget( 0, mSceneTarget1 );
            else
                mDevice.SetRenderTarget( 0, mSceneTarget2 );

            Clear();

            TCamera camera  = mSceneManager.ActiveCamera;

            Matrix view       = camera.View;
            Matrix projection = camera.Projection;

            // Render Skybox
            if ( skyBox != null ) {
                // The skybox is drawn before the shared parameters are bound and before any entity
                // is drawn.
                skyBox.Draw( view, projection );
            }

            mEffectManager.BindSharedParameters( view, projection, camera.Position, sAmbientColor, sSunDirection, sSunColor, camera.ActivePointLights );

            List< TEntity > entities = camera.EntitiesToRender;
            for ( int index = 0; index < entities.Count; index++ )
                entities[ index ].Draw( ref view, ref projection );

            // These run only after the entity loop, so every entity's Draw has happened before
            // materials are drawn and their world matrices are cleared.
            mBaseGame.MaterialManager.DrawAllMaterials();
            mBaseGame.MaterialManager.ClearWorldMatrices();
        }

        /// <summary>
        /// In split-screen mode, draws the first camera's target onto the upper half of
        /// mSceneTarget (clip y 0 to 1) and the second onto the lower half (y -1 to 0). Without
        /// split targets it does nothing.
        /// </summary>
        public void EndDrawScene()
        {
            if ( mSceneTarget1 != null )
            {
                {
                    mDevice.SetRenderTarget(0, mSceneTarget);
                }
                {
                    DrawQuad( new Vector2( -1, 0 ), Vector2.One, mSceneTarget1.GetTexture() );
                }
                {
                    DrawQuad( -Vector2.One, new Vector2( 1, 0 ), mSceneTarget2.GetTexture() );
                }
            }
        }

        /// <summary>
        /// Renders the active camera's entities into the single-float depth target, after clearing
        /// color to blue, depth to 1 and stencil to 1.
        /// </summary>
        public void DrawDepth()
        {
            mDevice.SetRenderTarget( 0, mDepthTarget );
            mDevice.Clear( ClearOptions.Target | ClearOptions.DepthBuffer, Color.Blue, 1, 1 );
            TCamera camera = mSceneManager.ActiveCamera;
            mDepthEffect.Parameters[ "view" ].SetValue( camera.View );
            mDepthEffect.Parameters[ "projection" ].SetValue( camera.Projection );
            mDepthEffect.Begin();
            {
                foreach ( var entity in camera.EntitiesToRender )
                    entity.Draw( mDevice, mDepthEffect );
            }
            mDepthEffect.End();
        }

        /// <summary>
        /// Renders every entity the active camera sees into the shadow map from the light's view.
        /// The device's own depth-stencil buffer is saved and restored around the draw, and the
        /// render target is left bound to the shadow map.
        /// </summary>
        public void DrawLightDepth()
        {
            DepthStencilBuffer existingDepthStencilBuffer = mDevice.DepthStencilBuffer;
            mDevice.DepthStencilBuffer                    = mShadowStencilBuffer;

            mDevice.SetRenderTarget( 0, mLightDepthTarget );
            // White is the clear value for shadow-map pixels that no geometry covers.
            mDevice.Clear( Color.White );

            // Recomputes mLightView and mLightProjection before they are combined below, so the
            // matrices match the current camera.
            UpdateLight(); 
            mLightDepthEffect.Parameters[ "ViewProjection" ].SetValue( mLightView * mLightProjection );
            mLightDepthEffect.Parameters[ "LightPosition" ].SetValue( mLightPosition );
            // With the default mLightDist of 40, the far plane distance is 80.
            mLightDepthEffect.Parameters[ "FarPlaneDist"  ].SetValue( mLightDist * 2 );
            mLightFrustum.Matrix = ( mLightView * mLightProjection );

            TCamera camera = mSceneManager.ActiveCamera;

            mLightDepthEffect.Begin();
            EffectPass pass = mLightDepthEffect.CurrentTechnique.Passes[ 0 ];
            pass.Begin();
            {
                foreach ( TEntity entity in camera.EntitiesToRender )
                {
                    TMeshEntity meshEntity = entity as TMeshEntity;

                    // Each entity is cast to TMeshEntity; its world matrix is its local transform
                    // times its parent node's world transform.
                    mLightDepthEffect.Parameters[ "World" ].SetValue( meshEntity.LocalTransform * meshEntity.ParentNode.WorldTransform );
                    // Needed because a parameter changed after pass.Begin; without it the new
                    // World matrix would not reach the shader.
                    mLightDepthEffect.CommitChanges();
                    TMaterial.Draw( mDevice, meshEntity.Model, mLightDepthEffect );
                }
            }
            pass.End();
            mLightDepthEffect.End();

            mLightViewEntities.Clear();

            mDevice.DepthStencilBuffer = existingDepthStencilBuffer;
        }

        public RenderTarget2D GetActiveLightDepthTarget()
        {
            return mLightDepthTarget;
        }

        /// <summary>
        /// Fits an orthographic light volume around a 45-degree, 0.5-to-60 frustum built from the
        /// active camera's view. The frustum's eight corners are moved into light space, an
        /// axis-aligned box is fitted around them, and the light is placed on the box's minimum-Z
        /// face. mLightPosition, by contrast, is simply mLightDist units back along the sun
        /// direction.
        /// </summary>
        public void UpdateLight()
        {
            Matrix cameraRotation = Matrix.CreateFromQuaternion( mSceneManager.ActiveCamera.Rotation );
                   cameraRotation = Matrix.Invert( cameraRotation );
            
            Vector3 frontMultiplyDist = cameraRotation.Forward * mDistToCamera;
                    frontMultiplyDist.Y = 0;
                    frontMultiplyDist += mSceneManager.ActiveCamera.Position;
                    frontMultiplyDist.Y = 0;

            mLightPosition      = - sSunDirection * mLightDist;
            Matrix lightRotation = Matrix.CreateLookAt( Vector3.Zero, sSunDirection, Vector3.Up );

            Matrix cameraProj = Matrix.CreatePerspectiveFieldOfView( MathHelper.ToRadians(45.0f), mSceneManager.ActiveCamera.AspectRatio, 0.5f, 60f );

            Matrix viewMatrix = mSceneManager.ActiveCamera.View;
                   // Moves the view matrix's translation by 5 units along that matrix's Forward
                   // row before the frustum is built.
                   viewMatrix.Translation -= viewMatrix.Forward * 5f;
                Matrix viewFrustumMatrix = viewMatrix * cameraProj;

                BoundingFrustum viewFrustum = new BoundingFrustum( viewFrustumMatrix );

                Vector3[] viewFrustumCorners = viewFrustum.GetCorners();

                for ( int i=0; i < viewFrustumCorners.Length; i++ )
                {
                    // Rotates each corner into the light's orientation so that the box fitted next
                    // lines up with the light direction.
                    viewFrustumCorners[i] = Vector3.Transform( viewFrustumCorners[i], lightRotation );
                }

                BoundingBox lightBox = BoundingBox.CreateFromPoints( viewFrustumCorners );            

                Vector3 boxSize = Vector3.Zero;
                boxSize.X = lightBox.Max.X - lightBox.Min.X;
                boxSize.Y = lightBox.Max.Y - lightBox.Min.Y;
                boxSize.Z = lightBox.Max.Z - lightBox.Min.Z;

                Vector3 halfBoxSize = boxSize * 0.5f;

                //The position of the light should be in the center of the back // pannel of the box. 
                Vector3 lightPosition = Vector3.Zero;
                lightPosition.X = lightBox.Min.X + halfBoxSize.X;
                lightPosition.Y = lightBox.Min.Y + halfBoxSize.Y;
                lightPosition.Z = lightBox.Min.Z;

                //We need the position back in world coordinates so we transform  //the light position by the inverse of the lights parralelogramorientation matrix
                lightPosition = Vector3.Transform(lightPosition, Matrix.Invert(lightRotation));
                lightPosition.X += sSunDirection.X;
                lightPosition.Y += sSunDirection.Y;
                lightPosition.Z += sSunDirection.Z;

                // lightPosition is now one step along the sun direction from the back panel, so the
                // light looks from the panel towards it.
                mLightView  = Matrix.CreateLookAt( lightPosition - sSunDirection, lightPosition, Vector3.Up );
                // The depth range runs from -Z to +Z of the box, so geometry on either side of the
                // eye plane is included. For example, a 20x10x30 box gives a 20-wide, 10-tall
                // volume covering depths -30 to 30.
                mLightProjection = Matrix.CreateOrthographic(boxSize.X, boxSize.Y, -boxSize.Z, boxSize.Z);
        }

        /// <summary>
        /// Presents mSceneTarget on the back buffer. With luminance on, the scene goes gray-scale
        /// into target 1, target 1 is blurred into target 2, and the scene and the blur are
        /// combined into target 3, which is then drawn full-screen.
        /// </summary>
        public void PostDraw( float dt )
        {
            if ( mIsLuminanceEnabled )
            {
                if ( mRenderTarget2 == null )
                {
                    mRenderTarget2 = CreateRenderTarget( mDevice, 1, SurfaceFormat.Color );
                    mRenderTarget3 = CreateRenderTarget( mDevice, 1, SurfaceFormat.Color );
                }

                mDevice.SetRenderTarget( 0, mRenderTarget1 );
                mGrayScalePass.SrcTexture = mSceneTarget.GetTexture();
                mGrayScalePass.Render();

                mDevice.SetRenderTarget( 0, mRenderTarget2 );
                mBloomBlurPass.SrcTexture = mRenderTarget1.GetTexture();
                mBloomBlurPass.Render();

                mDevice.SetRenderTarget( 0, mRenderTarget3 );
                mFakeBloomPass.SrcTexture = mSceneTarget.GetTexture();
                mFakeBloomPass.SrcTexture2 = mRenderTarget2.GetTexture();
                mFakeBloomPass.Render();

                mDevice.SetRenderTarget( 0, null );
                DrawFullScreenQuad( mRenderTarget3.GetTexture() );
            }
            else
            {
                mDevice.SetRenderTarget( 0, null );

                Texture2D sceneTexture = mSceneTarget.GetTexture();
                // A scene target shorter than the viewport is drawn at its real height, aligned to
                // the top. For example, a 360-pixel texture in a 720-pixel viewport gives 0.5,
                // then -(0.5*2-1) = 0, so the quad spans clip y 0 to 1.
                if ( sceneTexture.Height != mBaseGame.Viewport.Height )
                {
                    float yValue = (float)sceneTexture.Height / (float)mBaseGame.Viewport.Height;
                          yValue = -( yValue * 2 - 1 );
                    DrawQuad( new Vector2( -1, yValue ), Vector2.One, mSceneTarget.GetTexture() );
                }
                else
                    DrawFullScreenQuad( sceneTexture );
            }
        }

        /// <summary>
        /// Uses whatever texture, texturing flag and color the previous quad call left behind.
        /// </summary>
        public void DrawFullScreenQuad()
        {
            DrawQuad( -Vector2.One, Vector2.One );
        }

        public void DrawFullScreenQuad( Color color )
        {
            mQuadColor = color;
            mQuadBasicEffect.Texture        = null;
            mQuadBasicEffect.TextureEnabled = false;
            DrawQuad( -Vector2.One, Vector2.One );
        }

        public void DrawFullScreenQuad( Texture2D texture )
        {
            mQuadColor = Color.White;
            mQuadBasicEffect.Texture        = texture;
            mQuadBasicEffect.TextureEnabled = true;
            DrawQuad( -Vector2.One, Vector2.One );
            // Only the texture reference is dropped; TextureEnabled stays on until a color
            // overload turns it off.
            mQuadBasicEffect.Texture        = null;
        }
        
        /// <summary>
        /// Draws a rectangle given in clip-space coordinates (-1 to 1 on both axes) through the
        /// shared BasicEffect, with z left at zero. The viewport is reset to the game's viewport on
        /// every call.
        /// </summary>
        public void DrawQuad( Vector2 bottomLeft, Vector2 topRight )
        {
            mDevice.Viewport = mBaseGame.Viewport;
            mDevice.VertexDeclaration = mQuadVertexDeclaration;

            // Corner 0 is bottom-right, 1 is bottom-left, 2 is top-left and 3 is top-right,
            // matching the fixed UVs set in the constructor.
            mQuadVertices[0].Position.X = topRight.X;
            mQuadVertices[0].Position.Y = bottomLeft.Y;
            mQuadVertices[0].Color      = mQuadColor;

            mQuadVertices[1].Position.X = bottomLeft.X;
            mQuadVertices[1].Position.Y = bottomLeft.Y;
            mQuadVertices[1].Color      = mQuadColor;

            mQuadVertices[2].Position.X = bottomLeft.X;
            mQuadVertices[2].Position.Y = topRight.Y;
            mQuadVertices[2].Color      = mQuadColor;

            mQuadVertices[3].Position.X = topRight.X;
            mQuadVertices[3].Position.Y = topRight.Y;
            mQuadVertices[3].Color      = mQuadColor;

            mQuadBasicEffect.Begin();
            mQuadBasicEffect.CurrentTechnique.Passes[0].Begin();
            {
                mDevice.DrawUserIndexedPrimitives( PrimitiveType.TriangleList, mQuadVertices, 0, 4, mQuadIndexBuffer, 0, 2 );
            }
            mQuadBasicEffect.CurrentTechnique.Passes[0].End();
            mQuadBasicEffect.End();
        }

        public void DrawQuad( Vector2 bottomLeft, Vector2 topRight, Texture2D texture )
        {
            mQuadBasicEffect.Texture        = texture;
            mQuadBasicEffect.TextureEnabled = true;
            mQuadColor = Color.White;
            DrawQuad( bottomLeft, topRight );
            mQuadBasicEffect.Texture = null;
        }

        public void DrawQuad( Vector2 bottomLeft, Vector2 topRight, Color color )
        {
            mQuadColor = color;
            mQuadBasicEffect.Texture        = null;
            mQuadBasicEffect.TextureEnabled = false;
            DrawQuad( bottomLeft, topRight );
        }
        
        /// <summary>
        /// Same corner layout as DrawQuad, but it begins no effect or pass, so the caller must
        /// already have one active for the draw to be shaded.
        /// </summary>
        public void DrawQuadNoEffect( Vector2 bottomLeft, Vector2 topRight )
        {
            mDevice.Viewport = mBaseGame.Viewport;
            mDevice.VertexDeclaration = mQuadVertexDeclaration;

            mQuadVertices[0].Position.X = topRight.X;
            mQuadVertices[0].Position.Y = bottomLeft.Y;
            mQuadVertices[0].Color      = mQuadColor;

            mQuadVertices[1].Position.X = bottomLeft.X;
            mQuadVertices[1].Position.Y = bottomLeft.Y;
            mQuadVertices[1].Color      = mQuadColor;

            mQuadVertices[2].Position.X = bottomLeft.X;
            mQuadVertices[2].Position.Y = topRight.Y;
            mQuadVertices[2].Color      = mQuadColor;

            mQuadVertices[3].Position.X = topRight.X;
            mQuadVertices[3].Position.Y = topRight.Y;
            mQuadVertices[3].Color      = mQuadColor;
            mDevice.DrawUserIndexedPrimitives( PrimitiveType.TriangleList, mQuadVertices, 0, 4, mQuadIndexBuffer, 0, 2 );
        }

        /// <summary>
        /// Gives the pass a reference to this manager and appends it to the post-pass list.
        /// </summary>
        public void AddPostRenderPass( TRenderPass pass )
        {
            pass.RenderManager = this;
            mPostPasses.Add( pass );
        }

        /// <summary>
        /// Creates two targets at full back-buffer width and half its height; from then on
        /// DrawScene picks between them by camera ID. For example, a 1280x720 back buffer gives two
        /// 1280x360 targets.
        /// </summary>
        public void CreateSplitRenderTargets()
        {
            int width  = mDevice.PresentationParameters.BackBufferWidth;
            int height = mDevice.PresentationParameters.BackBufferHeight / 2;
            SurfaceFormat surface = mDevice.PresentationParameters.BackBufferFormat;
            mSceneTarget1 = new RenderTarget2D( mDevice, width, height, 1, surface );
            mSceneTarget2 = new RenderTarget2D( mDevice, width, height, 1, surface );
        }

        /// <summary>
        /// Replaces the scene target with one of the given size. A height that differs from the
        /// viewport makes PostDraw's non-luminance branch draw a partial-height quad.
        /// </summary>
        public void ResizeSceneTarget( int width, int height )
        {
            SurfaceFormat surface = mDevice.PresentationParameters.BackBufferFormat;
            mSceneTarget.Dispose();
            mSceneTarget  = new RenderTarget2D( mDevice, width, height, 1, surface );
        }

        /// <summary>
        /// Makes a back-buffer-sized target with the back buffer's multisampling. If the default
        /// adapter cannot render to the requested format at the current display format, it switches
        /// to the device's display-mode format.
        /// </summary>
        public static RenderTarget2D CreateRenderTarget( GraphicsDevice device, int numberLevels, SurfaceFormat surface )
        {
            if ( !GraphicsAdapter.DefaultAdapter.CheckDeviceFormat( DeviceType.Hardware,
                                                                    GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format,
                                                                    TextureUsage.None, QueryUsages.None,
                                                                    ResourceType.RenderTarget, surface ) )
            {
                surface = device.DisplayMode.Format;
            }
            return new RenderTarget2D(
                device,
                device.PresentationParameters.BackBufferWidth,
                device.PresentationParameters.BackBufferHeight,
                numberLevels,
                surface,
                device.PresentationParameters.MultiSampleType,
                device.PresentationParameters.MultiSampleQuality
                );
        }

        /// <summary>
        /// Sets the flag that PostDraw reads; the extra luminance targets are created only on the
        /// next PostDraw.
        /// </summary>
        public void EnableLuminance()
        {
            mIsLuminanceEnabled = true;
        }

        public void EnableLuminance( bool flag )
        {

        }

        public GraphicsDevice GraphicsDevice
        {
            get { return mDevice; }
        }

        public ContentManager Content
        {
            get { return mContentManager; }
        }

        public RenderTarget2D SceneTarget
        {
            get { return mSceneTarget; }
        }

        public RenderTarget2D LightDepthTarget
        {
            get { return mLightDepthTarget; }
        }

        public Matrix LightView
        {
            get { return mLightView; }
        }

        public Matrix LightProjection
        {
            get { return mLightProjection; }
        }

        public Vector3 LightPosition
        {
            get { return mLightPosition; }
        }

        /// <summary>
        /// Controls how far back along the sun direction mLightPosition is placed and the
        /// FarPlaneDist given to the light depth effect, which is twice this value.
        /// </summary>
        public float LightDist
        {
            get { return mLightDist; }
            set{ mLightDist = value; }
        }

        public float DistToCamera
        {
            get { return mDistToCamera; }
            set { mDistToCamera = value; }
        }

        public bool IsShadowEnabled
        {
            get { return mIsShadowEnabled; }
            set { mIsShadowEnabled = value; }
        }

        public bool IsLuminanceEnabled
        {
            get { return mIsLuminanceEnabled; }
            set { mIsLuminanceEnabled = value; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Dialogs;
using EvraRen.UI.Base.Services;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvasBase;
using ColorScale = EvraRen.Domain.DataTypes.ColorScale;

namespace EvraRen.UI.Base {
    /// <summary>
    /// Provides access to pre-loaded OpenGL textures.
    /// </summary>
    public static class OpenGLCanvasHelper {
        static readonly string _pseudoColorsTextureLabel = "Pseudo Colors";
        static readonly string _colorScaleTextureLabel = "Color Scale";
        static readonly string _circularColorScaleTextureLabel = "Circular Color Scale";
        static readonly string _logoTextureLabel = "Logo";

        /// <summary>
        /// Obtains the texture mapping pseudo colors. It should not usually be cached.
        /// </summary>
        /// <returns></returns>
        public static CountedRef<ManagedTexture> GetPseudoColorsTexture() {
            // The logo and pseudo-color textures are created once per label and reused from the
            // resource manager until it drops them.
            CountedRef<ManagedTexture> texture = GLResourceManager.Instance.FindTexture(_pseudoColorsTextureLabel);
            if (texture == null) {
                bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;
                // The image comes from a resource bitmap, so the width argument is zero and the
                // size is taken from the image.
                texture = GLResourceManager.Instance.CreateOrUpdateTexture(null, _pseudoColorsTextureLabel, Properties.UIBaseResources.scale, 0, true, true, immutableStorageOverride: doNotUseImmutableTextureStorage);
            }
            return texture;
        }

        /// <summary>
        /// Each entry of the color scale is one 32-bit color, so the upload holds four bytes per
        /// entry and its width equals colorScale.Length.
        /// </summary>
        public static CountedRef<ManagedTexture> GetColorScaleTexture(uint[] colorScale) {
            bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;
            CountedRef<ManagedTexture> texture = GLResourceManager.Instance.FindTexture(_colorScaleTextureLabel);
            // always recreate the color scale texture because it depends on possitional parameters for color circle
            texture = GLResourceManager.Instance.CreateOrUpdateTexture(texture, _colorScaleTextureLabel,
                colorScale.SelectMany(BitConverter.GetBytes).ToArray(), colorScale.Length, true, true, immutableStorageOverride: doNotUseImmutableTextureStorage);
            return texture;
        }

        /// <summary>
        /// This works like GetColorScaleTexture but under its own label, so the linear and circular
        /// scales never overwrite each other.
        /// </summary>
        public static CountedRef<ManagedTexture> GetCircularColorScaleTexture(uint[] circularColorScale) {
            bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;
            CountedRef<ManagedTexture> texture = GLResourceManager.Instance.FindTexture(_circularColorScaleTextureLabel);
            // always recreate the color scale texture because it depends on possitional parameters for color circle
            texture = GLResourceManager.Instance.CreateOrUpdateTexture(texture, _circularColorScaleTextureLabel,
                circularColorScale.SelectMany(BitConverter.GetBytes).ToArray(), circularColorScale.Length, true, true, immutableStorageOverride: doNotUseImmutableTextureStorage);
            return texture;
        }

        /// <summary>
        /// Obtains the texture containing application logo (or page header).
        /// </summary>
        /// <returns></returns>
        public static CountedRef<ManagedTexture> GetLogoTexture() {
            CountedRef<ManagedTexture> texture = GLResourceManager.Instance.FindTexture(_logoTextureLabel);
            if (texture == null) {
                // The bitmap is disposed once it has been uploaded, so the texture must not depend
                // on the managed image afterwards.
                using (var logoImage = new System.Drawing.Bitmap(RegistrationManager.Instance.CurrentMapper.LargeLogo)) {
                    bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;
                    texture = GLResourceManager.Instance.CreateOrUpdateTexture(null, _logoTextureLabel, logoImage, 0, immutableStorageOverride: doNotUseImmutableTextureStorage);
                }
            }
            return texture;
        }

        static readonly object _frameTextureLock = new object();
        /// <summary>
        /// Textures are keyed by the frame object itself, so two distinct frames holding equal data
        /// still get separate textures.
        /// </summary>
        static readonly Dictionary<CameraFrameData, CountedRef<ManagedTexture>> _frameTextures = new Dictionary<CameraFrameData, CountedRef<ManagedTexture>>();
        /// <summary>
        /// This ensures the handler that clears the cache when the last rendering context is
        /// destroyed is attached only once.
        /// </summary>
        private static bool _init = false;
        /// <summary>
        /// Returnes already uploaded texture or uploads and returns the new one (only if it has valid bitmap/data loaded).
        /// When texture is uploaded it is not ref-counted, so it does not prevent from the GL context destruction.
        /// Be sure to recreate it when new GL context is created.
        /// </summary>
        /// <param name="cameraFrameData">Frame data wrapping image</param>
        /// <param name="oldTexture"></param>
        /// <returns>uploaded texture or null (when bitmap is null) if frame data didn't take image out of frame grabber</returns>
        public static CountedRef<ManagedTexture> GetOrUpdateTexture(this CameraFrameData cameraFrameData, CountedRef<ManagedTexture> oldTexture) {
            if (cameraFrameData == null || cameraFrameData.Data == null)
                return null;

            bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;

            CountedRef<ManagedTexture> texture;
            // The subpixel setting is read on every call, so toggling it rebuilds cached textures
            // the next time they are requested.
            bool subpixelModeEnabled = SettingsLocator.Instance.GetSettings<PresentationSettings>().MetrologyToolParameters.SubpixelModeEnabled;
            lock (_frameTextureLock) {
                // The lookup, the replacement and the event wiring all happen under one lock, so
                // the dictionary and the Disposing subscriptions stay in step.
                _frameTextures.TryGetValue(cameraFrameData, out texture);

                // check if new interpolation is enabled
                // we need to recreate the texture to get new filter type, texture cannot be changed after immutable texture is created
                // also if not create new interpolation needs new texture
                // interpolation should not be changed anymore, it is for debugging
                if (texture != null && texture.Value.InterpolationEnabled == subpixelModeEnabled) {
                    return texture;
                }
                // load GL texture on atomic frame data object
                texture = GLResourceManager.Instance.CreateOrUpdateTexture(oldTexture, null, cameraFrameData.BestData,
                    0, cameraFrameData.Width, cameraFrameData.Height, cameraFrameData.IsBestDataRGB,
                    interpolationEnabled: subpixelModeEnabled, immutableStorageOverride: doNotUseImmutableTextureStorage);
                // The slot is freed both when this frame already has an entry and when the texture
                // just returned by the manager is already cached under another frame. Either way,
                // the dictionary holds no duplicate key and no duplicate texture.
                var toBeRemoved = _frameTextures.Where(item => item.Key == cameraFrameData || item.Value == texture).ToList();
                // The two matches may sit under different frames, so every matching entry is
                // removed.
                foreach (var removed in toBeRemoved) {
                    removed.Key.Disposing -= cameraFrameData_Disposing;
                    // The displaced entry is disposed before the new one is added, which releases
                    // the reference the cache held on it.
                    removed.Value.Dispose();
                    _frameTextures.Remove(removed.Key);
                }
                _frameTextures.Add(cameraFrameData, texture);
                // The texture is released when the frame is disposed, which keeps textures from
                // outliving their frames.
                cameraFrameData.Disposing += cameraFrameData_Disposing;

                if (!_init) {
                    ManagedRenderingContext.DestroyingLastActiveRC += ManagedRenderingContext_DestroyingLastActiveRC;
                    _init = true;
                }
                return texture;
            }
        }

        /// <summary>
        /// This variant bypasses the cache and the event wiring, so the caller owns the returned
        /// texture and must dispose it.
        /// </summary>
        public static CountedRef<ManagedTexture> GetOrUpdateStandaloneTexture(this CameraFrameData cameraFrameData, CountedRef<ManagedTexture> oldTexture) {
            if (cameraFrameData == null || cameraFrameData.Data == null)
                return null;

            bool doNotUseImmutableTextureStorage = SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.DoNotUseImmutableTextureStorage;
            bool subpixelModeEnabled = SettingsLocator.Instance.GetSettings<PresentationSettings>().MetrologyToolParameters.SubpixelModeEnabled;

            CountedRef<ManagedTexture> texture = GLResourceManager.Instance.CreateOrUpdateTexture(oldTexture, null, cameraFrameData.BestData,
                    0, cameraFrameData.Width, cameraFrameData.Height, cameraFrameData.IsBestDataRGB,
                    interpolationEnabled: subpixelModeEnabled,
                    immutableStorageOverride: doNotUseImmutableTextureStorage);
            return texture;
        }

        static void cameraFrameData_Disposing(object sender, EventArgs e) {
            var cameraFrameData = (CameraFrameData)sender;
            lock (_frameTextureLock) {
                CountedRef<ManagedTexture> texture;
                // The frame may already have been removed by a context teardown or a replacement,
                // so a missing entry is not an error.
                if (!_frameTextures.TryGetValue(cameraFrameData, out texture))
                    return;
                cameraFrameData.Disposing -= cameraFrameData_Disposing;
                texture.Dispose();
                _frameTextures.Remove(cameraFrameData); // should be already done when DC was deleted
            }
        }

        /// <summary>
        /// All cached textures belong to the context that is being destroyed, so every one is
        /// released and unhooked before the cache is emptied.
        /// </summary>
        static void ManagedRenderingContext_DestroyingLastActiveRC(object sender, EventArgs e) {
            lock (_frameTextureLock) {
                foreach (KeyValuePair<CameraFrameData, CountedRef<ManagedTexture>> pair in _frameTextures) {
                    pair.Key.Disposing -= cameraFrameData_Disposing;
                    pair.Value.Dispose();
                }
                _frameTextures.Clear();
            }
        }
    }
}

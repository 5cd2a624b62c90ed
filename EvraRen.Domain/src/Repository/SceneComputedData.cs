/*
 * Holds one scene's per-image tracking results together with its combined real-space result, and
 * rejects null for either.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Repository
{
    /// <summary>
    /// Contains the computed data for a scene.
    /// </summary>
    [ImmutableObject(true)]
    public class SceneComputedData
    {
        public SceneComputedData(IReadOnlyList<ImageTrackedData> imageData, RealTrackedData sceneData)
        {
            if (imageData == null)
                throw new ArgumentNullException("imageData");
            // The cast to object forces a reference null test, bypassing any == overload
            // RealTrackedData may define.
            if ((object)sceneData == null)
                throw new ArgumentNullException("sceneData");

            // The list is kept as passed, not copied.
            this.ImageData = imageData;
            this.SceneData = sceneData;
        }

        public IReadOnlyList<ImageTrackedData> ImageData { get; private set; }

        public RealTrackedData SceneData { get; private set; }
    }
}

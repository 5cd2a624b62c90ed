/*
 * Camera Link settings: a camera configuration file path plus a list of COM parameters, with deep
 * cloning and value equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Cameras
{
    public class CameraLinkParameters : ICloneable
    {
        public CameraLinkParameters()
        {
            CameraConfigFile = string.Empty;
            CLComParameters = new List<ComDataParameters>();
        }

        [LocalizedDisplayName("cameraConfigFile")]
        [LocalizedDescription("cameraConfigFileDesc")]
        public string CameraConfigFile { get; set; }

        [LocalizedDisplayName("cameraLinkComParameters")]
        [LocalizedDescription("cameraLinkComParametersDesc")]
        public List<ComDataParameters> CLComParameters { get; set; }

        public object Clone()
        {
            CameraLinkParameters clone = new CameraLinkParameters {CameraConfigFile = CameraConfigFile};
            // Each list item is cloned, so editing the clone's list or its items leaves this
            // instance unchanged.
            CLComParameters.ForEach(item => clone.CLComParameters.Add((ComDataParameters)item.Clone()));

            return clone;
        }

        public override bool Equals(object obj)
        {
            CameraLinkParameters cclObj = obj as CameraLinkParameters;

            if (cclObj == null)
                return false;

            // The list comparison is order-sensitive and uses each item's own Equals.
            return (CameraConfigFile.Equals(cclObj.CameraConfigFile)) && CLComParameters.SequenceEqual(cclObj.CLComParameters);
        }

        public override int GetHashCode()
        {
            // The hash uses only the file and the list length, so objects that compare equal
            // always get the same hash.
            return CameraConfigFile.GetHashCode() ^ CLComParameters.Count.GetHashCode();
        }

        public override string ToString()
        {
            return "";
        }
    }
}

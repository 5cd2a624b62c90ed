/*
 * Holds sync box settings: the connection parameters, which a property grid shows as an expandable
 * sub-object with editable members, and a maximum camera frame rate that Browsable(false) hides
 * from the grid.
 */
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;
using System.ComponentModel;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class SyncBoxParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Creating ConnectionParameters here means a new instance never starts with null
        /// connection settings, but the public setter can still replace the object.
        /// </summary>
        public SyncBoxParameters()
        {
            ConnectionParameters = new ComDataParameters();
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "connectionParams")]
        [LocalizedDescription(ResourceType.DataTypes, "connectionParamsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ComDataParameters ConnectionParameters { get; set; }

        [Browsable(false)]
        public double MaxCameraFps { get; set; }
    }
}

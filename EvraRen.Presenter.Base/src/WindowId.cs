using System;
using System.ComponentModel;

using System.Linq;
using EvraRen.Domain.DataTypes;

namespace EvraRen.Presenter.Base
{
    [ImmutableObject(true)]
    public sealed class WindowId : IEquatable<WindowId>
    {
        private string ConcreteTypeName
        {
            // Uses simple names without namespaces, so same-named interfaces from different
            // namespaces compare equal. For example, IFoo<IBar> gives "IFoo`1" + "IBar" =
            // "IFoo`1IBar".
            get { return ViewType.Name + String.Join("", ViewType.GetGenericArguments().Select( arg => arg.Name )); }
        }

        public const int NoSceneGroupId = -1;

        public static WindowId CreateDefaultByType<ViewT>()
        {
            // Camera slot and scene group both get NoSceneGroupId, so all default ids of one view
            // type are equal to each other.
            return new WindowId( typeof(ViewT), NoSceneGroupId, 0, SceneGroupConfigType.Null, NoSceneGroupId );
        }

        public WindowId( Type viewType, int camStorageIndex, int cameraCount, SceneGroupConfigType sceneType, int sceneIndex )
        {
            // Only interfaces deriving from IWindowView are accepted, so ViewType is always such
            // an interface.
            if ( !viewType.IsInterface || !typeof(IWindowView).IsAssignableFrom(viewType) )
            {
                throw new ApplicationException( "Specified view type must be an interface derived from IWindowView." );
            }

            ViewType          = viewType;
            CamStorageIndex   = camStorageIndex;
            CameraCount       = cameraCount;
            SceneType         = sceneType;
            SceneGroupIndex       = sceneIndex;

        }

        public int CameraCount { get; private set; }
        public SceneGroupConfigType SceneType { get; private set; }

        public bool EqualsTotally(WindowId other)
        {
            if (!Equals(other))
            {
                return false;
            }

            // Equals has already rejected null, so other is non-null here.
            return ( SceneType == other.SceneType ) && ( CameraCount == other.CameraCount );
        }

        /// <summary>
        /// Return true if the instance is measured being equal to the specified object.
        /// This tests if two WindowIds refer to the same Winodw ( or DisplayArea in monitor x)
        /// </summary>
        /// <param name="other">The <see cref="WindowId"/> insance to evaluate</param>
        /// <returns>True if the instances are ostensibly equal – because they refer to the same camera</returns>
        /// This is 'single camera' semantics.  To tell if they are relatively the same, use <see cref="EqualsTotally"/>.

        public bool Equals(WindowId other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the cheapest-to-skip fields in order and returns false on the first
            // mismatch.
            var concreteTypeNameSame  = ConcreteTypeName.Equals( other.ConcreteTypeName );

            if (concreteTypeNameSame)
            {
                var camIndexSame = CamStorageIndex.Equals(other.CamStorageIndex);
                if (camIndexSame  )
                {
                    var sceneGroupIndexSame = SceneGroupIndex.Equals(other.SceneGroupIndex);
                    return sceneGroupIndexSame;
                }
            }
            return false;
        }

        /// <summary>
        /// Return true if the instance is measured being equal to the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="WindowId"/> instance to evaluate</param>
        /// <returns>True if the instances are ostensibly equal</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as WindowId);
        }

        /// <summary>
        /// Return a hash code that correlates with <see cref="Equals(System.Object)"/>
        /// </summary>
        /// <returns>The signed value of the hash code for the instance</returns>
        public override int GetHashCode()
        {
            // Hashes exactly the three fields Equals compares, so equal ids always hash alike. Ids
            // that differ only in SceneType or CameraCount share a hash. The arithmetic wraps on
            // overflow in the default unchecked context.
            return 
                ( ( ( 17 * 23 + ConcreteTypeName.GetHashCode() ) * 23 + CamStorageIndex.GetHashCode() ) * 23 
                + SceneGroupIndex.GetHashCode() );
        }

        /// <summary>
        /// Return true if both parameters are measured being equal to each other as determined by a call to <see cref="Equals(WindowId)"/>
        /// </summary>
        public static bool operator ==(WindowId a, WindowId b)
        {
            // Checked first so Equals is never called on a null left operand; two nulls count as
            // equal.
            if (ReferenceEquals(a, null))
            {
                return (ReferenceEquals(b, null));
            }
            else
            {
                return (a.Equals(b));
            }
        }

        /// <summary>
        /// Return true if both parameters are measured being not equal to each other as determined by a call to <see cref="Equals(WindowId)"/>
        /// </summary>
        public static bool operator !=(WindowId a, WindowId b)
        {
            return !(a == b);
        }

        public Type ViewType { get; private set; }

        public int CamStorageIndex { get;  private set; }

        public int SceneGroupIndex { get; private set; }

        #region Overrides of Object

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="WindowId"/>.
        /// </summary>
        /// <remarks>
        /// This method is a super-set of the <see cref="Equals(EvraRen.Presenter.Base.WindowId)"/> method. 
        /// The method returns the concrete type name of the instance together with the scene group index, 
        /// the scene type and the camera storage index.
        /// </remarks>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="WindowId"/>.</returns>
        public override string ToString()
        {
            // CameraCount is not shown, so ids that differ only in camera count print alike.
            return ConcreteTypeName + " Scene(" + SceneGroupIndex + "/" + SceneType + ") CamIdx(" + CamStorageIndex + ")";
        }

        #endregion Overrides of Object
    }
}

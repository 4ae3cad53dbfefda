using UnityEngine;

namespace Vellatix {
    /// <summary>
    /// Projections for working in a plane, such as a top-down XZ map or screen XY.
    /// </summary>
    public static class Vector3Utils {
        /// <summary>
        /// Converts a Vector3 to a Vector2 by omitting the z value.
        /// </summary>
        public static Vector2 GetXY( this Vector3 v ) {
            return new Vector2( v.x, v.y );
        }

        /// <summary>
        /// Converts a Vector3 to a Vector2 by omitting the y value and replacing it with z.
        /// </summary>
        public static Vector2 GetXZ( this Vector3 v ) {
            return new Vector2( v.x, v.z );
        }
    }
}

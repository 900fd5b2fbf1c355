/*
 * Vector helpers that replace one component of a Vector3 by rebuilding it through CreateVector,
 * measure signed or half-cone angles, and rotate a point about a pivot.
 */
using UnityEngine;

/// <summary>
/// Same utils to work with vectors
/// </summary>
public static class VectorUtils
{
    public static void SetX(ref Vector3 vRef, float fValue)
    {
        vRef = CreateVector( fValue, vRef.y, vRef.z );
    }
    
    public static void SetY( ref this Vector3 vRef, float fValue)
    {
        vRef = CreateVector( vRef.x, fValue, vRef.z );
    }
    
    public static void SetZ( ref this Vector3 vRef, float fValue)
    {
        vRef = CreateVector( vRef.x, vRef.y, fValue );
    }
    
    static Vector3 CreateVector( float fX, float fY, float fZ )
    {
        return new Vector3( fX, fY, fZ );
    }

	/// <summary>
	/// Vector3.Angle gives 0 to 180 degrees, and the sign comes from the side of Cross(up, old):
	/// for example, up (0,1,0), old (0,0,1) and new (1,0,0) give +90.
	/// </summary>
	public static float Angle( Vector3 v3OldDir, Vector3 v3Up, Vector3 v3NewDir )
	{
		Vector3 v3CrossVector = Vector3.Cross(v3Up, v3OldDir);
		
		float fAngleDiff = Vector3.Angle( v3NewDir, v3OldDir );
		float fSign = ( Vector3.Dot( v3NewDir, v3CrossVector) > 0.0f ) ? 1.0f : -1.0f;
		return fSign * fAngleDiff;
	}

	public static bool IsAngleWithinThreshold( Vector3 v3Dir1, Vector3 v3Dir2, int iAngleThreshold )
	{
		float fAngle = Vector3.Angle( v3Dir1, v3Dir2 );
		// The threshold is treated as the full cone width, and integer division halves it, so 45
		// becomes 22.
		return fAngle <= iAngleThreshold / 2;
	}

	public static Vector3 RotatePointAroundPivot( Vector3 vPoint, Vector3 vPivot, Quaternion qRotation )
	{
		Vector3 v3Dir = vPoint - vPivot;
		v3Dir = qRotation * v3Dir;
		vPoint = v3Dir + vPivot;
		
		return vPoint;
	}
}

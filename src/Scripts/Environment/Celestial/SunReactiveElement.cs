/*
 * Base for objects that react to the sun beam: HitBySun receives the world hit point on each frame
 * the beam ends on the object, and when CanManipulateCollider returns false the beam does not
 * re-enable the object's collider.
 */
using UnityEngine;
using LantaRa.InputSystem;

public class SunReactiveElement : GameComponent
{
	protected const string mk_sLightOnSound = "sfx_objects_lightswitch_yellow";
    protected const string mk_sLightOffSound = "sfx_objects_lightswitch_blue";

	protected Sun m_oSun;

	protected override void Start()
	{
		base.Start();

		m_oSun = FindObjectOfType< Sun >();

		if ( m_oSun == null )
		{
            Debug.LogError("There's no sun in scene!");
		}
	}

    public virtual void HitBySun( Vector3 vHitPoint )
    {
    }

    public virtual bool CanManipulateCollider( )
    {
        return true;
    }
}

/*
 * Base for water pools, exposing a read-only active flag.
 */
using UnityEngine;

public class GFWaterBase : GameComponent
{
	protected bool m_bActive = true;

	public bool IsActive { get { return m_bActive; } }
}

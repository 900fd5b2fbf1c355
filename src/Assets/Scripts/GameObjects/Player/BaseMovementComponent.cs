/*
 * Base class for movement parts that sit on the same GameObject as BaseMovement. It caches that
 * movement, the character and an animation found under the parent, all in Awake, so subclasses
 * must call base.Awake before using these properties.
 */
using UnityEngine;

public class BaseMovementComponent : MonoBehaviour 
{
	private BaseMovement m_oMovement		= null;
	private BaseCharacter m_oCharacter		= null;
	private BaseAnimation m_oAnimation		= null;

	protected virtual void Awake () 
	{
		m_oMovement = gameObject.GetComponent<BaseMovement>();
		m_oCharacter = gameObject.GetComponent<BaseCharacter>();
		if (gameObject.transform.parent != null)
		{
			// Searches every child of the parent, so the first BaseAnimation anywhere in that
			// subtree is used.
			m_oAnimation = gameObject.transform.parent.GetComponentInChildren<BaseAnimation>();
		}
		
		if (m_oMovement == null)
		{
			Debug.LogError(gameObject.name + " - This movement component is not on the same object of the movement script!");
		}
	}

	protected BaseMovement Movement
	{
		get 
		{ 
			return m_oMovement; 
		}
	}

	protected BaseCharacter Character
	{
		get 
		{ 
			return m_oCharacter; 
		}  
	}

	protected BaseAnimation Animation
	{
		get 
		{
			return m_oAnimation; 
		}
	}

}

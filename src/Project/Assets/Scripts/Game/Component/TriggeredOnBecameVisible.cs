/*
 * Turns the renderer's visibility callbacks into public delegates that other code can hook; the
 * Rigidbody delegates get the Rigidbody found on this object in Awake.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Renderer))]
public class TriggeredOnBecameVisible : MonoBehaviour 
{
	public Action OnVisible;
	public Action OnInvisible;

	public Action<Rigidbody> OnVisibleWithRigidbody;
	public Action<Rigidbody> OnInvisibleWithRigidbody;

	private Rigidbody m_oRigidbody;

	private void Awake()
	{
		m_oRigidbody = gameObject.GetComponent<Rigidbody> ();
	}

	private void OnBecameVisible()
	{
		if (OnVisible != null)
			OnVisible ();

		if (OnVisibleWithRigidbody != null) 
		{
			// Without a Rigidbody the plain delegate still fires, but the Rigidbody delegate is
			// not called and an error naming its method and target is logged.
			if (m_oRigidbody != null)
				OnVisibleWithRigidbody (m_oRigidbody);
			else
				Debug.LogError ("TriggeredOnBecameVisible on gameobject " + gameObject.name + " has no rigidbody even if " + OnVisibleWithRigidbody.Method + " on " + OnVisibleWithRigidbody.Target + " has registered to OnVisibleWithRigidbody event");
		}
	}

	private void OnBecameInvisible()
	{
		if (OnInvisible != null)
			OnInvisible ();

		if (OnInvisibleWithRigidbody != null) 
		{
			if (m_oRigidbody != null)
				OnInvisibleWithRigidbody (m_oRigidbody);
			else
				Debug.LogError ("TriggeredOnBecameVisible on gameobject " + gameObject.name + " has no rigidbody even if " + OnInvisibleWithRigidbody.Method + " on " + OnInvisibleWithRigidbody.Target + " has registered to OnInvisibleWithRigidbody event");
		}
	}
}

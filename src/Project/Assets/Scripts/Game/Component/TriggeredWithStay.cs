/*
 * Repeats the enter handling every physics step while a collider stays inside the trigger.
 */
using UnityEngine;

public class TriggeredWithStay : TriggeredWith 
{
	protected void OnTriggerStay(Collider other)
	{
		OnTriggerEnter (other);
	}
}

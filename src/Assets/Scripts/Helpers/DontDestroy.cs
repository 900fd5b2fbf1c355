/*
 * Keeps this GameObject alive across scene loads, marking it in Start.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour 
{
	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}

/*
 * Declares a MonoBehaviour whose Start callback does nothing.
 */
using UnityEngine;

public class DontKill : MonoBehaviour {

	void Start () {
	
	}
}

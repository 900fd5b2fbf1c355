/*
 * Full-path hashes of the base layer's Walk and Hit states.
 */
using UnityEngine;

public class EnemyShadow_AnimState
{
	public static int Walk = Animator.StringToHash("Base.Walk");
	public static int Hit = Animator.StringToHash("Base.Hit");
}

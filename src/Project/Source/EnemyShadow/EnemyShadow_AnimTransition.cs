/*
 * Hashes of base-layer transition names, for comparison with the Animator's current transition.
 */
using UnityEngine;

public class EnemyShadow_AnimTransition
{
	public static int WalkToTurn = Animator.StringToHash("Base.Walk -> Base.Turn");
	public static int WalkToHit = Animator.StringToHash("Base.Walk -> Base.Hit");
	public static int HitToWalk = Animator.StringToHash("Base.Hit -> Base.Walk");
}

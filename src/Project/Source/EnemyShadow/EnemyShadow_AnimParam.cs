/*
 * Animator parameter hashes, computed once for the shadow enemy's animation code.
 */
using UnityEngine;

public class EnemyShadow_AnimParam {

	public static int Walk = Animator.StringToHash("Walk");
	public static int Turn = Animator.StringToHash("Turn");
	public static int Dir = Animator.StringToHash("Dir");
	public static int Hit = Animator.StringToHash("Hit");
	public static int Die = Animator.StringToHash("Die");
}

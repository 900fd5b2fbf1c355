/*
 * Static validation helpers. Each one walks an array and stops at the first element that fails. It
 * logs an error naming the caller and that element's index, then returns false. It returns true
 * when every element passes, which includes an empty array.
 */
using UnityEngine;

public class Checks : MonoBehaviour 
{
	public static bool CheckNullElement(Object oCaller, Object oObj)
	{
	  // Wraps the single object in a one-element array, so both overloads share one loop and one
	  // message.
	  return CheckNullElement(oCaller, new Object[]{ oObj });
	}
	public static bool CheckNullElement(Object oCaller, Object[] aoObj)
	{
		for (int i = 0; i < aoObj.Length; i++)
		{
			// Unity's overloaded equality also counts destroyed objects as null here.
			if (aoObj[i] == null)
			{
				Debug.LogError(oCaller.name + " - Object array with " + aoObj.Length + " has element " + i + " null!!!");
				return false;
			}
		}

		return true;
	}

	public static bool CheckComponent<T>(Object oCaller, GameObject[] aoObj)
	{
		for (int i = 0; i < aoObj.Length; i++)
		{
			if (aoObj[i].GetComponent<T>() == null)
			{
				Debug.LogError(oCaller.name + " - Object array with " + aoObj.Length + " has element " + i + " with no " + typeof(T).Name + " component!!!");
				return false;
			}
		}

		return true;
	}

	public static bool CheckAnimationClip(Object oCaller, GameObject[] aoObj, AnimationClip oAnimClip)
	{
		// Collects each object's Animation component, then passes them to the Animation overload,
		// which looks the clip up by its name.
		Animation[] aoAnimation = new Animation[aoObj.Length];
		for (int i = 0; i < aoAnimation.Length; i++)
		{
			aoAnimation[i] = aoObj[i].GetComponent<Animation>();
		}

		return CheckAnimationClip(oCaller, aoAnimation, oAnimClip);
	}

	public static bool CheckAnimationClip(Object oCaller, Animation[] aoAnimation, AnimationClip oAnimClip)
	{
		for(int i = 0; i < aoAnimation.Length; i++)
		{	
			 if(aoAnimation[i].GetClip(oAnimClip.name) == null)
			{
				Debug.LogError(oCaller.name + " - Object array with " + aoAnimation.Length + " has element " + i + " with no anim clip " + oAnimClip.name + " linked on it!!!");
				return false;
			}
		}

		return true;
	}
}

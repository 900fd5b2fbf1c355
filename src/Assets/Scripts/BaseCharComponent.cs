/*
 * Base MonoBehaviour with empty virtual per-frame update and reset hooks for subclasses.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class BaseCharComponent : MonoBehaviour{

		public virtual void UpdateComponent(float fDT){
			
		}

		public virtual void Reset(){

		}

	}
}

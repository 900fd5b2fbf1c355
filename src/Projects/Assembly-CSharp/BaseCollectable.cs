/*
 * Works out at start whether this collectable is already taken. It is taken if every collectible
 * of the level is caught, or if a non-zero flag is saved for it; if taken, it is hidden.
 * Otherwise, each physics step while it is visible, it checks whether the character stands just
 * below it. Catching reports to the manager, marks it caught and hides it; subclasses extend Start
 * and Catch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseCollectable : MonoBehaviour
{
	private const float mk_fMinDistanceForCatchX = 0.6f;
	private const float mk_fMinDistanceForCatchY = 2f;

	[SerializeField]
	private CollectableManager m_oCManager;
	[SerializeField]
	private Transform m_oCharacter;
	[SerializeField]
	private VisibilityChecker m_oVisibility;

	private bool m_bCatched;
	public bool Catched
	{
		get { return m_bCatched; }
	}

	protected virtual void Start()
	{
		if(CollectableManager.IsCurrentLevelTotalCollectibleCatched)
		{
			m_bCatched = true;
		}
		else
		{
			// The save key joins the active scene name and the object name, so two collectables
			// with the same name in one scene share one flag.
			m_bCatched = LantaRa.SaveLoad.GetInt(SceneManager.GetActiveScene().name + "_" + gameObject.name, 0) != 0;
		}

		gameObject.SetActive(!m_bCatched);
	}

	public void FixedUpdate()
	{
		if (m_bCatched || !m_oVisibility.Visible)
		{
			return;
		}

		float fHeightDistance = transform.position.y - m_oCharacter.position.y;
		// The catch box is under 0.6 units apart in x, with the collectable strictly between 0 and
		// 2 units above the character; e.g. character y 1 and collectable y 2.5 gives 1.5, which
		// catches if x is close enough.
		if (Mathf.Abs(transform.position.x - m_oCharacter.position.x) < mk_fMinDistanceForCatchX && fHeightDistance > 0f && fHeightDistance < mk_fMinDistanceForCatchY)
		{
			Catch();
		}
	}

	protected virtual void Catch()
	{
		m_oCManager.CollectableCatched(this);
		m_bCatched = true;
		gameObject.SetActive(false);
	}
}

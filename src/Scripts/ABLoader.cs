/*
 * Base coroutine for loading a level from asset bundles: it waits for the manifest, starts the
 * load through ABManager, polls until the request reports done, then unloads the level's bundle
 * and frees unused assets. LevelLoader exposes the request while it runs.
 */
using UnityEngine;
using System.Collections;

using LantaRa;

namespace LantaRa {

public class ABLoader : MonoBehaviour
{
	ABLoadLevel m_kRequest;

	protected IEnumerator LoadLevel(string slevelName, bool bAdditive, bool bAsync)
	{
        while(ABManager.Instance.Manifest == null) { yield return new WaitForSeconds(0.1f); }
		
        m_kRequest = ABManager.Instance.LoadLevel(slevelName, bAdditive, bAsync);
		if(m_kRequest == null) { yield break; }

		while(m_kRequest != null && !m_kRequest.IsDone()) { yield return new WaitForSeconds(0.1f); }

        // The bundle path is the levels bundle folder plus the lowercased level name.
        ABManager.Instance.UnloadBundle(ABUtils.LevelsBundle + "/" + slevelName.ToLower());

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

    public ABLoadLevel LevelLoader { get { return m_kRequest; } }
}
}

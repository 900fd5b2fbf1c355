/*
 * Loads every asset bundle listed in the manifest that suits the current quality level, one at a
 * time, then asks the linked LevelLoader to load the level. The coroutine waits for the manifest,
 * reports progress through CachingRatio, and finally sets m_bCached; Update turns that flag into a
 * single LoadLevel call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LantaRa;

namespace LantaRa {

public class ABCacher : MonoBehaviour
{
	[SerializeField]
	LevelLoader m_kLevelLoader;

    bool m_bCached = false;

	float m_fCachingRatio = 0.0f;
	public float CachingRatio
	{
		get { return m_fCachingRatio; }
	}

    private void Start()
    {
		StartCoroutine(CacheRoutine());
    }

    IEnumerator CacheRoutine()
	{
        m_bCached = false;
		m_fCachingRatio = 0.0f;
        while(ABManager.Instance.Manifest == null) { yield return new WaitForSeconds(0.1f); }

        string[] asBundles = ABManager.Instance.Manifest.GetAllAssetBundles();

		List<string> lToLoad = new List<string>();
		for(int i=0; i<asBundles.Length; i++) 
		{
			// Bundles tagged for the other quality setting are skipped, so only untagged and
			// matching bundles are loaded.
			if( (Quality.UseHighQuality() && asBundles[i].Contains(ABUtils.LowQualitySuffix)) ||
                (!Quality.UseHighQuality() && asBundles[i].Contains(ABUtils.HighQualitySuffix)) ) { continue; }
                
			lToLoad.Add(asBundles[i]);
		}

        for (int i = 0; i < lToLoad.Count; i++)
        {
            // Ratio is set before each load: with 4 bundles it reads 0, 0.25, 0.5 and 0.75, and
            // never reaches 1 here.
            m_fCachingRatio = (float)(i) / (float)(lToLoad.Count);

            yield return StartCoroutine(CacheBundleRoutine(lToLoad[i]));
        } 

        while (!Caching.ready) { yield return new WaitForSeconds(0.1f); }
        m_bCached = true;
	}

    IEnumerator CacheBundleRoutine(string sBundleName)
	{
        Coroutine wBundle = ABManager.Instance.LoadBundle(sBundleName);
	    yield return wBundle;
	}

    void Update()
    {
        if(m_bCached)
        {
            m_kLevelLoader.LoadLevel();
            m_bCached = false;
        }
    }
}
}

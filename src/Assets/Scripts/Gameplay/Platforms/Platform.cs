/*
 * Records the object's world position in Awake and moves it back there both when the game restarts
 * and when the last spawn-point state is restored, so both cases return to that starting point.
 */
using UnityEngine;

public class Platform : GameComponent
{
    protected Vector3 m_v3InitPos;
    protected Vector3 m_v3LastSpawnPos;

	#region UNITY
	protected override void Awake ()
	{
        base.Awake ();
        // Set the rock's initial position
		m_v3InitPos  = gameObject.transform.position;
	}

	#endregion

	#region OVERRIDE
	protected override void GameRestarted ()
	{
		base.GameRestarted ();
		gameObject.transform.position = m_v3InitPos;
	}

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();
        gameObject.transform.position = m_v3InitPos;
    }
	#endregion
}

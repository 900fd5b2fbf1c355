using UnityEngine;

/// <summary>
/// Records the platform's displacement and speed each frame for objects riding it.
/// </summary>
public class MovingPlatform : GameComponent
{
	[SerializeField] private bool m_bAllowParenting = true;			// Many times you don't want to allow parenting of objects to a moving platform, through code this is possible and necessary for some cases

	protected Transform	m_oTransform;
    protected Vector3	m_vLastPosition;
    protected Vector3	m_vLastOffset;
    protected Vector3	m_vSpeed;

    #region UNITY
    protected override void Start()
	{
		base.Start();
        m_oTransform    = base.transform;
		m_vLastPosition = m_oTransform.position;
        m_vSpeed        = Vector3.zero;
	}

	protected override void Update()
    {
		base.Update();
		m_vLastOffset = m_oTransform.position - m_vLastPosition;
		m_vLastPosition = m_oTransform.position;

		// Speed is displacement over GameManager.s_fDeltaTime, e.g. 0.1 over 0.02 gives 5 units
		// per second. Only x and y are computed, so z stays zero.
		m_vSpeed.x = m_vLastOffset.x / GameManager.s_fDeltaTime;
		m_vSpeed.y = m_vLastOffset.y / GameManager.s_fDeltaTime;
	}
	#endregion

	#region PROPERTIES
	public bool ParentingAllowed
	{
		get { return m_bAllowParenting; }
	}

	public Vector3 LastOffset
    {
        get { return m_vLastOffset; }
    }

    public Vector3 Speed
    {
        get { return m_vSpeed; }
    }
	#endregion
}

/*
 * Tracks which of the four god powers the player owns and passes each change to the power
 * components, the mask visuals and event listeners. Ownership lives in m_hashPowerOwned and, for
 * powers gained through NewPowerOwned, in SaveLoad under Savenames.GodPowerPrefix plus the enum
 * name. Start, GameRestarted, NewPowerOwned, UnlockAllPowers and UnlockPower all go through the
 * two-argument SetPowerAvailable. That method updates the hash, calls the matching power's
 * SetAvailable, and raises OnPower and then OnPowerType. The EPower value doubles as an index 0 to
 * 3 into the mask mesh and texture arrays.
 */
using LantaRa;
using UnityEngine;
using System;
using System.Collections;

public class GPowerManager : BaseComponent
{
    public delegate void PowerEvent();
    public delegate void PowerHQEvent(float fRotation);
    public delegate void PowerTypeEvent(EPower ePower);
    /// <summary>
    /// Raised only from NewEarthRotation, which passes the rotation value unchanged.
    /// </summary>
    public event PowerHQEvent OnRotationChanged;
    public event PowerEvent OnPower;
    public event PowerTypeEvent OnPowerType;

    [SerializeField]
    private RainPower m_oRainPower;

    [SerializeField]
    private EarthRotatePower m_oEarthRotatePower;

    [SerializeField]
    private RiftPower m_oRiftPower;

    [SerializeField]
    private CelestialPower m_oCelestialPower;

    [SerializeField]
    private Mesh[] m_aoMaskMesh;

    [SerializeField]
    private Texture2D[] m_aoMaskTexture;

    [SerializeField]
    private MeshFilter m_oMaskMeshFilter;

    private MeshRenderer m_oMaskRenderer;

    [SerializeField]
    private NewMaskInput m_oNewMaskInput;

    /// <summary>
    /// Set by UnlockAllPowers and cleared on restart; while it is set, NewPowerOwned skips saving,
    /// and any power made available activates the mask input.
    /// </summary>
    private bool m_bUnlockedPowers;

    /// <summary>
    /// Maps EPower to bool; a power never passed to SetPowerAvailable has no entry and IsPowerOwned
    /// reports false.
    /// </summary>
    private Hashtable m_hashPowerOwned = new Hashtable();

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();

        if (m_oMaskMeshFilter == null)
        {
            Debug.LogError("Don't forget to link the MeshFilter of the Mask of the Tramp to the GPowerManager!");
        }
        else
        {
            m_oMaskRenderer = m_oMaskMeshFilter.gameObject.GetComponent<MeshRenderer>();
        }


        // Only the mesh count is checked here; SetPowerAvailable also requires four textures
        // before swapping the mask.
        if (m_aoMaskMesh.Length != 4)
        {
            Debug.LogError("There are not enough mask meshes linked to GPowerManager as many as are the powers!");
        }
    }

    protected override void Start()
    {
        base.Start();

        // Powers are visited 0 to 3 and each owned one overwrites the mask, so the mask left
        // showing belongs to the highest-indexed saved power. Unsaved powers are set unavailable
        // and still raise the events.
        for (int i = 0; i < 4; i++)
        {
            EPower ePower = (EPower)i;
           SetPowerAvailable( ePower, SaveLoad.GetInt(Savenames.GodPowerPrefix + ePower, 0) == 1 );
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();
        m_bUnlockedPowers = false;

        // Passing false leaves the mask mesh and texture as they were, since they are swapped only
        // for true; saved values are not cleared.
        for (int i = 0; i < 4; i++)
        {
            EPower ePower = (EPower)i;
            SetPowerAvailable(ePower, false);
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Saves the power as 1 under its prefix key unless UnlockAllPowers has set the flag, then
    /// makes it available either way.
    /// </summary>
    public void NewPowerOwned(EPower ePower)
    {
        if (!m_bUnlockedPowers)
        {
            SaveLoad.SetInt(Savenames.GodPowerPrefix + ePower, 1);
        }

        SetPowerAvailable(ePower);
    }

    public bool IsPowerOwned(EPower ePower)
    {
        if ( m_hashPowerOwned.Contains( ePower ) )
            return (bool)m_hashPowerOwned[ ePower ];

        return false;
    }

    public void NewEarthRotation(float fNewRotation)
    {
        if(OnRotationChanged != null)
        {
            OnRotationChanged(fNewRotation);
        }
    }

    public void UnlockAllPowers()
    {
        m_bUnlockedPowers = true;

        for ( int i = 0; i < 4 ; i++ )
        {
            SetPowerAvailable( (EPower)i );     
        }
    }

    /// <summary>
    /// iPower must be 0 to 3, because SetPowerAvailable uses it to index the four-entry mask
    /// arrays.
    /// </summary>
    public void UnlockPower(int iPower)
    {
        SetPowerAvailable((EPower)iPower);
    }
    #endregion

	private void SetPowerAvailable(EPower ePower)
	{
		SetPowerAvailable(ePower, true);
	}

	private void SetPowerAvailable(EPower ePower, bool bValue)
	{
        if(bValue)
        {
            // Any power becoming available sets the FirstMaskCatched save flag, including powers
            // restored from the save in Start.
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);

            if(m_bUnlockedPowers)
            {
                m_oNewMaskInput.ActivateMaskInput();
            }
        }

        // The swap needs the filter plus four meshes and four textures; m_oMaskRenderer is only
        // assigned in Awake when the filter exists, which the filter check covers.
        if (bValue && m_oMaskMeshFilter != null && m_aoMaskMesh.Length == 4 && m_aoMaskTexture.Length == 4)
        {
            m_oMaskMeshFilter.mesh = m_aoMaskMesh[(int)ePower];
            m_oMaskRenderer.material.mainTexture = m_aoMaskTexture[(int)ePower];
        }

        m_hashPowerOwned[ePower] = bValue;
        switch (ePower)
        {
            case EPower.RAIN:
                m_oRainPower.SetAvailable(bValue);
                break;
            
            case EPower.EARTHROTATE:
                m_oEarthRotatePower.SetAvailable(bValue);
                break;
            
            case EPower.RIFT:
                m_oRiftPower.SetAvailable(bValue);
                break;

            // The celestial power is the only one checked for null; the other three are used
            // without a check.
            case EPower.CELESTIAL:
                if (m_oCelestialPower != null)
                    m_oCelestialPower.SetAvailable(bValue);
                break;


            default:
                break;
        }

        // OnPower fires before OnPowerType on every call, whether bValue is true or false.
        if(OnPower != null)
        {
            OnPower();
        }
        if (OnPowerType != null)
        {
            OnPowerType(ePower);
        }
    }

    #region PROPERTIES
    public EarthRotatePower EarthRotatePower
    {
        get
        {
            return m_oEarthRotatePower;
        }
    }

    public RainPower RainPower
    {
        get
        {
			return m_oRainPower;
        }
    }

	public RiftPower RiftPower
	{
		get
		{
			return m_oRiftPower;
		}
	}

    public CelestialPower CelestialPower
    {
        get
        {
            return m_oCelestialPower;
        }
    }
    #endregion
}

/*
 * Lets touches grab clouds and drag them across the z = 0 plane. Each touch ID that grabs a cloud
 * gets an entry in two Hashtables: one holds the cloud, the other the last world point of that
 * touch. Every Update while active, each held cloud moves by how far its touch's projected point
 * moved since the last frame. Grabbing is refused while the sun can rotate, while the rift power
 * is working, or for an ID already holding a cloud. Clouds are released on touch up, on input
 * deactivation, when god mode finishes and, for ID 0 only, when the sun starts being able to
 * rotate.
 */
using System;
using System.Collections;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.EventSystems;

public class RainPower : BasePower
{
    [SerializeField]
    private LayerMask m_iCloudLayer;

    [SerializeField]
    private float m_fMinDistanceForEffect;

    [SerializeField]
    private Int32 m_iNumCloudForRain;
    [SerializeField]
    private Int32 m_iNumCloudForStorm;
    [SerializeField]
    private Int32 m_iNumCloudForThunderStorm;

    [SerializeField]
    private Single m_fResetPosCloudTime;

    [SerializeField]
    private Color m_cGodPeace;
    [SerializeField]
    private Color m_cGodRain;
    [SerializeField]
    private Color m_cGodStorm;
    [SerializeField]
    private Color m_cGodThunderStorm;
    
    [SerializeField]
    private Sun m_oSun;

    /// <summary>
    /// Created in Start and used to turn screen points into world points.
    /// </summary>
    private Plane m_oTapInputPlane;
    
    private Timer m_oTimer;
    
    /// <summary>
    /// Both tables must keep the same keys; ComputeDrag unboxes the last position for every key of
    /// the cloud table.
    /// </summary>
    private Hashtable m_hashTouchIDToCloud = new Hashtable();
    private Hashtable m_hashTouchIDToLastPos = new Hashtable();
	
	[SerializeField]
	private float m_fMaxSpeed_Gamepad = 30.0f;

    protected override void OnEnable()
    {
        base.OnEnable();
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, SelectCloud);
        InputSystem.InputDispatcher.RegisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, DeselectCloud);
        // Input deactivation drops every held cloud.
        InputSystem.OnInputDeactivate += Reset;

        if (m_oSun != null)
        {
            m_oSun.OnSunCanRotate += SunCanRotate;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, SelectCloud);
        InputSystem.InputDispatcher.DeregisterTo(eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, DeselectCloud);
        InputSystem.OnInputDeactivate -= Reset;

        if (m_oSun != null)
        {
            m_oSun.OnSunCanRotate -= SunCanRotate;
        }
    }

    protected override void Start()
    {
        base.Start();
        // The normal is Vector3.back through the origin, so the plane is z = 0.
        m_oTapInputPlane = new Plane(Vector3.back, Vector3.zero);
        m_oTimer = gameObject.AddComponent<Timer>();
    }

    protected override void Update()
    {
        base.Update();

        if (this.m_bActive)
        {
            this.ComputeDrag();
        }
    }

    private void SunCanRotate()
    {
        // Only touch ID 0 is released here, with a zero reset time.
        DeselectCloud(0);
    }

    private void SelectCloud(Vector3 v3Point, Int32 iID)
    {
        if (this.m_bActive && (this.m_oSun == null || !this.m_oSun.SunCanRotate))
        {
            // Rejecting a known ID keeps Hashtable.Add from throwing on a duplicate key.
            if (!GPManager.RiftPower.IsRiftPowerWorking && !this.m_hashTouchIDToCloud.ContainsKey(iID))
            {
                Cloud oCloud = Misc.GetSelectedObject<Cloud>(v3Point, this.m_iCloudLayer, 100.0f);
                
                if (oCloud != null)
                {
                    // Discard is called on the timer added in Start before the new cloud is taken.
                    m_oTimer.Discard();
                    oCloud.Selected();
                    this.m_hashTouchIDToCloud.Add(iID, oCloud);
                    // The touch-down point is stored so the first drag step is measured from where
                    // the finger landed.
                    Vector3 v3LastPoint = GetPointInWorld(v3Point);
                    m_hashTouchIDToLastPos.Add(iID, v3LastPoint);
                }
            }
        }
    }

    public void SetCursorCloud(Cloud oCloud)
    {
    }

    public void ResetCursorCloud(Cloud oCloud)
    {
    }

    public void DeselectCloud(Int32 iID)
    {
        DeselectCloud(Vector3.zero, iID, 0.0f);
    }

    private void DeselectCloud(Vector3 v3Point, Int32 iID)
    {
        DeselectCloud(v3Point, iID, this.m_fResetPosCloudTime);
    }

    private void DeselectCloud(Vector3 v3Point, Int32 iID, Single fResetPosCloudTime)
    {
        // Inactive states and IDs that hold no cloud are ignored, so unrelated touch releases do
        // nothing.
        if (this.m_bActive && this.m_hashTouchIDToCloud.ContainsKey(iID))
        {
            Cloud oCloud = this.m_hashTouchIDToCloud[iID] as Cloud;
            oCloud.Deselect();
            this.m_hashTouchIDToCloud.Remove(iID);
            this.m_hashTouchIDToLastPos.Remove(iID);
        }
    }

    private void ComputeDrag()
    {
        // Only values of the other table are written here, so the table being enumerated is not
        // changed during the loop.
        foreach (DictionaryEntry oEntry in this.m_hashTouchIDToCloud)
        {
            Vector3 v3NewLastPos = MoveCloud(oEntry.Value as Cloud, (Int32)oEntry.Key, (Vector3)m_hashTouchIDToLastPos[(Int32)oEntry.Key]);
            m_hashTouchIDToLastPos[(Int32)oEntry.Key] = v3NewLastPos;
        }
    }

    /// <summary>
    /// Moves the cloud by the change in the touch's plane point and returns the new point to store.
    /// For example, with last (1,2,0), a current point of (3,2,0) and the cloud at (5,5,0), the
    /// cloud moves to (7,5,0) and (3,2,0) is returned. If the pointer or ray is missing, the cloud
    /// stays put and the old point is returned.
    /// </summary>
    private Vector3 MoveCloud(Cloud oCloud, Int32 iID, Vector3 v3LastPosition)
    {
        Vector3 v3NewPos;
        Vector3 v3AfterMovePoint = v3LastPosition;

        PointerEventData oPointerEventData;
        
        if (InputSystem.GetPointerEventData(iID, out oPointerEventData))
        {
            Misc.RayAndDistance fRayAndDistance = Misc.GetRayToPlane(this.m_oTapInputPlane, oPointerEventData.position);
            
            if (fRayAndDistance != null)
            {
                v3AfterMovePoint = fRayAndDistance.m_oRay.GetPoint(fRayAndDistance.m_fRayDistance);
                Vector3 v3NewCloudPos = oCloud.transform.position;

                v3NewPos = v3AfterMovePoint - v3LastPosition;
                v3NewCloudPos += v3NewPos;
                
                oCloud.transform.position = v3NewCloudPos;
            }
        }

        return v3AfterMovePoint;
    }

    private Vector3 GetPointInWorld(Vector3 vPosition)
    {
        Misc.RayAndDistance oRayAndDistance = Misc.GetRayToPlane(this.m_oTapInputPlane, vPosition);
        // When no ray is found, every component is float.MinValue.
        Vector3 v3FarAway = Vector3.one * float.MinValue;
        if (oRayAndDistance != null)
        {
            v3FarAway = oRayAndDistance.m_oRay.GetPoint(oRayAndDistance.m_fRayDistance);
        }
        
        return v3FarAway;
    }

    public Int32 GetIDFromCloud(Cloud oCloud) // returns -1 if the cloud is not selected
    {
        // This is a linear scan that returns the first touch ID holding this cloud.
        foreach (DictionaryEntry oEntry in this.m_hashTouchIDToCloud)
        {
            if ((Cloud)oEntry.Value == oCloud)
            {
                return (Int32)oEntry.Key;
            }
        }

        return -1;
    }

    public float DistanceEffect
    {
        get { return m_fMinDistanceForEffect; }
    }

    public Int32 NumCloudForRain
    {
        get { return m_iNumCloudForRain; }
    }

    public Int32 NumCloudForStorm
    {
        get { return m_iNumCloudForStorm; }
    }

    public Int32 NumCloudForThunderStorm
    {
        get { return m_iNumCloudForThunderStorm; }
    }

    public float CloudResetPositionDelay
    {
        get { return m_fResetPosCloudTime; }
    }

    public Color GodColorStatePeace
    {
        get { return m_cGodPeace; }
    }

    public Color GodColorStateRain
    {
        get { return m_cGodRain; }
    }

    public Color GodColorStateStorm
    {
        get { return m_cGodStorm; }
    }

    public Color GodColorStateThunderStorm
    {
        get { return m_cGodThunderStorm; }
    }

    public Boolean IsRainPowerWorking
    {
        // RiftPower reads this to refuse rift selection while any cloud is held.
        get { return this.m_hashTouchIDToCloud.Count > 0; }
    }

    /// <summary>
    /// Both god-mode hooks do nothing when the power is not available, so Reset is skipped too.
    /// </summary>
    protected override void GodModeStarted()
    {
        if (m_bAvailable)
        {
            base.GodModeStarted();
        }
    }

    protected override void GodModeFinished()
    {
        if (m_bAvailable)
        {
            base.GodModeFinished();
            Reset();
        }
    }
    
    /// <summary>
    /// Each cloud is deselected before both tables are cleared, so no cloud is left marked
    /// selected.
    /// </summary>
    private void Reset()
    {
        foreach (DictionaryEntry oEntry in this.m_hashTouchIDToCloud)
        {
            Cloud oCloud = oEntry.Value as Cloud;
            oCloud.Deselect();
        }

        this.m_hashTouchIDToCloud.Clear();
        this.m_hashTouchIDToLastPos.Clear();
    }
}

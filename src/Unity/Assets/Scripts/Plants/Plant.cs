/*
 * Grows a plant from a bulb to a base to full growth when it is rained on, and shrinks it back
 * when rain stops. Rain advances the stage when no clip plays and resets two timers. Update moves
 * the base collider along curves during a clip. After a second without rain, CheckWhiltNotRaining
 * opens or closes the base, depending on whether the tramp layer is near, or shrinks a grown plant
 * after m_fTimeToShrink. Every transition goes through PlayAnim, which plays a clip forward or
 * backward and records the new stage.
 */
using UnityEngine;

public class Plant : GameComponent
{
    [SerializeField]
    private LayerMask m_lTrampLayer;

    [SerializeField]
    private GameObject m_oPlantAnimation;

    [SerializeField]
    private GameObject m_oAnimatedSkinnedMesh;

    [SerializeField]
    private float m_fTimeToShrink = 10.0f;

    [SerializeField]
    private GameObject m_oBaseCollider;

    /// <summary>
    /// The current stage. PlayAnim sets it to the target stage as soon as a transition clip starts,
    /// not when the clip ends.
    /// </summary>
    private PlantState m_eState;
    private Animation m_oPlantAnimationComponent;

    private SkinnedMeshRenderer m_oSkinnedRenderer;

    private bool m_bTrampIsNear;
    private float m_fTimeWithoutRain;
    private TriggeredByLayer m_oTriggeredByTramp;

    [SerializeField]
    private Vector3 m_vGrowthLocalPosition;

    [SerializeField]
    private Vector3 m_vBaseLocalPosition;

    [SerializeField]
    private AnimationCurve m_crvBaseColliderX;

    [SerializeField]
    private AnimationCurve m_crvBaseColliderY;

    [SerializeField]
    private AnimationCurve m_crvBaseColliderY_Back;

    /// <summary>
    /// Clip lengths read in Awake; they serve as the start time when a clip plays backward.
    /// </summary>
    private float m_fBulbToBaseLength;
    private float m_fBaseToFinalLength;

    private float m_fRemainingTimeToShrink;

    /// <summary>
    /// True while a transition clip plays. Update clears it once neither clip is playing, and both
    /// Rain and the no-rain checks wait for it.
    /// </summary>
    private bool m_bIsInAnim;

    private float m_fLastBulbToBaseAnimSpeed;
    private float m_fLastBaseToFinalAnimSpeed;

    private const string m_ksBulbToBaseAnim = "BulbToBase";
    private const string m_ksBaseToFinalAnim = "BaseToFinal";

    private const string mk_sPlantGrow = "sfx_objects_plant_grow";
    private const string mk_sPlantLeaf = "sfx_objects_plant_leaf";

    protected override void Awake()
    {
        base.Awake();
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayer>();
        m_oTriggeredByTramp.SetLayer(m_lTrampLayer);

		m_oPlantAnimationComponent = m_oPlantAnimation.GetComponent(typeof(Animation)) as Animation;
		m_fBulbToBaseLength = m_oPlantAnimationComponent.GetClip(m_ksBulbToBaseAnim).length;
		m_fBaseToFinalLength = m_oPlantAnimationComponent.GetClip(m_ksBaseToFinalAnim).length;

        m_oSkinnedRenderer = m_oAnimatedSkinnedMesh.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;

        m_oBaseCollider.transform.localPosition = m_vBaseLocalPosition;
        m_oBaseCollider.SetActive(false);
		// Time 0 and speed 0 hold the plant on the first frame of BulbToBase.
		ResetComponent();
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        m_bTrampIsNear = false;
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

		ResetComponent();
    }

	public override void ResetComponent()
	{
		base.ResetComponent();

		m_eState = PlantState.BULB;
		m_bTrampIsNear = false;
        m_bIsInAnim = false;

        m_oBaseCollider.transform.localPosition = m_vBaseLocalPosition;
        m_oBaseCollider.SetActive(false);

        m_oPlantAnimationComponent[m_ksBulbToBaseAnim].time = 0.0f;
		m_oPlantAnimationComponent[m_ksBulbToBaseAnim].speed = 0.0f;
        m_oPlantAnimationComponent.Play(m_ksBulbToBaseAnim);
	}


    protected override void OnEnable()
    {
        base.OnEnable();
        m_oTriggeredByTramp.OnTriggerLayerUpdate += TrampTriggered;
        m_oTriggeredByTramp.OnTriggerLayerExit += TrampNotTriggered;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_oTriggeredByTramp.OnTriggerLayerUpdate -= TrampTriggered;
        m_oTriggeredByTramp.OnTriggerLayerExit -= TrampNotTriggered;
    }

    protected override void Pause()
    {
        base.Pause();

        // Speeds are saved and zeroed only during a transition, and UnPause restores the saved
        // values, so the two methods must stay paired.
        if (m_bIsInAnim)
        {
            m_fLastBaseToFinalAnimSpeed = m_oPlantAnimationComponent[m_ksBaseToFinalAnim].speed;
            m_fLastBulbToBaseAnimSpeed = m_oPlantAnimationComponent[m_ksBulbToBaseAnim].speed;

            m_oPlantAnimationComponent[m_ksBaseToFinalAnim].speed = 0.0f;
            m_oPlantAnimationComponent[m_ksBulbToBaseAnim].speed = 0.0f;
        }
    }

    protected override void UnPause()
    {
        base.UnPause();

        if (m_bIsInAnim)
        {
            m_oPlantAnimationComponent[m_ksBaseToFinalAnim].speed = m_fLastBaseToFinalAnimSpeed;
            m_oPlantAnimationComponent[m_ksBulbToBaseAnim].speed = m_fLastBulbToBaseAnimSpeed;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Paused == false)
        {
            if (m_fTimeWithoutRain > 0.0f)
                m_fTimeWithoutRain -= Time.deltaTime;

            if (m_bIsInAnim)
            {

                // While the BaseToFinal clip runs and is visible, the collider follows curves of
                // its normalized time. The Y curve is m_crvBaseColliderY when growing and
                // m_crvBaseColliderY_Back when shrinking.
                if (m_oPlantAnimationComponent.IsPlaying(m_ksBaseToFinalAnim) && m_oSkinnedRenderer.isVisible)
                {
                    float animTime = m_oPlantAnimationComponent[m_ksBaseToFinalAnim].normalizedTime;
                    Vector3 v3Tmp = Vector3.zero;
                    v3Tmp.x = m_crvBaseColliderX.Evaluate(animTime);
                    v3Tmp.y = m_eState == PlantState.GROWTH ?
                                            m_crvBaseColliderY.Evaluate(animTime) :
                                            m_crvBaseColliderY_Back.Evaluate(animTime);
                    m_oBaseCollider.transform.localPosition = v3Tmp;
                }

                m_bIsInAnim = m_oPlantAnimationComponent.IsPlaying(m_ksBulbToBaseAnim) || m_oPlantAnimationComponent.IsPlaying(m_ksBaseToFinalAnim);

                if (m_bIsInAnim == false)
                {
                    // When a clip ends, the collider snaps to the curve end for the stage reached:
                    // 1.0 for GROWTH and 0.0 otherwise, always taken from m_crvBaseColliderY.
                    float animTime = m_eState == PlantState.GROWTH ? 1.0f : 0.0f;
                    Vector3 v3Tmp = Vector3.zero;
                    v3Tmp.x = m_crvBaseColliderX.Evaluate(animTime);
                    v3Tmp.y = m_crvBaseColliderY.Evaluate(animTime);
                    m_oBaseCollider.transform.localPosition = v3Tmp;
                }
            }
            else if (m_fTimeWithoutRain <= 0.0f)
                CheckWhiltNotRaining();
        }
    }

    private void CheckWhiltNotRaining()
    {
        switch (m_eState)
        {
            case PlantState.BULB:
                if (m_bTrampIsNear)
                    AnimBulbToBase();
                break;
            case PlantState.BASE:
                if (m_bTrampIsNear == false)
                    AnimBaseToBulb();
                break;
            case PlantState.GROWTH:
                // The shrink countdown runs only here, after the one-second rain grace has expired
                // and no clip is playing. With the default 10 s, and once the grow clip has
                // finished, the plant starts shrinking about 11 s after the last rain.
                m_fRemainingTimeToShrink -= Time.deltaTime;
                if (m_fRemainingTimeToShrink <= 0.0f)
                    AnimShrink();
                break;
            default:
                break;
        }
    }

    public void Rain()
    {
        if (m_bIsInAnim == false)
        {
            switch (m_eState)
            {
                case PlantState.BULB:
                    AnimBulbToBase();
                    break;
                case PlantState.BASE:
                    AnimGrow();
                    break;
                default:
                    break;
            }
        }
        // Every rain call, even mid-animation, restarts the one-second grace and the full shrink
        // delay, so steady rain keeps the plant grown.
        m_fTimeWithoutRain = 1.0f;
        m_fRemainingTimeToShrink = m_fTimeToShrink;
    }

    private void TrampTriggered(GameObject obj)
    {
        m_bTrampIsNear = true;
    }

    private void TrampNotTriggered(GameObject obj)
    {
        m_bTrampIsNear = false;
    }

    private void AnimBulbToBase()
    {
        if (m_eState == PlantState.BULB)
        {
            PlayAnim(PlantState.BASE, m_ksBulbToBaseAnim, 1.0f, 0.0f);
            AudioManager.Play3DSound(mk_sPlantLeaf, transform);
        }

        // This sits outside the stage check, so the base collider is switched on even when the
        // plant is already past BULB.
        m_oBaseCollider.SetActive(true);
    }

    private void AnimBaseToBulb()
    {
        if (m_eState == PlantState.BASE)
        {
            // Plays BulbToBase backwards from its last frame (speed -1, time equal to the clip
            // length) to return to BULB.
            PlayAnim(PlantState.BULB, m_ksBulbToBaseAnim, -1.0f, m_fBulbToBaseLength);
        }

        m_oBaseCollider.SetActive(false);
    }

    private void AnimGrow()
    {
        if (m_eState == PlantState.BASE)
        {
            PlayAnim(PlantState.GROWTH, m_ksBaseToFinalAnim, 1.0f, 0.0f);
            AudioManager.Play3DSound(mk_sPlantGrow, transform);
        }

        m_oBaseCollider.SetActive(true);
    }

    private void AnimShrink()
    {
        if (m_eState == PlantState.GROWTH)
        {
            PlayAnim(PlantState.BASE, m_ksBaseToFinalAnim, -1.0f, m_fBaseToFinalLength);
            AudioManager.Play3DSound(mk_sPlantGrow, transform);
        }
    }

    /// <summary>
    /// Speed and start time are set before Play so a reversed clip starts from its end. The stage
    /// changes at once, and m_bIsInAnim blocks further transitions until Update sees the clip stop.
    /// </summary>
    private void PlayAnim(PlantState eState, string sName, float fSpeed, float fTime)
    {
        m_oPlantAnimationComponent[sName].speed = fSpeed;
        m_oPlantAnimationComponent[sName].time = fTime;
        m_oPlantAnimationComponent.Play(sName);
        m_bIsInAnim = true;
        m_eState = eState;
    }

}

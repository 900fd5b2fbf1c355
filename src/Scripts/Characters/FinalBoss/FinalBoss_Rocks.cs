/*
 * Drives a spinning ring of rock bullets for a boss phase. The ring spins up to a tuned speed,
 * slows so it comes to rest near a full turn once an attack is requested, then slides one chosen
 * rock out to a shoot point and fires it, and later fades that rock back in and slides it home.
 * Each frame Update integrates angular speed, turns the object about z, sets the wind material's
 * opacity from the speed and advances any rock slide with SmoothDamp. The cycle runs StartRotate,
 * then PrepareToAttack leading to OnStopRotate, then MoveAndShootRock raising OnShoot and later
 * OnRockBulletHide, and finally RestoreRockBullet ending in OnRestoreRockBullet. The boss's
 * eye-shot flags pick which tuning set and which rock pool apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBoss_Rocks : GameComponent
{
    /// <summary>
    /// These two layer numbers are handed together as an array to ShootRock in ShootTramp.
    /// </summary>
    private const int m_kiTrampLayer = 19;
    private const int m_kiIgnoreBoulder = 27;
    /// <summary>
    /// Shader float on the wind renderer's material; Fade writes the speed ratio into it, and Awake
    /// and Reset set it to 0.
    /// </summary>
    private const string m_ksSFXRocksWindAlpha = "_Alpha";
    /// <summary>
    /// Distance in local units under which a sliding rock is snapped onto its target and the slide
    /// ends.
    /// </summary>
    private const float m_kfDistThreshold = 0.05f;
    /// <summary>
    /// Number of re-rolls MoveAndShootRock makes when its pick is already shot; with 15, up to 16
    /// picks are tried in total.
    /// </summary>
    private const int m_kfSafetyLimit = 15;


    /// <summary>
    /// One timing entry per shot cycle; both values are used as SmoothDamp smooth times, so larger
    /// values give slower, softer slides.
    /// </summary>
    [System.Serializable]
    private class MoveShootPoint
    {
        public float m_fMoveToShootPointTime = 3.0f;                // Forward
        public float m_fMoveFromShootPointTime = 3.0f;              // Backward
    }


    /// <summary>
    /// Throwable rocks split by eye; Awake joins them left then right into one pool, and Activate
    /// picks the pool for the current eye state.
    /// </summary>
    [SerializeField][Header("Shoot")]
    private RockBullet[] m_aoCanShotRockBulletForLeftEye;
    [SerializeField]
    private RockBullet[] m_aoCanShotRockBulletForRightEye;
    /// <summary>
    /// The two-eye and one-eye lists share m_iMoveShootPointIndex, which wraps at the length of
    /// whichever list is in use.
    /// </summary>
    [SerializeField]
    private MoveShootPoint[] m_aoMoveShootPointTwoEyes;
    [SerializeField]
    private MoveShootPoint[] m_aoMoveShootPointOneEye;


    [SerializeField][Header("SFX")]
    private Renderer m_rSFX_RocksWind;
    [SerializeField]
    private ParticleSystem[] m_apsSFX_Rock_Explosion;


    [SerializeField][Header("General Links")]
    private MeshCollider m_oFinalBoss_RocksShield;
    [SerializeField]
    private MeshCollider m_oFinalBoss_FaceFakeShield;
    [SerializeField]
    private FinalBoss m_oFinalBoss;


    [SerializeField][Header("Tuning")]
    private float m_fAngularSpeedTwoEyes = 30.0f;               // Degree per second            // Normal Speed
    [SerializeField]
    private float m_fAngularSpeedOneEye = 30.0f;
    /// <summary>
    /// Accelerate tells ramp direction by matching the live acceleration against these values, so
    /// they are stored positive and decelerations are applied negated.
    /// </summary>
    [SerializeField]
    private float m_fAngularAccelerationTwoEyes = 15.0f;        // Degree per second square
    [SerializeField]
    private float m_fAngularDecelerationTwoEyes = 15.0f;        // Degree per second square
    [SerializeField]
    private float m_fAngularAccelerationOneEye = 15.0f;
    [SerializeField]
    private float m_fAngularDecelerationOneEye = 15.0f;
    [SerializeField]
    private float m_fForceShootRockBullet = 5000.0f;
    /// <summary>
    /// Added in Awake to this object's initial local z to form the point a rock slides out to
    /// before it is fired.
    /// </summary>
    [SerializeField]
    private float m_fZShootPoint = 2.0f;


    [SerializeField][Header("Sound")]
    private string m_sSound_sfx_boss_phase1_rock_movement = "sfx_boss_phase1_rock_movement";
    [SerializeField]
    private string m_sSound_sfx_boss_phase1_rock_throw = "sfx_boss_phase1_rock_throw";
    [SerializeField]
    private string m_sSound_sfx_boss_phase1_rock_hit = "sfx_boss_phase1_rock_hit";
    /// <summary>
    /// Bounds of the random wait before each rock bursts when SetRockBulletsActive(false) runs.
    /// </summary>
    [SerializeField]
    private float m_fMinDelayRockFinalExplosion = 0.1f;
    [SerializeField]
    private float m_fMaxDelayRockFinalExplosion = 0.6f;


    // Rock
    private RockBullet[] m_aoRockBullets;                       // Rock保存用(讓Rocks有效運作的最終陣列)
    private RockBullet[] m_aoAllCanShotRockBullet;              // Rocks可發射的所有Rock
    private RockBullet[] m_aoCanShotRockBullet;                 // Rocks可發射的Rock(RocksShield之後，會挑選旋轉角度內的Rock當成唯一可發射的)


    private Quaternion m_qInitRocksShieldRot;                   // 起始Rock轉盤(RocksShield)的角度
    private Vector3 m_v3InitRocksLocalPos;                      // 起始Rocks相對角度


    /// <summary>
    /// Added in Awake; plays the movement loop from StartRotate and is faded out when the ring
    /// reaches zero speed, or stopped at once on Reset.
    /// </summary>
    private AudioFade m_AudioFade_sfx_boss_phase1_rock_movement;


    private float m_fMoveShootPointTime = 0;                    // 射石頭的移動到 或 反射石頭回來的 射石位置所停的是秒
    private int m_iMoveShootPointIndex = 0;                     // 現在的移動陣列中的index
    private float m_fAngularMove;                               // 當前速度降到0所需旋轉的角度
    private float m_fStopFromAngle;                             // "準備攻擊"時，停下旋轉的起始角度


    private float m_fTargetAngularSpeed;                        // 旋轉角速度
    /// <summary>
    /// Speed applied each frame in degrees per second; Accelerate moves it toward
    /// m_fTargetAngularSpeed.
    /// </summary>
    private float m_fActualAngularSpeed;

    private float m_fInitAngularSpeed;                          // 降低角速度時的起始角速度
    private float m_fActualAngularAcceleration;                 // 旋轉角加速度(可為負值)
    private bool m_bAccelerate;                                 // 是否在加速or減速中

    private bool m_bPrepareToAttack;                            // 是否準備發動攻擊了
    private bool m_bFinishTheLoop;                              // 此圈轉盤(RocksShield)是否旋轉已完成

    private bool m_bActive = false;

    
    private bool m_bMoveToOrFromShootPointRockBullet;           // 正在射石頭的移動到 or 反射石頭回來的 射石位置
    private Vector3 m_v3MoveToOrFromShootPointRockBulletSpeed = Vector3.zero;

    private Vector3 m_v3ShootPoint = Vector3.zero;              // Rock的射石頭位置
    private Vector3 m_v3TargetPoint = Vector3.zero;             // 正在射石頭的移動目標點位置
    private Vector3 m_v3OrigRockBulletPosition = Vector3.zero;  // RocksShield內這顆石頭原本的位置
    /// <summary>
    /// Index into m_aoCanShotRockBullet of the rock in play; -1 means none, and InternalReset sets
    /// it back to -1.
    /// </summary>
    private int m_iRockBulletChoice = -1;

    /// <summary>
    /// These events mark steps of the attack cycle, and Reset sets every one of them to null.
    /// </summary>
    public System.Action OnStopRotate;
    public System.Action OnRestoreRockBullet;
    public System.Action OnShoot;
    public System.Action OnRockBulletHide;                      // 石頭被射出去
    private System.Action OnAfterMoveToOrFromShootPoint;        // 石頭移動之後要做什麼事， 射出去的回拉射出去 or 射出去之後回歸原位






    /// <summary>
    /// Caches start state before anything moves (shoot point, every child RockBullet, shield
    /// rotation, local position), so Reset can restore it later.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_v3ShootPoint = transform.localPosition;
        m_v3ShootPoint.z += m_fZShootPoint;


        m_aoRockBullets = gameObject.GetComponentsInChildren<RockBullet>();
        m_qInitRocksShieldRot = m_oFinalBoss_RocksShield.transform.localRotation;
        m_v3InitRocksLocalPos = gameObject.transform.localPosition;
        m_AudioFade_sfx_boss_phase1_rock_movement = gameObject.AddComponent<AudioFade>();



        // Left rocks come first: for example, 4 left and 3 right rocks give 7 slots, with the
        // right ones starting at index 4.
        m_aoAllCanShotRockBullet = new RockBullet[m_aoCanShotRockBulletForLeftEye.Length + m_aoCanShotRockBulletForRightEye.Length];
        m_aoCanShotRockBulletForLeftEye.CopyTo(m_aoAllCanShotRockBullet, 0);
        m_aoCanShotRockBulletForRightEye.CopyTo(m_aoAllCanShotRockBullet, m_aoCanShotRockBulletForLeftEye.Length);




        m_rSFX_RocksWind.material.SetFloat(m_ksSFXRocksWindAlpha, 0.0f);
    }

    
    
    protected override void OnEnable()
    {
        base.OnEnable();
        // Each eye-damage event from the boss restarts the shared timing index at 0; OnDisable
        // removes the handler again.
        m_oFinalBoss.OnDamageEyeEnter += ResetMoveShootPointIndex;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        m_oFinalBoss.OnDamageEyeEnter -= ResetMoveShootPointIndex;
    }
    protected override void Update()
    {
        // The stop check runs before speed is integrated, speed before rotation and rotation
        // before the rock slide; all of it is skipped while inactive or paused.
        if (m_bActive && !Paused)
        {
            if (m_bPrepareToAttack)
                CheckStopRotateForAttack();

            if (m_bAccelerate)
            {
                Accelerate();
                Fade();
                if (m_bPrepareToAttack)
                    CheckFinishLoopAndUpdateStopMove();
            }
            // Adds this frame's turn to the z angle and wraps it into 0–360, e.g. 350° + 20° gives
            // 10°, the range the stop checks compare against.
            gameObject.transform.localRotation = Quaternion.Euler(gameObject.transform.localRotation.eulerAngles.x,
                                                                  gameObject.transform.localRotation.eulerAngles.y,
                                                                  (gameObject.transform.localRotation.eulerAngles.z + m_fActualAngularSpeed * Time.deltaTime) % 360.0f);

            if (m_bMoveToOrFromShootPointRockBullet)
                MoveToOrFromShootPoint();
        }
    }




    

    /******************************/
    /*            Pause           */
    /******************************/
    protected override void Pause()
    {
        base.Pause();

        for (int i = 0; i < m_aoRockBullets.Length; i++)
            m_aoRockBullets[i].Pause();

        // Of the explosions only entry 0, the one given to fired rocks, is paused and resumed.
        if (m_apsSFX_Rock_Explosion[0].isPlaying)
            m_apsSFX_Rock_Explosion[0].Pause();
    }
    protected override void UnPause()
    {
        base.UnPause();

        for (int i = 0; i < m_aoRockBullets.Length; i++)
            m_aoRockBullets[i].UnPause();

        if (m_apsSFX_Rock_Explosion[0].isPaused)
            m_apsSFX_Rock_Explosion[0].Play();
    }



    /******************************/
    /*           Public           */
    /******************************/
    public void Activate()
    {
        m_bActive = true;

        m_oFinalBoss_FaceFakeShield.enabled = true;
        m_oFinalBoss_RocksShield.enabled = true;


        // Uses all rocks when no eye is shot, otherwise the other eye's rocks; with both eyes shot
        // the left-eye test matches first, so the right-eye rocks are used.
        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
            m_aoCanShotRockBullet = m_aoAllCanShotRockBullet;
        else if (m_oFinalBoss.IsLeftEyeShot)
            m_aoCanShotRockBullet = m_aoCanShotRockBulletForRightEye;
        else if (m_oFinalBoss.IsRightEyeShot)
            m_aoCanShotRockBullet = m_aoCanShotRockBulletForLeftEye;
    }



    public void Deactivate(bool bResetTransform = true)
    {
        // After the colliders are turned off, a full Reset runs, which also drops every event
        // subscription.
        m_oFinalBoss_FaceFakeShield.enabled = false;
        m_oFinalBoss_RocksShield.enabled = false;


        Reset(bResetTransform);
    }



    public void FadeAllRockBullets()
    {
        for (int i = 0; i < m_aoRockBullets.Length; i++)
            m_aoRockBullets[i].ForceFadeOut();
    }

    public void SetRockBulletsActive(bool bActive)
    {
        for (int i = 0; i < m_aoRockBullets.Length; i++)
        {
            // Each rock bursts after its own random delay, so they go off one after another; the
            // position is read now and passed by value, so the burst appears where the rock was at
            // this call.
            if (!bActive)
                StartCoroutine(PlaySFXRockExplosion(UnityEngine.Random.Range(m_fMinDelayRockFinalExplosion, m_fMaxDelayRockFinalExplosion), m_aoRockBullets[i].transform.position, m_apsSFX_Rock_Explosion[i], m_aoRockBullets[i].gameObject));
            else
                m_aoRockBullets[i].gameObject.SetActive(true);
        }
    }
    private IEnumerator PlaySFXRockExplosion(float fTime, Vector3 v3Pos, ParticleSystem oFX, GameObject obj)
    {
        yield return new WaitForSeconds(fTime);

        oFX.transform.position = v3Pos;
        oFX.Play();
        obj.SetActive(false);
    }













    /* 隱藏alert狀態，將準備攻擊、停下此圈轉盤(RocksShield)旋轉、還原Rock()這三件事依照情況啟動，而不是直接就當成這一圈旋轉中的Rock發射 */
    public void PrepareToAttack()
    {
        m_bPrepareToAttack = true;
        // At full speed Update only runs this check while a ramp is active, so this call is what
        // sets the stop angle for the current speed.
        CheckFinishLoopAndUpdateStopMove();
    }

    public void RestoreRockBullet()
    {
        FadeInRockBullet();
    }
    /// <summary>
    /// Needs m_iRockBulletChoice from MoveAndShootRock still set, so no StartRotate, StopRotate or
    /// Reset may come between them; the handler removes itself and runs once per restore.
    /// </summary>
    private void FadeInRockBullet()
    {
        m_aoCanShotRockBullet[m_iRockBulletChoice].OnFinishFade += ReadyForRestoreRockBullet;
        m_aoCanShotRockBullet[m_iRockBulletChoice].ForceFadeIn();
    }
    private void ReadyForRestoreRockBullet()
    {
        m_aoCanShotRockBullet[m_iRockBulletChoice].OnFinishFade -= ReadyForRestoreRockBullet;

        // Slides the rock back to where it sat in the shield, using the backward time of the
        // current timing entry.
        m_v3TargetPoint = m_v3OrigRockBulletPosition;
        m_bMoveToOrFromShootPointRockBullet = true;

        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
        {
            m_fMoveShootPointTime = m_aoMoveShootPointTwoEyes[m_iMoveShootPointIndex].m_fMoveFromShootPointTime;
            // The index advances once per out-and-back cycle and wraps: with 3 entries it runs 0,
            // 1, 2, then 0. With both eyes shot neither branch runs, so the previous time is kept
            // and the index stays.
            m_iMoveShootPointIndex++;
            if (m_iMoveShootPointIndex == m_aoMoveShootPointTwoEyes.Length)
                ResetMoveShootPointIndex();
        }
        else if ((m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot) ||
                 (!m_oFinalBoss.IsLeftEyeShot && m_oFinalBoss.IsRightEyeShot))
        {
            m_fMoveShootPointTime = m_aoMoveShootPointOneEye[m_iMoveShootPointIndex].m_fMoveFromShootPointTime;
            m_iMoveShootPointIndex++;
            if (m_iMoveShootPointIndex == m_aoMoveShootPointOneEye.Length)
                ResetMoveShootPointIndex();
        }


        OnAfterMoveToOrFromShootPoint = RockBulletRestored;
    }
    private void RockBulletRestored()
    {
        // Undoes the turn MoveAndShootRock gave the shield to line up the chosen rock.
        m_oFinalBoss_RocksShield.transform.localRotation = m_qInitRocksShieldRot;


        m_iRockBulletChoice = -1;


        if (OnRestoreRockBullet != null)
            OnRestoreRockBullet();
    }



    public void MoveAndShootRock()
    {
        int i = 0;
        // Integer Random.Range excludes the max, so picks run from 0 to Length-1; if every pick
        // was already shot, a warning is logged and that rock is used anyway.
        m_iRockBulletChoice = UnityEngine.Random.Range(0, m_aoCanShotRockBullet.Length);
        for (; m_aoCanShotRockBullet[m_iRockBulletChoice].IsShot &&
               i < m_kfSafetyLimit; i++)
            m_iRockBulletChoice = UnityEngine.Random.Range(0, m_aoCanShotRockBullet.Length);
        if (m_aoCanShotRockBullet[m_iRockBulletChoice].IsShot)
            UnityEngine.Debug.LogWarning("Rock Bullet shot by Final Boss is already been shot! Need a bigger rock bullet pool");


        OnAfterMoveToOrFromShootPoint = ShootTramp;
        // The home position is saved before the slide overwrites localPosition, since
        // RockBulletRestored and Reset need it.
        m_v3OrigRockBulletPosition = m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition;

        // Turns the shield about z by the angle VectorUtils.Angle gives for the rock's normalized
        // local position against the shield's negated up and forward axes.
        float fAngle = VectorUtils.Angle(-m_oFinalBoss_RocksShield.transform.up, -m_oFinalBoss_RocksShield.transform.forward, m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition.normalized);
        m_oFinalBoss_RocksShield.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, fAngle);

        m_v3TargetPoint = m_v3ShootPoint;
        m_bMoveToOrFromShootPointRockBullet = true;



        // The outward time comes from the current entry; the index is advanced only on the way
        // back.
        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
            m_fMoveShootPointTime = m_aoMoveShootPointTwoEyes[m_iMoveShootPointIndex].m_fMoveToShootPointTime;
        else if ((m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot) ||
                 (!m_oFinalBoss.IsLeftEyeShot && m_oFinalBoss.IsRightEyeShot))
            m_fMoveShootPointTime = m_aoMoveShootPointOneEye[m_iMoveShootPointIndex].m_fMoveToShootPointTime;
    }


    private void CheckFinishLoopAndUpdateStopMove()
    {
        float fActualAngularDecel = 0.0f;
        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
            fActualAngularDecel = m_fAngularDecelerationTwoEyes;
        else if ((m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot) ||
                 (!m_oFinalBoss.IsLeftEyeShot && m_oFinalBoss.IsRightEyeShot))
            fActualAngularDecel = m_fAngularDecelerationOneEye;

        // Stopping distance under constant deceleration, v²/(2a): with 30°/s and 15°/s² it is
        // 0.5·15·(30/15)² = 30°, so slowing must start at 330° to come to rest near 360°.
        m_fAngularMove = 0.5f * fActualAngularDecel * Mathf.Pow((m_fActualAngularSpeed / fActualAngularDecel), 2);
        m_fStopFromAngle = 360.0f - m_fAngularMove;
        // Already past the stop angle in this turn means stopping now would overshoot, so
        // CheckStopRotateForAttack waits for the next turn.
        if (gameObject.transform.rotation.eulerAngles.z > m_fStopFromAngle)
            m_bFinishTheLoop = true;
    }



    private void ShootTramp()
    {
        // The handler is added per shot and removes itself, so each fired rock raises
        // OnRockBulletHide once.
        m_aoCanShotRockBullet[m_iRockBulletChoice].OnHide += RockBulletHide;
        m_aoCanShotRockBullet[m_iRockBulletChoice].ShootRock(m_oFinalBoss.transform,
                                                                             TrampController.HeapPosition,
                                                                             m_fForceShootRockBullet,
                                                                             true,
                                                                             true,
                                                                             false,
                                                                             true,
                                                                             true,
                                                                             m_sSound_sfx_boss_phase1_rock_hit,
                                                                             new int[]{ m_kiTrampLayer,
                                                                                        m_kiIgnoreBoulder },
                                                                             m_apsSFX_Rock_Explosion[0]);
        if (OnShoot != null)
            OnShoot();
        AudioManager.Play3DSound(m_sSound_sfx_boss_phase1_rock_throw, transform);
    }
    private void RockBulletHide()
    {
        m_aoCanShotRockBullet[m_iRockBulletChoice].OnHide -= RockBulletHide;

        if (OnRockBulletHide != null)
            OnRockBulletHide();
    }


    public void StartRotate()
    {
        // Attack, slide and choice state are cleared but the current speed is kept, so a start
        // from part speed ramps up from there.
        InternalReset(false);


        // With both eyes shot neither branch runs, so no ramp is set and the ring keeps its speed.
        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
            AccelerateOrDecelerateSetting(m_fAngularSpeedTwoEyes,
                                          m_fAngularAccelerationTwoEyes,
                                          m_fAngularDecelerationTwoEyes);
        else if ((m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot) ||
                 (!m_oFinalBoss.IsLeftEyeShot && m_oFinalBoss.IsRightEyeShot))
            AccelerateOrDecelerateSetting(m_fAngularSpeedOneEye,
                                          m_fAngularAccelerationOneEye,
                                          m_fAngularDecelerationOneEye);


        m_AudioFade_sfx_boss_phase1_rock_movement.PlayAndFadeIn(m_sSound_sfx_boss_phase1_rock_movement,
                                                                transform.position,
                                                                false);


    }
    private void StopRotate()
    {
        InternalReset(false);


        // Ramps toward 0 with the current eye set's deceleration, and Accelerate raises
        // OnStopRotate at zero; if the speed is already 0, no ramp starts and the event is not
        // raised.
        if (!m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot)
            AccelerateOrDecelerateSetting(0.0f,
                                          m_fAngularAccelerationTwoEyes,
                                          m_fAngularDecelerationTwoEyes);
        else if ((m_oFinalBoss.IsLeftEyeShot && !m_oFinalBoss.IsRightEyeShot) ||
                 (!m_oFinalBoss.IsLeftEyeShot && m_oFinalBoss.IsRightEyeShot))
            AccelerateOrDecelerateSetting(0.0f,
                                          m_fAngularAccelerationOneEye,
                                          m_fAngularDecelerationOneEye);


    }

    
    /// <summary>
    /// Two-step gate: while m_bFinishTheLoop is set it waits for the angle to wrap below the stop
    /// angle, then crossing above it calls StopRotate, which clears m_bPrepareToAttack so this
    /// fires once per attack.
    /// </summary>
    private void CheckStopRotateForAttack()
    {
        // 準備射擊時，還沒可以停下切入Trigger轉盤角度的一圈
        if (m_bFinishTheLoop)
            // 新的一圈裡，就轉出Trigger角度去，到下一個角度
            if (gameObject.transform.rotation.eulerAngles.z < m_fStopFromAngle)
                m_bFinishTheLoop = false;
        // 已經可以停止的一圈卻還繼續轉下去
        if (!m_bFinishTheLoop)
            // 停止，不再轉動
            if (gameObject.transform.rotation.eulerAngles.z > m_fStopFromAngle)
                StopRotate();
    }
    private void MoveToOrFromShootPoint()
    {
        // SmoothDamp carries its velocity across frames in a field; the smooth time is the current
        // entry's time.
        m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition = Vector3.SmoothDamp(m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition, 
                                                                                                m_v3TargetPoint, 
                                                                                                ref m_v3MoveToOrFromShootPointRockBulletSpeed, 
                                                                                                m_fMoveShootPointTime);
        if (Vector3.Distance(m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition, m_v3TargetPoint) <= m_kfDistThreshold)
        {
            m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition = m_v3TargetPoint; // 保險判斷之後，位置歸位

            m_bMoveToOrFromShootPointRockBullet = false;
            // Zeroed so the next slide does not start with this slide's leftover velocity; the
            // pending callback then runs once and is cleared.
            m_v3MoveToOrFromShootPointRockBulletSpeed = Vector3.zero;

            if (OnAfterMoveToOrFromShootPoint != null)
            {
                OnAfterMoveToOrFromShootPoint();
                OnAfterMoveToOrFromShootPoint = null;
            }
        }
    }
    private void Accelerate()
    {
        m_fActualAngularSpeed += m_fActualAngularAcceleration * Time.deltaTime;


        // Ramp direction is read from which tuning value the live acceleration equals, and the
        // speed is clamped once it overshoots: at 15°/s² toward 30°/s it passes 30 after about 2 s
        // and is set to 30.
        if (((m_fActualAngularAcceleration == m_fAngularAccelerationTwoEyes) && (m_fActualAngularSpeed > m_fTargetAngularSpeed)) ||
            ((m_fActualAngularAcceleration == -m_fAngularDecelerationTwoEyes) && (m_fActualAngularSpeed < m_fTargetAngularSpeed)) ||
            ((m_fActualAngularAcceleration == m_fAngularAccelerationOneEye) && (m_fActualAngularSpeed > m_fTargetAngularSpeed)) ||
            ((m_fActualAngularAcceleration == -m_fAngularDecelerationOneEye) && (m_fActualAngularSpeed < m_fTargetAngularSpeed)))
        {
            m_fActualAngularSpeed = m_fTargetAngularSpeed;
            m_bAccelerate = false;
            // Only a ramp down to zero counts as a stop: it raises OnStopRotate and fades out the
            // movement sound.
            if (m_fTargetAngularSpeed == 0.0f)
            {
                if (OnStopRotate != null)
                    OnStopRotate();

                m_AudioFade_sfx_boss_phase1_rock_movement.FadeOutAndStop();
            }
        }
    }
    private void Fade()
    {
        // During a ramp opacity is speed/target when speeding up and speed/start speed when
        // slowing, e.g. slowing from 30 at speed 15 gives 0.5; with no ramp it is 0 after slowing
        // and 1 after speeding up.
        float fFadeValue = 0.0f;
        if (m_bAccelerate)
        {
            if (m_fActualAngularAcceleration < 0.0f)
                fFadeValue = (m_fActualAngularSpeed / m_fInitAngularSpeed);
            else
                fFadeValue = (m_fActualAngularSpeed / m_fTargetAngularSpeed);
        }
        else
        {
            if (m_fActualAngularAcceleration < 0.0f)
                fFadeValue = 0.0f;
            else
                fFadeValue = 1.0f;
        }


        m_rSFX_RocksWind.material.SetFloat(m_ksSFXRocksWindAlpha, fFadeValue);
    }
    private void AccelerateOrDecelerateSetting(float fTargetAngularSpeed, float fActualAngularAccel, float fActualAngularDecel)
    {
        m_fTargetAngularSpeed = fTargetAngularSpeed;
        // When the speed already equals the target neither branch runs, leaving m_bAccelerate as
        // InternalReset left it, false; the start speed is stored only for slowing, because Fade
        // divides by it then.
        if (m_fActualAngularSpeed > fTargetAngularSpeed)
        {
            m_bAccelerate = true;
            m_fInitAngularSpeed = m_fActualAngularSpeed;
            m_fActualAngularAcceleration = -fActualAngularDecel;
        }
        else if (m_fActualAngularSpeed < fTargetAngularSpeed)
        {
            m_bAccelerate = true;
            m_fActualAngularAcceleration = fActualAngularAccel;
        }
    }


    private void InternalReset(bool bResetSpeedAndAccel)
    {
        // With false only flags, slide state and the rock choice are cleared and the ring keeps
        // spinning; with true, speed, target and acceleration also go to 0.
        if (bResetSpeedAndAccel)
        {
            m_fActualAngularSpeed = 0.0f;
            m_fTargetAngularSpeed = 0.0f;
            m_fActualAngularAcceleration = 0.0f;
        }

        m_bAccelerate = false;
        m_bPrepareToAttack = false;
        m_bFinishTheLoop = false;


        m_bMoveToOrFromShootPointRockBullet = false;
        m_v3MoveToOrFromShootPointRockBulletSpeed = Vector3.zero;


        m_v3TargetPoint = Vector3.zero;
        m_v3OrigRockBulletPosition = Vector3.zero;


        m_iRockBulletChoice = -1;
    }
    private void ResetMoveShootPointIndex()
    {
        m_iMoveShootPointIndex = 0;
    }
    public void Reset(bool bResetTransform = true)
    {
        if (m_AudioFade_sfx_boss_phase1_rock_movement != null)
            m_AudioFade_sfx_boss_phase1_rock_movement.FadeOutAndStop(0.0f);


        // All subscriptions are dropped here, so owners must subscribe again after Reset or
        // Deactivate.
        OnStopRotate = null;
        OnRestoreRockBullet = null;
        OnShoot = null;
        OnAfterMoveToOrFromShootPoint = null;
        OnRockBulletHide = null;

        m_rSFX_RocksWind.material.SetFloat(m_ksSFXRocksWindAlpha, 0.0f);


        m_bActive = false;


        m_oFinalBoss_RocksShield.transform.localRotation = m_qInitRocksShieldRot;


        if (bResetTransform)
        {
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            gameObject.transform.localPosition = m_v3InitRocksLocalPos;
        }


        ResetMoveShootPointIndex();


        // The null checks let Reset run when these fields have not been filled.
        if (m_aoRockBullets != null)
            for (int i = 0; i < m_aoRockBullets.Length; i++)
                m_aoRockBullets[i].Reset();
        // A rock caught mid-slide is put home here, before InternalReset(true) clears the choice
        // and saved position this step reads.
        if (m_iRockBulletChoice != -1)
            m_aoCanShotRockBullet[m_iRockBulletChoice].transform.localPosition = m_v3OrigRockBulletPosition;


        InternalReset(true);



        if (m_apsSFX_Rock_Explosion != null)
            for (int i = 0; i < m_apsSFX_Rock_Explosion.Length; i++)
            {
                // Each explosion is stopped, its particles cleared and moved back to its parent's
                // local origin.
                m_apsSFX_Rock_Explosion[i].Stop();
                m_apsSFX_Rock_Explosion[i].Clear();
                m_apsSFX_Rock_Explosion[i].transform.localPosition = Vector3.zero;
            }
    }



    /******************************/
    /*            getter          */
    /******************************/
    public bool IsActive { get { return m_bActive; } }
}

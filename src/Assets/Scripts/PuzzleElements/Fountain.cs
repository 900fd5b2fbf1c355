/*
 * Fountain puzzle: rain on it runs water particles and a flow sound. Once the pool transform rises
 * to a set height, it starts a cinematic and plays the door animation after a delay. When the
 * cinematic finishes, completion is saved and mask input is turned on. If completion is already
 * saved, Start snaps the door open and hides the listed objects. Restart undoes the saved
 * completion.
 */
using UnityEngine;

public class Fountain : WaterSimplyRainCollision {

    /// <summary>
    /// Each rain hit resets a countdown to this value. Water keeps running until no hit arrives for
    /// this long.
    /// </summary>
    private const float mk_fTimeBeforeStopParticleSpawn = 0.5f;
    private const float mk_fParticleSpawnFrequency = 0.16f;
    private const float mk_fDoorOpenAnimatoinDelay = 1.66f;
    private const string mk_sFountainPuzzle = "Level_1_FountainPuzzle";
    private const string mk_sDoorOpenAnimation = "WoodBridgeOpen";
    private const string mk_sWaterFallSound = "sfx_ambience_water_flow";

    private Quaternion m_oOriginalDoorRotation;
    private Vector3 m_vOriginalDoorPosition;
    [SerializeField]
    private ParticleSystem[] m_aoWaterParticles;
    [SerializeField]
    private int m_iParticleSpawnCount;
    [SerializeField]
    private Transform m_oPoolTransform;
    [SerializeField]
    private float m_fHeightForTriggerOpening;
    [SerializeField]
    private Animation m_oDoor;
    [SerializeField]
    private string m_sDoorOpenSound = "sfx_ambience_bridge_fall";
    [SerializeField]
    private Cinematic m_oCinematic;
    [SerializeField]
    private GameObject[] m_aoOjectsToDeactivateIfAllreadyDone;
    [SerializeField]
    private NewMaskInput m_oMaskInput;

    private AudioFade m_oAudioFade;
    private Timer m_oTimer;
    private float m_fTimeSinceLastRainHit;
    private bool m_bDoorOpen = false;

    protected override void Awake() {
        base.Awake();
        // World pose saved so GameRestarted can put the door back.
        m_oOriginalDoorRotation = m_oDoor.transform.rotation;
        m_vOriginalDoorPosition = m_oDoor.transform.position;
        m_oTimer = gameObject.AddComponent<Timer>();
        m_oAudioFade = gameObject.AddComponent<AudioFade>();
    }

    protected override void Start() {
        base.Start();

        if(LantaRa.SaveLoad.GetInt(mk_sFountainPuzzle, 0) == 1) {
            m_bDoorOpen = true;
            m_oDoor.Play();
            // A normalized time of 1 shows the door's open end pose at once.
            m_oDoor[mk_sDoorOpenAnimation].normalizedTime = 1f;
            for(int i = 0; i < m_aoOjectsToDeactivateIfAllreadyDone.Length; ++i) {
                m_aoOjectsToDeactivateIfAllreadyDone[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The base is not called. This override subscribes to the GameManager events itself.
    /// </summary>
    protected override void OnEnable() {
        GameManager.OnGameStarted += GameStarted;
        GameManager.OnGameFinished += GameFinished;
        GameManager.OnGameStopped += GameStopped;
        GameManager.OnGameRestarted += GameRestarted;
        GameManager.OnPause += Pause;
        GameManager.OnUnPause += UnPause;
    }

    protected override void OnDisable() {
        GameManager.OnGameStarted -= GameStarted;
        GameManager.OnGameFinished -= GameFinished;
        GameManager.OnGameStopped -= GameStopped;
        GameManager.OnGameRestarted -= GameRestarted;
        GameManager.OnPause -= Pause;
        GameManager.OnUnPause -= UnPause;
    }

    protected override void Update() {
        base.Update();
        if(!Paused)
        {
            ComputeParticleSpawn();

            if (!m_bDoorOpen)
            {
                CheckDoor();
            }
        }
    }

    /// <summary>
    /// The base is not called. The door pose is restored, the saved completion is cleared and
    /// hidden objects are shown again.
    /// </summary>
    protected override void GameRestarted() {
        m_oDoor.transform.rotation = m_oOriginalDoorRotation;
        m_oDoor.transform.position = m_vOriginalDoorPosition;
        LantaRa.SaveLoad.SetInt(mk_sFountainPuzzle, 0);
        for(int i = 0; i < m_aoOjectsToDeactivateIfAllreadyDone.Length; ++i) {
            m_aoOjectsToDeactivateIfAllreadyDone[i].SetActive(true);
        }
        m_bDoorOpen = false;
    }

    private void CheckDoor()
    {
        // Compares the pool's world height. Setting m_bDoorOpen makes this run only once.
        if (m_oPoolTransform.position.y >= m_fHeightForTriggerOpening)
        {
            // The door animation starts 1.66 s after the cinematic begins.
            m_oTimer.Start(mk_fDoorOpenAnimatoinDelay, OpenDoorAnimation);
            m_oCinematic.StartCinematic();
            m_oCinematic.OnCinematicFinished += CinematicFinished;
            m_bDoorOpen = true;
        }
    }

    private void OpenDoorAnimation() {
        m_oDoor.Play();
        AudioManager.Play3DSoundAtPosition(m_sDoorOpenSound, m_oDoor.transform.position);
    }

    //se encarga de los intervalos de spawn visibles de partículas del agua
    private void ComputeParticleSpawn() {
        // Example: after a hit sets 0.5, about 30 frames at 60 fps pass without hits before the
        // water stops.
        if(m_fTimeSinceLastRainHit > 0) {
            m_fTimeSinceLastRainHit -= Time.deltaTime;
            if(m_fTimeSinceLastRainHit <= 0) {
                for(int i = 0; i < m_aoWaterParticles.Length; i++) {
                    m_aoWaterParticles[i].Stop(true);
                    // FadeOutAndStop is called once per particle system inside the loop.
                    m_oAudioFade.FadeOutAndStop();
                }
            } else {     
                for(int i = 0; i < m_aoWaterParticles.Length; i++) {
                    if(!m_aoWaterParticles[i].isPlaying) {
                        // The sound fade-in is started for each particle system that is not
                        // already playing.
                        m_oAudioFade.PlayAndFadeIn(mk_sWaterFallSound, transform.position, false);
                        m_aoWaterParticles[i].Play();
                    }
                }
            }
        }
    }

    private void CinematicFinished() {
        // Unsubscribing first prevents a later cinematic end from saving again.
        m_oCinematic.OnCinematicFinished -= CinematicFinished;
        LantaRa.SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
        LantaRa.SaveLoad.SetInt(mk_sFountainPuzzle, 1);
        m_oMaskInput.ActivateMaskInput();
    }

    protected override void OnParticleCollision(GameObject other) {
        // Particle hits and cloud rain both refresh the same countdown.
        m_fTimeSinceLastRainHit = mk_fTimeBeforeStopParticleSpawn;
    }

    public override void CloudRainCollision(CloudState eCloudState) {
        m_fTimeSinceLastRainHit = mk_fTimeBeforeStopParticleSpawn;
    }
}

/*
 * Plays character sounds and dust effects from animation events: footsteps, climbing, hanging,
 * grabbing and one-off action sounds. A short downward raycast from a foot or hand bone finds the
 * surface below, and the hit collider's tag is stored as the last terrain type; Sand and Rock hits
 * also spawn a dust effect. The footstep and climb methods pick a terrain-specific sound group
 * from that stored value. Sounds go through AudioManager's 3D playback, placed at this object or
 * at the foot or hand that triggered them.
 */
using UnityEngine;

public class AudioAndFXAnimationEvents : BaseComponent
{
    #region CONSTANTS

    private const float mk_fMinDistanceForStepSound = 0.33f;
    /// <summary>
    /// PlayClimb plays the climb VO only when Random.value is at least this, so about three climbs
    /// in four have a voice line.
    /// </summary>
    private const float mk_fMinChanceForPlayVO = 0.25f;
    private const string mk_sSoundHangClimb_Rope = "sfx_char_ladder_climb";
    private const string mk_sSoundHangClimb_Rock = "sfx_char_ladder_rock_climb";
    /// <summary>
    /// Indexed by the current ladder's LadderType as an int: 0 plays the rock climb sound, 1 and 2
    /// play the rope sound, and higher values play nothing.
    /// </summary>
    private readonly string[] mk_asHangClimbSounds = { mk_sSoundHangClimb_Rock, mk_sSoundHangClimb_Rope, mk_sSoundHangClimb_Rope };
    #endregion

    #region SERIALIZED FIELDS
    // Variables que queremos visibles e inicializadas en el inspector

    [SerializeField]
    GameObject m_oLeftFoot;

    [SerializeField]
    GameObject m_oRightFoot;

    [SerializeField]
    GameObject m_oLeftHandIndex3;

    [SerializeField]
    GameObject m_oRightHandIndex3;

    [SerializeField]
    private string m_sChar_climb_VO_Sound = "sfx_char_vo_climb";

    [SerializeField]
    private string m_sChar_fs_rock_Sound;

    [SerializeField]
    private string m_sChar_fs_sand_Sound;

    [SerializeField]
    private string m_sChar_fs_wood_Sound;

    [SerializeField]
    private string m_sChar_fs_water_Sound;

    [SerializeField]
    private string m_sChar_fs_crystal_Sound;

    [SerializeField]
    private string m_sChar_fs_grass_Sound;

    [SerializeField]
    private string m_sChar_hang_Sound;

    [SerializeField]
    private string m_sChar_grab_Sound;

    [SerializeField]
    private string m_sChar_respawn_Sound;

    [SerializeField]
    private string m_sChar_godState_on_Sound;

    [SerializeField]
    private string m_sChar_godState_off_Sound;

    [SerializeField]
    private string m_sChar_interact_side_Sound;

    [SerializeField]
    private string m_sChar_swim_Sound;

    [SerializeField]
    private string m_sChar_powers_get_Sound;

    [SerializeField]
    private string m_sChar_idle_mask_dance_Sound;

    [SerializeField]
    private string m_sChar_swimIdle_Sound;

    [SerializeField]
    private string m_sChar_climb_water_Sound;

    [SerializeField]
    private string m_sChar_climb_rock_Sound;

    [SerializeField]
    private string m_sChar_climb_sand_Sound;

    [SerializeField]
    private string m_sChar_climb_wood_Sound;

    [SerializeField]
    private string m_sChar_climb_crystal_Sound;

    [SerializeField]
    private LayerMask m_lmCollisionMask;

    /// <summary>
    /// Lifts the ray start above the bone so surfaces the bone has slightly sunk into are still
    /// hit.
    /// </summary>
    private readonly Vector3 mk_vFootOffset = new Vector3(0, 0.5f, 0);

    [SerializeField]
    private bool m_bDebugRaycasts = false;
    #endregion

    #region FIELDS
    /// <summary>
    /// Once set, nothing in this class clears it.
    /// </summary>
    private bool m_bDontPlaySFX = false;

    /// <summary>
    /// Starts null; null, empty and unknown values all fall to the default case and play the rock
    /// sounds.
    /// </summary>
    string m_sLastTerrainType;

    GameObject m_oLastFoot;

    /// <summary>
    /// Reused by every raycast; only the collider tag is read from it.
    /// </summary>
    RaycastHit m_oHit;
    #endregion

    /// <summary>
    /// Turns off dust effects and terrain tracking only; footstep and climb sounds still play,
    /// using the terrain stored before this call.
    /// </summary>
    public void DontPlaySFX()
    {
        m_bDontPlaySFX = true;
    }

    #region AUDIOMANAGER

    /// <summary>
    /// Playing the sound with the Master Audio controller
    /// </summary>
    /// <param name="sSoundGroupName">the Master Audio sound group to play</param>
    public void PlayAnimationSound(string sSoundGroupName)
    {
        AudioManager.Play3DSound(sSoundGroupName, transform);
    }

    /// <summary>
    /// Stopping the sound with the Master Audio controller
    /// </summary>
    /// <param name="sSoundGroupName">the Master Audio sound group to stop</param>
    public void StopAnimationSound(string sSoundGroupName)
    {
        AudioManager.Stop3DSound(sSoundGroupName, transform);
    }

    void PlayClimbOutOfPool()
    {
        PlayAnimationSound(m_sChar_climb_water_Sound);
    }

    void PlaySwimIdle()
    {
        PlayAnimationSound(m_sChar_swimIdle_Sound);
    }

    void PlayDancingWithTheMask()
    {
        PlayAnimationSound(m_sChar_idle_mask_dance_Sound);
    }

    void PlayPowerAcquisition()
    {
        PlayAnimationSound(m_sChar_powers_get_Sound);
    }

    void PlaySwim()
    {
        PlayAnimationSound(m_sChar_swim_Sound);
    }

    void PlayInteraction()
    {
        PlayAnimationSound(m_sChar_interact_side_Sound);
    }

    void PlayMaskOn()
    {
        PlayAnimationSound(m_sChar_godState_on_Sound);
    }

    void PlayMaskOff()
    {
        // Stops the god-state loop first so it does not overlap the off sound.
        StopAnimationSound(m_sChar_godState_on_Sound);
        PlayAnimationSound(m_sChar_godState_off_Sound);
    }

    void PlayRespawn()
    {
        PlayAnimationSound(m_sChar_respawn_Sound);
    }

    void PlayClimb()
    {
        // Uses the terrain from the most recent hand or foot raycast, since climbing casts no ray
        // of its own; Grass has no climb sound and uses rock.
        switch (m_sLastTerrainType)
        {
            case "Sand":
                AudioManager.Play3DSound(m_sChar_climb_sand_Sound, transform);
                break;
            case "Rock":
                AudioManager.Play3DSound(m_sChar_climb_rock_Sound, transform);
                break;
            case "Wood":
                AudioManager.Play3DSound(m_sChar_climb_wood_Sound, transform);
                break;
            case "Crystal":
                AudioManager.Play3DSound(m_sChar_climb_crystal_Sound, transform);
                break;
            default:
                AudioManager.Play3DSound(m_sChar_climb_rock_Sound, transform);
                break;
        }

        if (Random.value >= mk_fMinChanceForPlayVO)
        {
            AudioManager.Play3DSound(m_sChar_climb_VO_Sound, transform);
        }
    }

    void PlayHangRightHand()
    {
        RaycastToPlaySFX(m_oRightHandIndex3);
    }

    void PlayHangLeftHand()
    {
        RaycastToPlaySFX(m_oLeftHandIndex3);
    }

    void PlayGrab()
    {
        // Both hands are cast, so if both hit, the left hand's surface is the terrain stored last.
        RaycastToPlaySFX(m_oRightHandIndex3);
        RaycastToPlaySFX(m_oLeftHandIndex3);
    }

    public void PlayLeftFootstep()
    {
        PlayFootstepSound(m_oLeftFoot);
    }

    public void PlayRightFootstep()
    {
        PlayFootstepSound(m_oRightFoot);
    }

    void ClimbLadderHandEvent()
    {
        Ladder oLadder = TrampController.CurrentLadder;

        // Does nothing when no ladder is current.
        if (oLadder != null && (int)oLadder.LadderType < mk_asHangClimbSounds.Length)
        {
            AudioManager.Play3DSound(mk_asHangClimbSounds[(int)oLadder.LadderType], m_oLeftHandIndex3.transform);
        }
    }
    #endregion

    void PlayFootstepSound(GameObject oFoot)
    {
        // Ignores a second event for the same foot in a row, so only alternating steps play.
        if (m_oLastFoot != oFoot)
        {
            m_oLastFoot = oFoot;

            // No sound is played when the ray finds nothing, for example while airborne.
            if (RaycastToPlaySFX(oFoot))
            {
                // In water the raycast skipped PlaySFX, so the terrain is unchanged and the water
                // sound is used instead.
                if (TrampController.IsInWater)
                {
                    AudioManager.Play3DSound(m_sChar_fs_water_Sound, oFoot.transform);
                }
                else
                {
                    switch (m_sLastTerrainType)
                    {
                        case "Sand":
                            AudioManager.Play3DSound(m_sChar_fs_sand_Sound, oFoot.transform);
                            break;
                        case "Rock":
                            AudioManager.Play3DSound(m_sChar_fs_rock_Sound, oFoot.transform);
                            break;
                        case "Wood":
                            AudioManager.Play3DSound(m_sChar_fs_wood_Sound, oFoot.transform);
                            break;
                        case "Crystal":
                            AudioManager.Play3DSound(m_sChar_fs_crystal_Sound, oFoot.transform);
                            break;
                        case "Grass":
                            AudioManager.Play3DSound(m_sChar_fs_grass_Sound, oFoot.transform);
                            break;
                        default:
                            AudioManager.Play3DSound(m_sChar_fs_rock_Sound, oFoot.transform);
                            break;
                    }
                }
            }
        }
    }

    bool RaycastToPlaySFX(GameObject obj)
    {
        if (m_bDebugRaycasts)
            Debug.DrawRay(obj.transform.position, Vector3.down * mk_fMinDistanceForStepSound, Color.magenta, 1.0f);

        // The ray starts 0.5 above the bone and runs 0.33 + 0.5 = 0.83, so it finds ground up to
        // 0.33 below the bone.
        if (Physics.Raycast(obj.transform.position + mk_vFootOffset, Vector3.down, out m_oHit, mk_fMinDistanceForStepSound + mk_vFootOffset.y, m_lmCollisionMask))
        {
            if (!TrampController.IsInWater)
            {
                PlaySFX(obj.transform.position, m_oHit.collider.gameObject.tag);
            }

            // True on any hit, even in water, so callers know a surface was found.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Plays the SFX.
    /// </summary>
    void PlaySFX(Vector3 v3Pos, string sTag)
    {
        // Returning here also skips the terrain update below.
        if (m_bDontPlaySFX)
        {
            return;
        }

        switch (sTag)
        {
            case "Sand":
                m_sLastTerrainType = "Sand";

                this.SFXManager.Play(SFXEnum.DUST_SAND_DRAG, v3Pos, false);

                break;
            case "Rock":
                m_sLastTerrainType = "Rock";

                this.SFXManager.Play(SFXEnum.DUST_ROCK_DRAG, v3Pos, false);

                break;
            case "Wood":

                m_sLastTerrainType = "Wood";

                break;
            case "Crystal":

                m_sLastTerrainType = "Crystal";

                break;
            case "Grass":

                m_sLastTerrainType = "Grass";

                break;
            default:

                // Clears the terrain so a tag from an earlier surface is not reused.
                m_sLastTerrainType = string.Empty;

                break;
        }
    }

    protected override void OnEnable() {

    }

    protected override void OnDisable() {

    }
}

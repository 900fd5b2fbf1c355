/*
 * Holds references to the scene's shared managers (game, respawn, mask, sound, GPowerManager,
 * camera, input and joystick navigation) and to the FSMTrampController and its Transform, each
 * exposed through a read-only property. The references come only from serialized fields set in the
 * Inspector, so a property returns null if its field was left empty. BaseComponent reads these
 * properties to reach the managers.
 */
using UnityEngine;

using PRIRALIX;
using LantaRa.InputSystem;

public class Keeper : MonoBehaviour
{
    #region Attributes, properties
    public GameManager GameManager
    {
        get { return m_oGameManager; }
    }
    /// <summary>
    /// Every entry follows the same pattern: a private serialized field filled in the Inspector and
    /// a getter-only property, so other scripts can read the reference but never replace it.
    /// </summary>
    [SerializeField]
    private GameManager m_oGameManager;

    public RespawnManager RespawnManager
    {
        get { return m_oRespawnManager; }
    }
    [SerializeField]
    private RespawnManager m_oRespawnManager;

    public MaskManager MaskManager
    {
        get { return m_oMaskManager; }
    }
    [SerializeField]
    private MaskManager m_oMaskManager;

    public SFXManager SFXManager
    {
        get { return m_oSFXManager; }
    }
    [SerializeField]
    private SFXManager m_oSFXManager;

    public GPowerManager GPManager
    {
        get { return m_oGPManager; }
    }
    [SerializeField]
    private GPowerManager m_oGPManager;

    public FSMTrampController TrampController
    {
        get { return m_oTrampController; }
    }
    [SerializeField]
    private FSMTrampController m_oTrampController;

    public Transform TrampTransform
    {
        get { return m_oTrampTransform; }
    }
    [SerializeField]
    private Transform m_oTrampTransform;

    public Camera_Manager CameraManager
    {
        get { return m_oCameraManager; }
    }
    [SerializeField]
    private Camera_Manager m_oCameraManager;

    public InputManager InputSystem
    {
        get { return m_oInputSystem; }
    }
    [SerializeField]
    private InputManager m_oInputSystem;

    public JoystickNavigation JoystickNavigation
    {
        get { return m_oJoystickNavigation; }
    }
    [SerializeField]
    private JoystickNavigation m_oJoystickNavigation;
    #endregion
}

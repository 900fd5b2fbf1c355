/*
 * Turns touch, mouse, jump-command and stick input into walk and jump orders for the tramp
 * controller, following a saved touch input type: gesture, virtual stick or gamepad. In gesture
 * mode, a tap-up is projected onto the tap plane and becomes either a walk target or a jump up,
 * left or right, while the selected finger carries a GOTOPOINT effect. In stick mode,
 * StickManager's OnStick drives walking through a curve on the stick's x, and a right-half touch
 * or the jump command jumps toward the stick's side. Touching the tramp itself stops movement and
 * suspends the stick until the next release. Pause and god mode disable input; input-system state
 * changes call Reset.
 */
using LantaRa;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIRALIX
{
    public class TrampPlayerInput :  BaseCharacterInput
    {
        /// <summary>
        /// This save key is exposed through TouchInputTypeKey; the stick manager reads the same
        /// key.
        /// </summary>
        private static string mk_sTouchInputType = "TouchInputType";

        [Header("Character")]
        [SerializeField]
        private FSMTrampController m_oTrampController;
        [SerializeField]
        private Transform m_oTransform;
        [SerializeField]
        private Collider m_oCollider;
        [Header("Stick Tuning")]
        [SerializeField]
        private AnimationCurve m_acVSGroundMoveMapping;
        [Header("Stick Manager")]
        [SerializeField]
        private StickManager m_oStickManager;
        [Header("Touch Gesture")]
        [SerializeField]
        private float m_fMinDistanceForTapVerticalJump = 1.0f;
        /// <summary>
        /// This is the minimum absolute stick x for a jump to go sideways instead of up.
        /// </summary>
        [SerializeField]
        private float m_fMinVSDistanceForTapVerticalJump = 1.0f;
        [Header("Tutorial")]
        [SerializeField]
        private TriggerFXByTramp m_oTrampFXSystem;
        [Header("Tutorial ANDROID")]
        [SerializeField]
        private GameObject[] m_aoTouchTutorialObjects_Android;
        [SerializeField]
        private GameObject[] m_aoSecondTouchTutorialObjects_Android;
        [SerializeField]
        private GameObject[] m_aoVSTutorialObjects_Android;
        [SerializeField]
        private GameObject[] m_aoSecondVSTutorialObjects_Android;
        [SerializeField]
        private BasedOnSpawnPoint m_oFirstReferenceProgression_Android;
        [SerializeField]
        private BasedOnSpawnPoint m_oSecondReferenceProgression_Android;
        [Header("Tutorial ANDROID_TV")]
        [SerializeField]
        private GameObject[] m_aoVSTutorialObjects;
        [SerializeField]
        private GameObject[] m_aoSecondVSTutorialObjects;
        [SerializeField]
        private GameObject[] m_aoOtherVSTutorialObjects;
        [SerializeField]
        private BasedOnSpawnPoint m_oFirstReferenceProgression;
        [SerializeField]
        private BasedOnSpawnPoint m_oSecondReferenceProgression;
        [Header("Misc")]
        [SerializeField]
        private NewMaskInput m_oMaskInput;
        [SerializeField]
        private bool m_bDebug;

        private TouchInputType m_eCurrentInput;
        private bool m_bActive = true;

        /// <summary>
        /// m_bSelected and m_iID hold the touch that owns the stick or gesture. SelectID takes only
        /// the first touch, and it keeps ownership until DeselectID sets m_iID back to -1.
        /// </summary>
        private bool m_bSelected;
        private int m_iID;
        /// <summary>
        /// This is set when a touch lands on the tramp. The next UpTouch clears it and reactivates
        /// the stick, unless the mask manager is in god state.
        /// </summary>
        private bool m_bReactivateStick;

        /// <summary>
        /// These Y offsets are set by SetPointPositionYOffset. MovePoint adds one to a tap's
        /// height, depending on the tap's side, to decide between walking and jumping.
        /// </summary>
        private float m_fRightDirectionOffset;
        private float m_fLeftDirectionOffset;

        /// <summary>
        /// This is the world offset from the tramp for stick targets, and both x and y are used. A
        /// right target is position + (100, 100, 0), a left one position - (100, 100, 0).
        /// </summary>
        private readonly Vector3 mk_vPointSMoveDistance = new Vector3(100.0f, 100.0f, 0.0f);
        private Vector3 m_vLastSPosition;
        /// <summary>
        /// This is the touch ID that last triggered a jump. ResetSJumpButton sets it to -1, and
        /// ScreenDeselectVS compares released IDs against it.
        /// </summary>
        private int m_iJumpButtonID;

        /// <summary>
        /// There is one slot per finger ID: the spawned GOTOPOINT object and its SFXManager index.
        /// An index of -1 marks an empty slot.
        /// </summary>
        private struct FingerSFX
        {
            public GameObject m_oSFX;
            public int m_iSFXID;
        }

        private FingerSFX[] m_aoFingerSFX;

        /// <summary>
        /// Finger IDs of 10 or more never get an effect slot.
        /// </summary>
        private const int mk_iMaxFingers = 10;

        protected override void Awake()
        {
            base.Awake();

            // INVALID never matches a saved type, so the first CheckType always switches mode.
            m_eCurrentInput = TouchInputType.INVALID;
            m_aoFingerSFX = new FingerSFX[mk_iMaxFingers];
            for (int i = 0; i < mk_iMaxFingers; ++i)
            {
                // Slots are marked empty with -1 because the default 0 could be a real effect
                // index.
                m_aoFingerSFX[i].m_iSFXID = -1;
            }

            m_vLastSPosition = Vector3.zero;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.TAPUP, LantaRa.InputSystem.eInputCommand.TOUCH, new LantaRa.InputSystem.InputEvent(MovePoint));
            InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(DownTouch));
            InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.JUMP, new LantaRa.InputSystem.InputEvent(DownJump));
            InputSystem.InputDispatcher.RegisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.UP, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(UpTouch));

            // Both events run Reset, which drops the selected stick touch, the jump touch and all
            // finger effects.
            InputSystem.OnStateChanged += Reset;
            InputSystem.OnInputDeactivate += Reset;

            m_oStickManager.OnStick += MoveDir;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.TAPUP, LantaRa.InputSystem.eInputCommand.TOUCH, new LantaRa.InputSystem.InputEvent(MovePoint));
            InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(DownTouch));
            InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.DOWN, LantaRa.InputSystem.eInputCommand.JUMP, new LantaRa.InputSystem.InputEvent(DownJump));
            InputSystem.InputDispatcher.DeregisterTo(LantaRa.InputSystem.eInputState.HUMANSTATE, LantaRa.InputSystem.eInputType.UP, LantaRa.InputSystem.eInputCommand.TOUCH_VIRTUAL_STICK, new LantaRa.InputSystem.InputEvent(UpTouch));

            InputSystem.OnStateChanged -= Reset;
            InputSystem.OnInputDeactivate -= Reset;

            m_oStickManager.OnStick -= MoveDir;
        }

        protected override void Start()
        {
            base.Start();
            CheckType();
        }

        protected override void GodModeStarted()
        {
            InternalDisable();
        }

        protected override void GodModeFinished()
        {
            InternalEnable();
        }

        protected override void Pause()
        {
            InternalDisable();
        }

        protected override void UnPause()
        {
            InternalEnable();

            // The saved type is read again after unpausing, so a type changed while paused takes
            // effect.
            CheckType();
        }

        private void MoveDir(Vector3 v3Point, int iID, Vector3 v3LastStickPos)
        {
            // Stick moves are ignored while inactive, during the transition to god state, or in
            // gesture mode. Gamepad mode still passes.
            if (!m_bActive || m_oMaskInput.IsInTransitionToGodState || m_eCurrentInput == TouchInputType.GESTURE)
                return;

            // A stick touch over the tramp stops movement and turns the stick off. UpTouch turns
            // it back on through m_bReactivateStick.
            if (m_oMaskInput.IsTrampSelected(v3Point))
            {
                m_bReactivateStick = true;
                m_oStickManager.DeactivateStick();

                m_oTrampController.StopMovement();

                return;
            }

            if (m_bDebug)
            {
                Debug.Log("MoveDir v3Point.x = " + v3Point.x + " iID = " + iID + " m_vLastSPosition.x = " + m_vLastSPosition.x + " m_bSelected = " + m_bSelected);
            }

            // The first stick touch becomes the selected one, which later lets JumpPoint jump
            // toward the stick's side.
            SelectID(iID);

            m_vLastSPosition = v3LastStickPos;
            m_oTrampController.SetStickDirection(m_vLastSPosition);

            // The curve maps the stick's absolute x to a movement scale. A result below
            // float.Epsilon leaves the tramp in place, though the stick direction was still passed
            // on above.
            float fVSGroundMovement = m_acVSGroundMoveMapping.Evaluate(Mathf.Abs(m_vLastSPosition.x));

            if (fVSGroundMovement >= float.Epsilon)
            {
                // Worked example: stick x = -0.8 and a curve value of 0.5 give the target position
                // - (50, 50, 0).
                Vector3 v3Point3D = m_oTransform.position + (m_vLastSPosition.x >= 0 ? mk_vPointSMoveDistance * fVSGroundMovement : mk_vPointSMoveDistance * -fVSGroundMovement);

                m_oTrampController.GoToPoint(v3Point3D);
            }
        }

        private void JumpPoint(Vector3 v3Point, int iID)
        {
            if (!m_bActive)
                return;

            if (m_oMaskInput.IsTrampSelected(v3Point))
            {
                m_bReactivateStick = true;
                m_oStickManager.DeactivateStick();

                m_oTrampController.StopMovement();

                return;
            }

            // The touch is stored so that releasing it in ScreenDeselectVS clears the jump touch.
            m_iJumpButtonID = iID;

            // With a stick touch selected, the jump follows the stick's side through Jump. Without
            // one, it goes straight up from the current position.
            if (m_bSelected)
            {
                Jump();
            }
            else
            {
                m_oTrampController.JumpToDirection(FSMCharController.JumpDirection.UP, m_oTransform.position);
            }
        }

        private void DownTouch(Vector3 v3Point, int iID)
        {
            if (m_bActive)
            {
                // Touch input is routed by the current input type, and gamepad type does nothing
                // here. Mouse input always goes to JumpPoint, and other controllers are ignored.
                switch (InputSystem.GetCurrentInputControllerProcessed())
                {
                    case eInputController.TOUCH:
                    {
                        switch (m_eCurrentInput)
                        {
                            case TouchInputType.GESTURE:
                                ScreenSelectG(v3Point, iID);
                                break;
                            case TouchInputType.VIRTUAL_STICK:
                                ScreenSelectVS(v3Point, iID);
                                break;
                        }

                        break;
                    }
                    case eInputController.MOUSE:
                    {
                        JumpPoint(v3Point, iID);
                        break;
                    }
                }
            }
        }

        private void Jump()
        {
            // Worked example with the default threshold of 1.0: x = 1.2 jumps right toward
            // position + (100, 100, 0), while x = 0.5 jumps straight up.
            if (Mathf.Abs(m_vLastSPosition.x) >= m_fMinVSDistanceForTapVerticalJump)
            {
                FSMCharController.JumpDirection eDir = m_vLastSPosition.x > 0 ? FSMCharController.JumpDirection.RIGHT : FSMCharController.JumpDirection.LEFT;
                Vector3 v3Point3D = m_oTransform.position + ((eDir == FSMCharController.JumpDirection.RIGHT) ? mk_vPointSMoveDistance : -mk_vPointSMoveDistance);

                m_oTrampController.JumpToDirection(eDir, v3Point3D);
            }
            else
            {
                m_oTrampController.JumpToDirection(FSMCharController.JumpDirection.UP, m_oTransform.position);
            }
        }

        private void DownJump(Vector3 v3Point, int iID)
        {
            if (m_bActive)
            {
                Jump();
            }
        }

        private void UpTouch(Vector3 v3Point, int iID)
        {
            if (m_bActive)
            {
                switch (InputSystem.GetCurrentInputControllerProcessed())
                {
                    case eInputController.TOUCH:
                    {
                        switch (m_eCurrentInput)
                        {
                            case TouchInputType.GESTURE:
                                ScreenDeselectG(v3Point, iID);
                                break;
                            case TouchInputType.VIRTUAL_STICK:
                                ScreenDeselectVS(v3Point, iID);
                                break;
                        }

                        break;
                    }
                }

                // This check runs after any release while active, whatever the controller. It
                // turns the stick back on only outside god state.
                if (m_bReactivateStick)
                {
                    m_bReactivateStick = false;

                    if (!MaskManager.IsInGodState)
                    {
                        m_oStickManager.ActivateStick();
                    }
                }
            }
        }

        private void ScreenSelectVS(Vector3 v3Point, int iID)
        {
            float fXPosition = v3Point.x;
            // Only touches strictly right of HalfScreenX act as a jump; other touches are left to
            // the stick manager.
            if (fXPosition > m_oStickManager.HalfScreenX)
            {
                JumpPoint(v3Point, iID);
            }
        }

        private void ScreenDeselectVS(Vector3 v3Point, int iID)
        {
            // The released ID decides what happens: the stick owner resets movement, and the jump
            // touch clears the jump ID. Any other ID does nothing.
            if (iID == m_iID)
            {
                ResetStick();
            }
            else if (iID == m_iJumpButtonID)
            {
                ResetSJumpButton();
            }
        }

        private void ResetStick()
        {
            DeselectID();

            m_oTrampController.StopMovement();
            // Both the controller's stick direction and the cached position are zeroed, so a later
            // Jump goes straight up.
            m_oTrampController.SetStickDirection(Vector3.zero);
            m_vLastSPosition = Vector3.zero;
        }

        private void ResetSJumpButton()
        {
            m_iJumpButtonID = -1;
        }

        private void ResetAllSFX()
        {
            for (int i = 0; i < mk_iMaxFingers; ++i)
            {
                if (m_aoFingerSFX[i].m_iSFXID != -1)
                {
                    ResetSFX(i);
                }
            }
        }

        private void ResetSFX(int iID)
        {
            // The slot is emptied after the effect is stopped, so ResetAllSFX and ScreenSelectG
            // treat it as free.
            SFXManager.Stop(SFXEnum.GOTOPOINT, m_aoFingerSFX[iID].m_iSFXID, false);

            m_aoFingerSFX[iID].m_oSFX = null;
            m_aoFingerSFX[iID].m_iSFXID = -1;
        }

        private void Reset()
        {
            if (m_bSelected)
            {
                ResetStick();
            }

            if (m_iJumpButtonID != -1)
            {
                ResetSJumpButton();
            }

            ResetAllSFX();
        }

        private void TouchGestureUpdate()
        {
            // Finger effects follow their fingers only while a gesture touch is selected.
            if (m_bSelected)
            {
                UpdateSFXPositions();
            }
        }

        private void MovePoint(Vector3 v3Point, int iID)
        {
            if (InputSystem.GetCurrentInputControllerProcessed() == eInputController.TOUCH)
            {
                if (!m_bActive || m_eCurrentInput != TouchInputType.GESTURE)
                    return;

                Vector3 v3PosOnPlane = GetPosOnTapInputPlane(v3Point);

                // A tap counts as a jump once its height plus the side offset reaches the top of
                // the collider. Example: tramp at y 0 with height 2 and offset 0.5; a tap at y 1
                // gives 1.5 and walks, a tap at y 2 gives 2.5 and jumps.
                float fYJumpLimit = m_oTransform.position.y + m_oCollider.bounds.size.y;
                float fDirectionOffsetY = v3PosOnPlane.x > m_oTransform.position.x ? m_fRightDirectionOffset : m_fLeftDirectionOffset;

                float fYPosition = (v3PosOnPlane.y + fDirectionOffsetY);
                if (fYPosition < fYJumpLimit)
                {
                    m_oTrampController.GoToPoint(v3PosOnPlane);
                }
                else
                {
                    // For a jump, a horizontal distance under m_fMinDistanceForTapVerticalJump
                    // (default 1) goes straight up, for example a tap 0.6 to the side. Wider taps
                    // jump toward the tap's side.
                    float fHorizontalMovement = Mathf.Abs(v3PosOnPlane.x - m_oTransform.position.x);
                    if (fHorizontalMovement < m_fMinDistanceForTapVerticalJump)
                    {
                        m_oTrampController.JumpToDirection(FSMCharController.JumpDirection.UP, v3PosOnPlane);
                    }
                    else
                    {
                        if (v3PosOnPlane.x > m_oTransform.position.x)
                        {
                            m_oTrampController.JumpToDirection(FSMCharController.JumpDirection.RIGHT, v3PosOnPlane);
                        }
                        else
                        {
                            m_oTrampController.JumpToDirection(FSMCharController.JumpDirection.LEFT, v3PosOnPlane);
                        }
                    }
                }
            }
        }

        private void SelectID(int iID)
        {
            if (!m_bSelected)
            {
                m_iID = iID;
                m_bSelected = true;
            }
        }

        private void DeselectID()
        {
            if (m_bSelected)
            {
                m_iID = -1;
                m_bSelected = false;
            }
        }

        private void ScreenSelectG(Vector3 v3Point, int iID)
        {
            SelectID(iID);

            // The slot is chosen by the selected m_iID, not by this touch's ID. While one finger
            // is selected, another finger therefore adds no effect.
            if (m_iID < mk_iMaxFingers && m_aoFingerSFX[m_iID].m_iSFXID == -1)
            {
                Vector3 v3PosOnPlane = GetPosOnTapInputPlane(v3Point);

                m_aoFingerSFX[m_iID].m_iSFXID = SFXManager.Play(SFXEnum.GOTOPOINT, v3PosOnPlane, true);
                m_aoFingerSFX[m_iID].m_oSFX = SFXManager.GetSFX(SFXEnum.GOTOPOINT, m_aoFingerSFX[m_iID].m_iSFXID);
            }
        }

        private void ScreenDeselectG(Vector3 v3Point, int iID)
        {
            if (iID == m_iID)
            {
                DeselectID();
            }

            // The slot freed is the released ID's, guarded by the same 10-finger bound.
            if (iID < mk_iMaxFingers && m_aoFingerSFX[iID].m_iSFXID != -1)
            {
                ResetSFX(iID);
            }
        }

        private Vector3 GetPosOnTapInputPlane(Vector3 v3Pos)
        {
            Ray oRay = Camera.main.ScreenPointToRay(v3Pos);
            float fDist = 0.0f;

            // The returned point lies along the screen ray from Camera.main, at the distance
            // Raycast wrote for the tap plane.
            m_oTapInputPlane.Raycast(oRay, out fDist);

            return oRay.GetPoint(fDist);
        }

        private void SwithToVirtualStick()
        {
            m_eCurrentInput = TouchInputType.VIRTUAL_STICK;
            m_oTrampController.ActivateVirtualStick();
        }

        private void SwithToTouchGesture()
        {
            m_eCurrentInput = TouchInputType.GESTURE;
            m_oTrampController.DeactivateVirtualStick();
        }

        private void CheckType()
        {
            // An unsaved value defaults to GESTURE, and a stored int is cast directly to the enum.
            TouchInputType eStoredType = (TouchInputType)LantaRa.SaveLoad.GetInt(TouchInputTypeKey, (int)TouchInputType.GESTURE);

            if (eStoredType != m_eCurrentInput)
            {
                switch (eStoredType)
                {
                    // Gamepad mode shows the stick tutorial but does not call ActivateVirtualStick
                    // on the controller.
                    case TouchInputType.GAMEPAD:
                        m_eCurrentInput = TouchInputType.GAMEPAD;
                        ShowTutorial(true);
                        break;
                    case TouchInputType.VIRTUAL_STICK:
                        SwithToVirtualStick();
                        ShowTutorial(true);
                        break;
                    default:
                        SwithToTouchGesture();
                        ShowTutorial(false);
                        break;
                }
            }
        }

        private void ShowTutorial(bool VS)
        {
            // Each tutorial group is updated only while its reference spawn point has not fired.
            // VS true shows the stick objects, hides the touch objects and stops the tramp hint
            // FX; VS false does the opposite.
            if (m_oFirstReferenceProgression_Android != null && !m_oFirstReferenceProgression_Android.IsSpawnPointFired)
            {
                for(int i = 0; i < m_aoTouchTutorialObjects_Android.Length; ++i)
                {
                    if (m_aoTouchTutorialObjects_Android[i] != null)
                    {
                        m_aoTouchTutorialObjects_Android[i].SetActive(!VS);
                    }
                }

                for (int i = 0; i < m_aoVSTutorialObjects_Android.Length; ++i)
                {
                    if (m_aoVSTutorialObjects_Android[i] != null)
                    {
                        m_aoVSTutorialObjects_Android[i].SetActive(VS);
                    }
                }

                if (m_oTrampFXSystem != null)
                {
                    if (VS)
                    {
                        m_oTrampFXSystem.StopFX();
                    }
                    else
                    {
                        m_oTrampFXSystem.PlayFX();
                    }
                }
            }

            if(m_oSecondReferenceProgression_Android != null && !m_oSecondReferenceProgression_Android.IsSpawnPointFired)
            {
                for (int i = 0; i < m_aoSecondTouchTutorialObjects_Android.Length; ++i)
                {
                    if (m_aoSecondTouchTutorialObjects_Android[i] != null)
                    {
                        m_aoSecondTouchTutorialObjects_Android[i].SetActive(!VS);
                    }
                }

                for (int i = 0; i < m_aoSecondVSTutorialObjects_Android.Length; ++i)
                {
                    if (m_aoSecondVSTutorialObjects_Android[i] != null)
                    {
                        m_aoSecondVSTutorialObjects_Android[i].SetActive(VS);
                    }
                }
            }
        }

        public void StopSFX()
        {
            ResetAllSFX();
        }

        private void UpdateSFXPositions()
        {
            PointerEventData pointer;

            for (int i = 0; i < mk_iMaxFingers; ++i)
            {
                if (m_aoFingerSFX[i].m_iSFXID != -1)
                {
                    // The finger ID doubles as the pointer index; the effect stays in place if no
                    // pointer data is returned.
                    if (InputSystem.GetPointerEventData(i, out pointer))
                    {
                        m_aoFingerSFX[i].m_oSFX.transform.position = GetPosOnTapInputPlane(pointer.position);
                    }
                }
            }
        }

        public void Enable()
        {
            InternalEnable();

            // Unlike InternalEnable, the public Enable also reactivates and resets the stick;
            // Disable mirrors this.
            m_oStickManager.ActivateAndResetStick();
        }

        private void InternalEnable()
        {
            m_bActive = true;
            DeselectID();
            ResetSJumpButton();
        }

        public void Disable()
        {
            InternalDisable();

            m_oStickManager.DeactivateAndResetStick();
        }

        private void InternalDisable()
        {
            m_bActive = false;

            DeselectID();
            ResetSJumpButton();
            StopSFX();

            m_vLastSPosition = Vector3.zero;
            m_oTrampController.SetStickDirection(Vector3.zero);
        }

        /// <summary>
        /// Clears the same state as InternalDisable but leaves m_bActive unchanged, so input keeps
        /// working.
        /// </summary>
        public void Discard()
        {
            DeselectID();
            ResetSJumpButton();
            StopSFX();

            m_vLastSPosition = Vector3.zero;
            m_oTrampController.SetStickDirection(Vector3.zero);
        }

        public void SetPointPositionYOffset(float fRigthOffset, float fLeftOffset)
        {
            m_fRightDirectionOffset = fRigthOffset;
            m_fLeftDirectionOffset = fLeftOffset;
        }

        public bool IsValidVSDirectionForMove()
        {
            // True when the curve gives a nonzero value for the current stick x, meaning MoveDir
            // would move the tramp.
            return m_acVSGroundMoveMapping.Evaluate(Mathf.Abs(m_vLastSPosition.x)) != 0.0f;
        }

        public static string TouchInputTypeKey { get { return mk_sTouchInputType; } }
    }
}

/*
 * Handles the character going into and coming out of a portal, chosen by the portalIn entry of the
 * data passed to EnterBegin. Going in plays a sound and counts the entry in the statistics when
 * present. After a delay it either loads another level, or teleports the character and camera to
 * the destination portal and fires the PortalOut trigger. Coming out plays the exit sound, tells
 * the portal, clears the target portal and resets the fall height. The target portal in the tramp
 * data must stay set from entry until the out branch clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRALIX
{
    public class CharStateTrampPortal : FSMCharState
    {
        private const string mk_sGoToPortalOut = "PortalOut";
        private const string mk_sPortalInData = "portalIn";

        private const string mk_sState = "TrampPortal";

        private const string mk_sLastSpawnPointOnLevel = "LastSpawnPointOnLevel_";

        private const string mk_sPortalInSound = "sfx_char_portalIn";
        private const string mk_sPortalOutSound = "sfx_char_portalOut";

        [SerializeField]
        private GameManager m_oGameManager;

        [SerializeField]
        private Camera_Manager m_oCameraManager;

        [SerializeField]
        private CharRotation m_oCharRotation;

        [SerializeField]
        private Statistics m_oStats;

        [SerializeField]
        private float m_fTimeBeforeMoveToPortal = 1.0f;

        private FSMTrampData m_oTrampData;

        private bool m_bPortalInAnimation;

        private Timer m_oTimer;

        protected override void SetupStateType()
        {
            m_sState = mk_sState;

            m_oTimer = gameObject.AddComponent<Timer>();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            m_oTrampData = m_oCharData as FSMTrampData;
        }

        public override void EnterBegin(Dictionary<string, string> dicData)
        {
            base.EnterBegin(dicData);

            m_bPortalInAnimation = false;

            if (dicData.ContainsKey(mk_sPortalInData))
            {
                // bool.Parse accepts only true or false, ignoring case and surrounding spaces, and
                // throws on any other text; a missing entry leaves the flag false, which takes the
                // out branch.
                m_bPortalInAnimation = bool.Parse(dicData[mk_sPortalInData]);
            }

            // Portal out
            if (!m_bPortalInAnimation)
            {

                AudioManager.Play3DSound(mk_sPortalOutSound, m_oTargetTransform);

                m_oTrampData.m_oTargetPortal.ExitFromThePortal();
                m_oTrampData.m_oTargetPortal = null;

                // Resets the fall reference to the exit point, so later landing checks measure the
                // drop since leaving the portal rather than since the last ground before entering.
                LastGroundedHeight = Position.y;
            }
            else
            {
                AudioManager.Play3DSound(mk_sPortalInSound, m_oTargetTransform);

                // The delay lets the portal-in animation play before the level changes or the
                // character is moved.
                if (m_oTrampData.m_oTargetPortal.IsChangeLevelPortal)
                {
                    m_oTimer.Start(m_fTimeBeforeMoveToPortal, LoadNextLevel);
                }
                else
                {
                    m_oTimer.Start(m_fTimeBeforeMoveToPortal, MoveTramp);
                }
                if (m_oStats != null)
                {
                    m_oStats.EnterInPortal();
                }
            }
        }

        public override void EnterEnd()
        {
            base.EnterEnd();

            if (m_bPortalInAnimation)
            {
                // Runs at the end of the enter transition, only for the way in, so the portal
                // learns of the entry after the state has settled.
                m_oTrampData.m_oTargetPortal.EnterIntoThePortal();
            }
        }

        public override void Reset()
        {
            base.Reset();

            m_oAnimator.ResetTrigger(mk_sGoToPortalOut);
        }

        private void MoveTramp()
        {
			// Both the transform and the state's Position get the destination point so the two
			// agree.
			Vector3 vPortalDestination = m_oTrampData.m_oTargetPortal.DestinationPortal.PointToReach;
			m_oTargetTransform.position = vPortalDestination;
			Position = vPortalDestination;

			Vector3 vCameraDestination = m_oCameraManager.transform.position;
			// The camera shifts by the offset between the two portals, keeping its framing. For
			// example, a camera at (0,5,-10), a source portal at (2,0,0) and a destination at
			// (12,3,0) give an offset of (10,3,0) and a camera at (10,8,-10).
			vCameraDestination += m_oTrampData.m_oTargetPortal.DestinationPortal.transform.position - m_oTrampData.m_oTargetPortal.transform.position;
			m_oCameraManager.ForceCameraPosition( vCameraDestination );

			m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, 0.0f, true);

            SetTrigger(mk_sGoToPortalOut);
        }

        private void LoadNextLevel()
        {
            // When the portal names a spawn point, it is saved under the prefix plus the target
            // level name before loading; a level called Cave gives the key
            // LastSpawnPointOnLevel_Cave.
            if (m_oTrampData.m_oTargetPortal.LevelToLoadSpawnPoint != string.Empty)
            {
                LantaRa.SaveLoad.SetString(mk_sLastSpawnPointOnLevel + m_oTrampData.m_oTargetPortal.LevelToLoadFromPortal, m_oTrampData.m_oTargetPortal.LevelToLoadSpawnPoint);
            }
            m_oGameManager.LoadLevel(m_oTrampData.m_oTargetPortal.LevelToLoadFromPortal);
        }
    }
}

using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// Tuning of the gestures the input types recognise. Distances are in screen-normalised units (1 = the
    /// screen's width or height), times in seconds.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        #region Attributes, properties
        [SerializeField]
        private float m_fTapMaxTime = 0.35f;

        [SerializeField]
        private float m_fTapMaxDistance = 0.04f;

        [SerializeField]
        private float m_fFlickMaxTime = 0.4f;

        [SerializeField]
        private float m_fFlickMinDistance = 0.08f;

        [SerializeField]
        private float m_fStickSqrDeadZone = 0.0025f;

        /// <summary>
        /// Longest press that still counts as a tap.
        /// </summary>
        public float TapMaxTime
        {
            get { return m_fTapMaxTime; }
        }

        /// <summary>
        /// Farthest a pointer may move and still tap.
        /// </summary>
        public float TapMaxDistance
        {
            get { return m_fTapMaxDistance; }
        }

        /// <summary>
        /// Longest swipe that still counts as a flick.
        /// </summary>
        public float FlickMaxTime
        {
            get { return m_fFlickMaxTime; }
        }

        /// <summary>
        /// Shortest swipe that counts as a flick.
        /// </summary>
        public float FlickMinDistance
        {
            get { return m_fFlickMinDistance; }
        }

        /// <summary>
        /// Squared length under which a stick counts as centred.
        /// </summary>
        public float StickSqrDeadZone
        {
            get { return m_fStickSqrDeadZone; }
        }
        #endregion
    }
}

/*
 * Scene singleton that holds the checking switch and density material set in the inspector.
 * TexelDensityChecker components read both in Start to decide whether to swap their materials.
 */
using UnityEngine;

namespace LantaRa
{
    public class TextureDensityManager : Singleton<TextureDensityManager>
    {
        [SerializeField]
        private bool m_bChecking;

        [SerializeField]
        private Material m_matDensity;

        #region Public Getters & Setters

        public bool IsChecking
        {
            get
            {
                return m_bChecking;
            }
        }

        public Material DensityMaterial
        {
            get
            {
                return m_matDensity;
            }
        }

        #endregion
    }
}

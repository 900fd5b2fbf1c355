/*
 * When the TextureDensityManager singleton has checking on, swaps every material on this object's
 * renderer for a copy of the manager's density material. Each copy keeps the original main texture
 * and tiling. A missing density material, renderer or material is logged as an error and leaves
 * the object unchanged.
 */
using UnityEngine;

namespace LantaRa
{
    public class TexelDensityChecker : MonoBehaviour
    {
        private Material m_matDensity;
        
        private Renderer m_scpRenderer;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // Do nothing if the instance is not checking the density
            if (!Singleton<TextureDensityManager>.Instance.IsChecking)
            {
                return;
            }

            m_matDensity = Singleton<TextureDensityManager>.Instance.DensityMaterial;
            
            if (m_matDensity == null)
            {
                Debug.LogError("TextureDensityChecker - OBJ: " + this.gameObject.name + " - Density Material is null!");
                return;
            }

            m_scpRenderer = gameObject.GetComponent<Renderer>();
            if (m_scpRenderer == null)
            {
                Debug.LogError("TextureDensityChecker - OBJ: " + this.gameObject.name + " - The obj has no Render!");
                return;
            }

            if (m_scpRenderer.materials == null || m_scpRenderer.materials.Length <= 0)
            {
                Debug.LogError("TextureDensityChecker - OBJ: " + this.gameObject.name + " - The obj has no Material!");
                return;
            }

            //switch original material for our checker one
            int iMatCount = m_scpRenderer.materials.Length;
            Material[] aMats = new Material[iMatCount];
            for (int i = 0; i < iMatCount; i++)
            {
                // Each slot gets its own material so it can hold that slot's texture. One shared
                // material would show the same texture in every slot.
                aMats[i] = new Material(m_matDensity);

                // The tiling scale is copied so the density view matches how the texture is really
                // tiled.
                aMats[i].mainTextureScale = m_scpRenderer.materials[i].mainTextureScale;
                aMats[i].mainTexture = m_scpRenderer.materials[i].mainTexture;
            }

            m_scpRenderer.materials = aMats;
        }

        #region Event Callbacks

        protected virtual void OnEnable()
        {
            
        }

        protected virtual void OnDisable()
        {
        }

        #endregion
    }
}

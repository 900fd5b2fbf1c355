using UnityEngine;

/// <summary>
/// Helpers on material arrays
/// </summary>
public static class MaterialArrayUtility
{
    /// <summary>
    /// Leaves a set of materials as it is, or null when it holds no material, so that it is not applied
    /// </summary>
    public static void SetColorArray(ref Material[] aoMaterials)
    {
        if (aoMaterials != null && System.Array.TrueForAll(aoMaterials, o => o == null))
        {
            aoMaterials = null;
        }
    }
}

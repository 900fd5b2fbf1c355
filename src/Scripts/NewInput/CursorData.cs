/*
 * Maps each CursorType value to a sprite from an Inspector-filled array, using the enum's integer
 * value as the array index.
 */
using UnityEngine;

public class CursorData : MonoBehaviour
{
    #region Structs and enumerations
    #endregion

    #region Attributes, properties
    [SerializeField]
    private Sprite[] m_aoCursorImages;
    #endregion

    #region Private funcitons
    #endregion

    #region Public functions
    public Sprite GetCursorImage(CursorType eCursorType)
    {
        // Values at or above COUNT, or past the array's end (type 3 when only three sprites are
        // set), return null instead of indexing.
        if(eCursorType < CursorType.COUNT && 
            (int)eCursorType < m_aoCursorImages.Length)
        {
            return m_aoCursorImages[(int)eCursorType];
        }
        
        return null;
    }
    #endregion
}

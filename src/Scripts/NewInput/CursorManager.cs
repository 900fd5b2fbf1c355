/*
 * Declares a MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CursorManager : MonoBehaviour
{
    #region Structs and enumerations
    #endregion

    #region Attributes, properties
    #endregion

    #region Private funcitons
    #endregion

    #region Public functions
    #endregion
}

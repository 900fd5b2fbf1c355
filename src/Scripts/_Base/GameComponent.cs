/*
 * Extends BaseComponent with an empty virtual Update, which Unity calls each frame, for subclasses
 * to override.
 */
using UnityEngine;

public class GameComponent : BaseComponent
{
    #region Structs and enumerations
    #endregion

    #region Attributes, properties
    #endregion

    #region Private funcitons
    protected virtual void Update()
    {

    }
    #endregion

    #region Public functions
    #endregion
}

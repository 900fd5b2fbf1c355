namespace LantaRa.InputSystem
{
    /// <summary>
    /// UP: a key, button or pointer released this frame, at its last position.
    /// </summary>
    public class UpInputType : BaseInputType
    {
        #region Attributes, properties
        public override eInputType InputType
        {
            get { return eInputType.UP; }
        }
        #endregion

        #region Public functions
        public override void ProcessInputType(PointExtraData oPointExtraData)
        {
            if (oPointExtraData.IsEnd)
            {
                Dispatch(oPointExtraData, oPointExtraData.CurrentPosition);
            }
        }
        #endregion
    }
}

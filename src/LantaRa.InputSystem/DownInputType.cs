namespace LantaRa.InputSystem
{
    /// <summary>
    /// DOWN: a key, button or pointer pressed this frame, at its position.
    /// </summary>
    public class DownInputType : BaseInputType
    {
        #region Attributes, properties
        public override eInputType InputType
        {
            get { return eInputType.DOWN; }
        }
        #endregion

        #region Public functions
        public override void ProcessInputType(PointExtraData oPointExtraData)
        {
            if (oPointExtraData.IsStart)
            {
                Dispatch(oPointExtraData, oPointExtraData.CurrentPosition);
            }
        }
        #endregion
    }
}

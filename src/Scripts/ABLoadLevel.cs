using UnityEngine;

namespace LantaRa
{
    /// <summary>
    /// A level being loaded from its bundle
    /// </summary>
    public class ABLoadLevel
    {
        private readonly AsyncOperation m_oOperation;

        public ABLoadLevel(AsyncOperation oOperation)
        {
            m_oOperation = oOperation;
        }

        public bool IsDone()
        {
            return m_oOperation.isDone;
        }
    }
}

using UnityEngine;

/// <summary>
/// A fixed set of copies of an object, handed out in turn
/// </summary>
public class Pool
{
    #region Attributes, properties
    protected GameObject[] m_aoElements;

    protected int m_iSize;

    protected int m_iCurrentElement = -1;

    public GameObject[] Elements
    {
        get { return m_aoElements; }
    }

    public int Size
    {
        get { return m_iSize; }
    }

    /// <summary>
    /// Index of the element handed out last
    /// </summary>
    public int CurrentElementID
    {
        get { return m_iCurrentElement; }
    }

    /// <summary>
    /// Index of the element the base rule hands out next
    /// </summary>
    public int NextElementID
    {
        get { return m_iSize > 0 ? (m_iCurrentElement + 1) % m_iSize : -1; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Makes iSize copies of oToClone beside it, active or not
    /// </summary>
    public Pool(GameObject oToClone, int iSize, bool bSetActive) : this(oToClone, iSize, oToClone.transform.parent, bSetActive)
    {
    }

    /// <summary>
    /// Makes iSize copies of oToClone under oParent, active or not
    /// </summary>
    public Pool(GameObject oToClone, int iSize, Transform oParent, bool bSetActive)
    {
        m_iSize = Mathf.Max(iSize, 0);
        m_aoElements = new GameObject[m_iSize];
        for (int i = 0; i < m_iSize; ++i)
        {
            m_aoElements[i] = Object.Instantiate(oToClone, oParent);
            m_aoElements[i].SetActive(bSetActive);
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// The next element, in turn
    /// </summary>
    public GameObject GetNextElement()
    {
        ComputeNextElement();
        return m_aoElements[m_iCurrentElement];
    }
    #endregion

    #region Private functions
    protected virtual void ComputeNextElement()
    {
        m_iCurrentElement = NextElementID;
    }
    #endregion
}

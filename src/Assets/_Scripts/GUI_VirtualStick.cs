/*
 * Shows an on-screen stick and jump button at touch positions and reports how far the stick is
 * pushed. Start turns the reference canvas's pixel size into an offset and a scale that convert a
 * screen position into an anchored position in a 2048 by 1536 layout. ShowStick, MoveStick and
 * ShowJumpButton all apply that conversion, so Start must have run before them. The knob is held
 * within a radius derived from the background width; GetVSNormPosition divides the knob's offset
 * by that radius, and the same value blends the direction arrows toward their highlight colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_VirtualStick : MonoBehaviour {

    [SerializeField, Header ( "Virtual Stick Graphic" )]
    private GameObject m_oVSGraphic = null;

    /// <summary>
    /// Virtual Stick background
    /// </summary>
    [SerializeField]
    private RectTransform m_oStickBackground = null;

    /// <summary>
    /// Virtual Stick
    /// </summary>
    [SerializeField]
    private RectTransform m_oStick = null;

    /// <summary>
    /// Virtual Jump Button
    /// </summary>
    [SerializeField]
    private RectTransform m_oVSJumpButton = null;

    /// <summary>
    /// Anchored position given to the whole stick graphic in Start.
    /// </summary>
    readonly Vector3 mk_vDefaultVSGuiPosition = new Vector3(685f,768f,0f);

    [SerializeField]
    private Canvas m_oVSReferenceCanvas = null;

    private const float mk_fReferenceWidth = 2048f;
    private const float mk_fReferenceHeight = 1536f;

    /// <summary>
    /// Knob travel radius in layout units, set in Start from the background width.
    /// </summary>
    private int m_iMoveLimit = default(int);

    /// <summary>
    /// Per-axis scale from screen pixels to layout units; m_fReferenceVSCanvasScreenSize holds the
    /// offset subtracted before scaling.
    /// </summary>
    private Vector3 m_vScreenSizeFactor = Vector3.one;
    Vector2 m_fReferenceVSCanvasScreenSize;

    /// <summary>
    /// Virtual stick max move ratio
    /// </summary>
    [SerializeField]
    private float m_fMaxMoveRatio = 0.75f;


    [SerializeField]
    private Image m_oVSDir_UP = null;
    [SerializeField]
    private Image m_oVSDir_DOWN = null;
    [SerializeField]
    private Image m_oVSDir_LEFT = null;
    [SerializeField]
    private Image m_oVSDir_RIGHT = null;

    [SerializeField]
    private Color m_cNormalDirColor = new Color();
    [SerializeField]
    private Color m_cHighLightDirColor = new Color();
	
    private void Start ()
    {
        SetupVirtualStickStuff();
	}

	private void Update () {
		
	}

    /// <summary>
    /// Hide virtual stick
    /// </summary>
    public void Hide()
    {
        m_oVSGraphic.SetActive(false);
    }

    /// <summary>
    /// Show virtual stick
    /// </summary>
    public void Show()
    {
        // Discard hides the stick and jump button, so showing the root reveals nothing until a
        // position is supplied.
        m_oVSGraphic.SetActive(true);
        Discard();
    }

    /// <summary>
    /// if virtual stick is visible
    /// </summary>
    public bool IsGUI_VirtualStickActive
    {
        get
        {
            // activeSelf reads only this object's own flag, not whether its parents are active.
            return m_oVSGraphic.activeSelf;
        }
    }

    /// <summary>
    /// Hide stick graphic
    /// </summary>
    public void HideStick()
    {
        m_oStickBackground.gameObject.SetActive(false);
        m_oStick.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hide virtual jump button graphic
    /// </summary>
    public void HideJumpButton()
    {
        m_oVSJumpButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hide virtual stick and jump buttons
    /// </summary>
    public void Discard()
    {
        m_oStickBackground.gameObject.SetActive(false);
        m_oStick.gameObject.SetActive(false);
        m_oVSJumpButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Show virtual jump button at position
    /// </summary>
    /// <param name="vPos"></param>
    public void ShowJumpButton( Vector3 vPos )
    {
        vPos.x -= m_fReferenceVSCanvasScreenSize.x;
        vPos.y -= m_fReferenceVSCanvasScreenSize.y;

        vPos.Scale( m_vScreenSizeFactor );

        m_oVSJumpButton.gameObject.SetActive( true );
        m_oVSJumpButton.anchoredPosition3D = vPos;
    }

    /// <summary>
    /// Show virtual stick at position
    /// </summary>
    /// <param name="vPos"></param>
    public void ShowStick( Vector3 vPos )
    {
        m_oStickBackground.gameObject.SetActive(true);
        m_oStick.gameObject.SetActive(true);

        vPos.x -= m_fReferenceVSCanvasScreenSize.x;
        vPos.y -= m_fReferenceVSCanvasScreenSize.y;

        vPos.Scale( m_vScreenSizeFactor );

        // Knob and background start on the same point, so the normalised position is zero and
        // every arrow gets the normal colour.
        m_oStick.anchoredPosition3D = m_oStickBackground.anchoredPosition3D = vPos;

        UpdatedDirectionColor();
    }

    /// <summary>
    /// if virtual stick is active
    /// </summary>
    public bool IsVirtualStickActive
    {
        get
        {
            return m_oStick.gameObject.activeSelf && m_oStickBackground.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// if virtual jump button is active
    /// </summary>
    public bool IsVirtualJumpButtonActive
    {
        get
        {
            return m_oVSJumpButton.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Move virtual stick
    /// </summary>
    /// <param name="vPos"></param>
    public void MoveStick( Vector3 vPos )
    {
        vPos.x -= m_fReferenceVSCanvasScreenSize.x;
        vPos.y -= m_fReferenceVSCanvasScreenSize.y;

        vPos.Scale( m_vScreenSizeFactor );

        // Vector3.Distance includes z. A point farther than the radius is pulled back onto the
        // circle around the background: background (0,0), radius 150 and point (300,0) give
        // (150,0).
        if( Vector3.Distance(vPos, m_oStickBackground.anchoredPosition3D) > m_iMoveLimit )
        {
            vPos = m_oStickBackground.anchoredPosition3D + (vPos - m_oStickBackground.anchoredPosition3D).normalized * m_iMoveLimit;
        }

        m_oStick.anchoredPosition3D = vPos;

        UpdatedDirectionColor();
    }

    public Vector3 GetVSNormPosition()
    {
        Vector3 vResult = Vector3.zero;
        // Each axis lies within -1..1 because MoveStick keeps the knob within m_iMoveLimit, which
        // also keeps the whole vector's length at most 1.
        vResult.x = ( m_oStick.anchoredPosition3D.x - m_oStickBackground.anchoredPosition3D.x ) / m_iMoveLimit;
        vResult.y = ( m_oStick.anchoredPosition3D.y - m_oStickBackground.anchoredPosition3D.y ) / m_iMoveLimit;
        return vResult;
    }

    /// <summary>
    /// Setup virtual stick stuff
    /// </summary>
    private void SetupVirtualStickStuff()
    {
        RectTransform oVSGraphic = m_oVSGraphic.GetComponent<RectTransform>();
        oVSGraphic.anchoredPosition3D = mk_vDefaultVSGuiPosition;

        m_fReferenceVSCanvasScreenSize.x = m_oVSReferenceCanvas.pixelRect.width / 2f;
        m_fReferenceVSCanvasScreenSize.y = m_oVSReferenceCanvas.pixelRect.height / 2f;

        m_vScreenSizeFactor.x = mk_fReferenceWidth / m_oVSReferenceCanvas.pixelRect.width;
        m_vScreenSizeFactor.y = mk_fReferenceHeight / m_oVSReferenceCanvas.pixelRect.height;

        float fReferenceRatio = 4f / 3f;

        float fScreenRatio = ( float ) m_oVSReferenceCanvas.pixelRect.width / ( float ) m_oVSReferenceCanvas.pixelRect.height;

        // The width and height corrections cancel, so both axes share the scale 1536 / height and
        // the stick stays round. Example: a 1920 x 1080 canvas gives half size 960, 540 and
        // factors 1.0667, 1.4222. The ratio 1.7778 / 1.3333 = 1.3333 then turns the x factor into
        // 1.4222 and the x offset into 720.
        m_vScreenSizeFactor.x *= ( fScreenRatio / fReferenceRatio );
        m_fReferenceVSCanvasScreenSize.x /= ( fScreenRatio / fReferenceRatio );

        // Example: a background 200 wide with the default ratio 0.75 gives a radius of 150.
        m_iMoveLimit = Mathf.RoundToInt(m_oStickBackground.rect.width * m_fMaxMoveRatio);
    }

    /// <summary>
    /// Update directional color
    /// </summary>
    private void UpdatedDirectionColor()
    {
        Vector3 vNormStickPos = GetVSNormPosition();

        // All arrows are reset first so an arrow lit by an earlier position dims again. Then at
        // most one arrow per axis is blended, by the absolute normalised value; for example, x
        // -0.5 tints the left arrow halfway.
        m_oVSDir_UP.color = m_cNormalDirColor;
        m_oVSDir_DOWN.color = m_cNormalDirColor;
        m_oVSDir_RIGHT.color = m_cNormalDirColor;
        m_oVSDir_LEFT.color = m_cNormalDirColor;

        if(vNormStickPos.x < 0)
        {
            m_oVSDir_LEFT.color = Color.Lerp( m_cNormalDirColor, m_cHighLightDirColor, Mathf.Abs( vNormStickPos.x ) );
        }
        else if(vNormStickPos.x > 0)
        {
            m_oVSDir_RIGHT.color = Color.Lerp( m_cNormalDirColor, m_cHighLightDirColor, Mathf.Abs( vNormStickPos.x ) );
        }

        if(vNormStickPos.y < 0)
        {
            m_oVSDir_DOWN.color = Color.Lerp( m_cNormalDirColor, m_cHighLightDirColor, Mathf.Abs( vNormStickPos.y ) );
        }
        else if(vNormStickPos.y > 0)
        {
            m_oVSDir_UP.color = Color.Lerp( m_cNormalDirColor, m_cHighLightDirColor, Mathf.Abs( vNormStickPos.y ) );
        }
    }
}

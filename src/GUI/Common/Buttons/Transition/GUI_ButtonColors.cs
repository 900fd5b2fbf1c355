/*
 * Holds a central palette for button transitions: each static property returns one shared Color
 * for a button part (border, icon, background, flag) in its normal, highlight or inactive state.
 * GUI_ButtonTransition and its subclasses use these colors as resting colors and as Lerp endpoints
 * for fades.
 */
using UnityEngine;

/// <summary>
/// A plain class, not a component; it is only used through its static properties.
/// </summary>
public class GUI_ButtonColors
{
    /// <summary>
    /// Components are 0..1 floats, and the three-argument constructor sets alpha to 1. Normal
    /// border and icon therefore equal Color.white, their highlight value, so their fade lerps
    /// between equal colors.
    /// </summary>
    static Color ms_colBorder                = new Color(1.00f, 1.00f, 1.00f);
    static Color ms_colBorderHighlight       = Color.white;
    /// <summary>
    /// Border and icon share this dimmed inactive color, applied only while a button is not
    /// interactable.
    /// </summary>
    static Color ms_colBorderInactive        = new Color(0.38f, 0.46f, 0.48f, 1.00f);
    static Color ms_colIcon                  = new Color(1.00f, 1.00f, 1.00f);
    static Color ms_colIconHighlight         = Color.white;
    static Color ms_colIconInactive          = new Color(0.38f, 0.46f, 0.48f, 1.00f);
    /// <summary>
    /// Inactive background equals the normal background, so an inactive button differs only in
    /// border and icon.
    /// </summary>
    static Color ms_colBkg                   = new Color(0.00f, 0.28f, 0.34f);
    static Color ms_colBkgHighlight          = new Color(0.91f, 0.64f, 0.25f);
    static Color ms_colBkgInactive           = new Color(0.00f, 0.28f, 0.34f);
    /// <summary>
    /// Flag has alpha 0, so it is invisible at rest; FlagHighlight reaches alpha 0.5, so a flag
    /// fade shows the highlight at up to half opacity.
    /// </summary>
    static Color ms_colFlag                  = new Color(0.00f, 0.00f, 0.00f, 0.00f);
    static Color ms_colFlagHighlight         = new Color(0.91f, 0.64f, 0.25f, 0.50f);

    public static Color Border 
    {
        get 
        { 
            return ms_colBorder; 
        }
    }

    public static Color BorderInactive
    {
        get
        {
            return ms_colBorderInactive;
        }
    }

    public static Color BorderHighlight 
    { 
        get 
        { 
            return ms_colBorderHighlight; 
        }
    }

    public static Color Icon 
    { 
        get 
        { 
            return ms_colIcon; 
        }
    }

    public static Color IconInactive
    {
        get
        {
            return ms_colIconInactive;
        }
    }

    public static Color IconHighlight 
    { 
        get 
        { 
            return ms_colIconHighlight; 
        }
    }

    public static Color Background 
    { 
        get 
        { 
            return ms_colBkg; 
        }
    }

    public static Color BkgInactive
    {
        get
        {
            return ms_colBkgInactive;
        }
    }

    public static Color BackgroundHighlight 
    { 
        get 
        { 
            return ms_colBkgHighlight; 
        }
    }

    public static Color Flag
    {
        get
        {
            return ms_colFlag;
        }
    }

    public static Color FlagHighlight
    {
        get
        {
            return ms_colFlagHighlight;
        }
    }
};

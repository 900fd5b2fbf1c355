/*
 * Reports every license query as licensed and holds no state.
 */
using UnityEngine;

public class PRIRALIXEditorLicense
{
    public static bool IsLicensed
    {
        get { return true; }
    }

    
}

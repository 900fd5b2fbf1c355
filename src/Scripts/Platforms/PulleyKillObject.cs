using UnityEngine;
/// <summary>
/// Class to define a specific killing object for the pulley trap
/// </summary>
public class PulleyKillObject : KillObject
{
    [SerializeField]
    private PulleyPlatform m_oPulley;
    //--------------------------------------------------------------------------------------
    protected override void CheckKill()
    {
        if (!TrampController.IsDead)
        {
            if (!m_oOnlyNotJumping || !TrampController.IsJumping())
            {
                // The pulley stops under the same conditions as the kill, before the base class
                // processes the death.
                m_oPulley.Stop();
            }
        }
        // The base class repeats the checks, kills the protagonist and plays the sound.
        base.CheckKill();
    }
}

/*
 * Sets this object's z rotation to the rotation reported by GPManager multiplied by
 * m_fRotationRatio, keeping x and y. It does this on enable and on every change; for example, a
 * rotation of 20 with a ratio of 0.5 gives z = 10.
 */
using UnityEngine;

public class IgnoreEarthQuakeRotation : BaseComponent
{
    [SerializeField]
    private float m_fRotationRatio = 1f;

    private Transform m_oTransform;

    protected override void Awake()
    {
        base.Awake();
        m_oTransform = transform;
    }

    protected override void OnEnable()
    {
        RotationChanged(GPManager.EarthRotatePower.CurrentEarthRotation);
        GPManager.OnRotationChanged += RotationChanged;
    }

    protected override void OnDisable()
    {
        GPManager.OnRotationChanged -= RotationChanged;
    }

    private void RotationChanged(float fNewRotation)
    {
        Quaternion qNewRot = Quaternion.Euler(m_oTransform.rotation.eulerAngles.x, m_oTransform.rotation.eulerAngles.y, fNewRotation * m_fRotationRatio);
        m_oTransform.rotation = qNewRot;
    }
}

/*
 * Tracks which stones rest on a balance plate and reports the plate's total load to a
 * BalanceElement, on either the left or the right side. Start caches the plate's Rigidbody and
 * Collider, builds a stone Rigidbody array that pairs with the serialized stone colliders, and
 * reports the plate's own mass. Each frame, Update tests every stone's bounds against the plate
 * and keeps a list of counted stones. A stone also counts when its bounds touch another counted
 * stone, so a stack is weighed through its bottom stone. Any change sends the plate mass plus all
 * counted stone masses on through CalculateMass.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BalancePlate : GameComponent
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR

    [SerializeField]
    private BalanceElement m_oBalanceElement;
    [SerializeField]
    private Collider[] m_aoStoneColliders;
    [SerializeField]
    private bool m_bIsLeft;
    [SerializeField]
    private bool m_bCalculate = true;

    private Rigidbody m_oRigidBody;
    private Collider m_oCollider;

    /// <summary>
    /// Stones currently weighed by this plate. Each stone appears at most once, because every add
    /// path checks Contains first.
    /// </summary>
    private List<Rigidbody> m_aoCollidingRigidbody = new List<Rigidbody>();
    private Rigidbody[] m_aoStoneRigidbodies;

    #endregion

    protected override void Start()
    {
        m_oRigidBody = gameObject.GetComponent<Rigidbody>();
        m_oCollider = gameObject.GetComponent<Collider>();

        if (m_bCalculate)
        {
            // Index i of this array pairs with index i of m_aoStoneColliders, and Update and the
            // helper walks rely on that pairing.
            m_aoStoneRigidbodies = new Rigidbody[m_aoStoneColliders.Length];

            for (int i = 0; i < m_aoStoneColliders.Length; i++)
            {
                m_aoStoneRigidbodies[i] = m_aoStoneColliders[i].gameObject.GetComponent<Rigidbody>();
            }
        }

        if (m_bIsLeft)
        {
            m_oBalanceElement.WeightOnLeftPlatform(m_oRigidBody.mass);
        } else
        {
            m_oBalanceElement.WeightOnRightPlatform(m_oRigidBody.mass);
        }
    }

    protected override void Update()
    {
        // This returns before base.Update, so when calculation is off the base per-frame logic is
        // skipped as well.
        if (!m_bCalculate)
            return;

        base.Update();

        for (int i = 0; i < m_aoStoneColliders.Length; i++)
        {
            // Bounds.Intersects compares axis-aligned boxes, so contact is approximate: a stone
            // counts as soon as its box overlaps the plate's box.
            if (!m_aoCollidingRigidbody.Contains(m_aoStoneRigidbodies[i]) && m_oCollider.bounds.Intersects(m_aoStoneColliders[i].bounds))
            {
                m_aoCollidingRigidbody.Add(m_aoStoneRigidbodies[i]);
                AddRedundantCollidingRigidbody(i);

                CalculateMass();
            }
            else if (m_aoCollidingRigidbody.Contains(
                         m_aoStoneRigidbodies[i]) && m_oCollider.bounds.Intersects(m_aoStoneColliders[i].bounds))
            {
                // A stone that is already counted and still touching keeps pulling in newly
                // stacked stones, and the mass is resent every frame while the contact lasts.
                AddRedundantCollidingRigidbody(i);

                CalculateMass();
            }
            else if (m_aoCollidingRigidbody.Contains(
                        m_aoStoneRigidbodies[i])
                     && !m_oCollider.bounds.Intersects(m_aoStoneColliders[i].bounds)
                     && !IsCollidedWithOtherCollidingRigidbody(i))
            {
                // A stone leaves only when it no longer touches the plate and no counted stone
                // holds it, so a stone resting on a stack stays counted. When it does leave, the
                // chain above it is removed with it.
                m_aoCollidingRigidbody.Remove(m_aoStoneRigidbodies[i]);
                RemoveRedundantCollidingRigidbody(i);

                CalculateMass();
            }
        }
    }

    private bool IsCollidedWithOtherCollidingRigidbody(int iIndexToCollide)
    {
        for (int i = 0; i < m_aoStoneColliders.Length; i++)
        {
            if (i != iIndexToCollide)
            {
                if (m_aoStoneColliders[iIndexToCollide].bounds.Intersects(m_aoStoneColliders[i].bounds) &&
                    m_aoCollidingRigidbody.Contains(m_aoStoneRigidbodies[i]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Depth-first walk that adds every uncounted stone touching the given one. Each stone is added
    /// before the walk recurses from it, so every stone is visited at most once. Example: A touches
    /// the plate, B rests on A and C rests on B, so the walk counts A, B and C.
    /// </summary>
    private void AddRedundantCollidingRigidbody(int iIndexToCollide)
    {
        for (int i = 0; i < m_aoStoneColliders.Length; i++)
        {
            if (i != iIndexToCollide && !m_aoCollidingRigidbody.Contains(m_aoStoneRigidbodies[i]))
            {
                if (m_aoStoneColliders[iIndexToCollide].bounds.Intersects(m_aoStoneColliders[i].bounds))
                {
                    m_aoCollidingRigidbody.Add(m_aoStoneRigidbodies[i]);
                    AddRedundantCollidingRigidbody(i);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of the add walk: it removes counted stones touching the given one and recurses from
    /// each, dropping the whole chain that rested on a stone that left.
    /// </summary>
    private void RemoveRedundantCollidingRigidbody(int iIndexToCollide)
    {
        for (int i = 0; i < m_aoStoneColliders.Length; i++)
        {
            if (i != iIndexToCollide && m_aoCollidingRigidbody.Contains(m_aoStoneRigidbodies[i]))
            {
                if (m_aoStoneColliders[iIndexToCollide].bounds.Intersects(m_aoStoneColliders[i].bounds))
                {
                    m_aoCollidingRigidbody.Remove(m_aoStoneRigidbodies[i]);
                    RemoveRedundantCollidingRigidbody(i);
                }
            }
        }
    }

    private void CalculateMass()
    {
        // Example: a plate of mass 1 with counted stones of mass 2 and 3 sends 6.
        float fMass = m_oRigidBody.mass;

        for (int i = 0; i < m_aoCollidingRigidbody.Count; i++)
        {
            fMass += m_aoCollidingRigidbody[i].mass;
        }

        if (m_bIsLeft)
            m_oBalanceElement.ForceLeftMass(fMass);
        else
            m_oBalanceElement.ForceRightMass(fMass);
    }

    public override void ResetComponent()
    {
        base.ResetComponent();

        // Clears the counted stones and resets this side to the plate's bare mass, the same value
        // Start reports.
        m_aoCollidingRigidbody.Clear();

        if (m_bIsLeft)
        {
            m_oBalanceElement.WeightOnLeftPlatform(m_oRigidBody.mass);
        } else
        {
            m_oBalanceElement.WeightOnRightPlatform(m_oRigidBody.mass);
        }
    }
}

using UnityEngine;

public class BaseCharacterInput : GameComponent
{
    // Plano para converir taps de input a posicion en 3D del juego
    protected Plane m_oTapInputPlane;

    protected override void Awake()
    {
        base.Awake();

        // Normal -Z through the origin: the z = 0 plane of play.
        m_oTapInputPlane = new Plane(Vector3.back, Vector3.zero);
    }

}

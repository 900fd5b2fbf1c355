/*
 * Names three ways an animation can repeat: no loop, loop, or ping-pong.
 */
namespace LantaRa
{
    public enum AnimationLoopType
    {
        NoLoop = 0,
        Loop = 1,
        PingPong = 2,
    }
}

/*
 * Declares a Singleton-based GameCenter type with no members of its own.
 */
using LantaRa;

public class GameCenter : Singleton<GameCenter>
{
}

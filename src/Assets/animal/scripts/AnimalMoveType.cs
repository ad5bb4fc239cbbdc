/// <summary>
/// Declares the global ANIMAL_MOVE_TYPE enumeration of loop, single and ping-pong movement modes.
/// </summary>
public enum ANIMAL_MOVE_TYPE
{
    LOOP,
    SINGLE,
    PING_PONG
}

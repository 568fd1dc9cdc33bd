/*
 * Declares parameterless void delegate types for swipe-left and swipe-right handlers.
 */
namespace QuaraTo
{
    public delegate void SwipeLeftEventHandler();
    public delegate void SwipeRightEventHandler();
}

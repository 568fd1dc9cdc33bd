/*
 * Declares parameterless void delegate types for current-page changing and changed notifications.
 */
namespace QuaraTo
{
    public delegate void CurrentPageChangedEventHandler();
    public delegate void CurrentPageChangingEventHandler();
}

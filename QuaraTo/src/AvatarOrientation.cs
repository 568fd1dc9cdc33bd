/*
 * Two avatar orientation options: Fix is zero and None is one.
 */
namespace QuaraTo
{
    public enum AvatarOrientation
    {
        Fix =  0,
        None = 1
    }
}

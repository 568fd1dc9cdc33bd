/*
 * Empty class with only a parameterless constructor and no other members.
 */
namespace QuaraTo
{
    public class QuaraToUserProfileModel
    {
        public QuaraToUserProfileModel()
        {
        }
    }
}

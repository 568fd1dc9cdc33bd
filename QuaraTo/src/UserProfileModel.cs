/*
 * Empty class whose constructor does nothing and which holds no state.
 */
namespace QuaraTo
{
    public class UserProfileModel
    {
        public UserProfileModel()
        {

        }
    }
}

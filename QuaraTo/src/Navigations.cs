/*
 * Records where a navigation flow began (WhereComingFrom) and which step comes next
 * (WhereToGoNext); both enums start at zero.
 */
namespace QuaraTo
{
    public enum WhereComingFrom
    {
        ProfilePage = 0,
        ProfilePage_RestaurantDetailPage,
        SearchPage,
        SearchPage_RestaurantListingsPage,
        SearchPage_RestaurantDetailPage,
        MorePage,
        RatingsPage,
        EditUserProfile
    }

    public enum WhereToGoNext
    {
        /// <summary>
        /// Skip is zero, which is the default value of an uninitialized WhereToGoNext.
        /// </summary>
        Skip = 0,
        Back,
        Registration,
        QuaraToLogin,
        FacebookLogin,
        TwitterLogin,
        ProfilePage,
        SearchPage,
        MorePage,
        ForgotPasswordPage,
        ForgotPasswordComplete,
        BackToOriginalFlow,
        SocialLoginComplete,
        SocialLoginCancelled
    }


}

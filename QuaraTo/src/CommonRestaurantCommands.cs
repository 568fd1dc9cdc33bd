/*
 * Toggles a restaurant's favorite state on the server for the signed-in user, then reloads the
 * profile into QuaraToApp.AEUserProfile. FavoriteIconToDisplay reads that same cached favorites
 * list.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;


namespace QuaraTo
{
    public class CommonRestaurantCommands
    {


        public static async Task<AEMessageWarning> ExecuteGetFavoriteCommand(RestaurantViewModel model)
        {
            var ProfileService = Resolver.Resolve<IProfileService>();

			// When signed out, no service call is made and CredentialsRequiredWarning is returned.
			if (QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0)
			{



				// A null favorites list means nothing is favorited yet, so the restaurant is
				// added.
				if (QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants != null)
				{
					if (QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants.Find(r => r == model.Id) != null)
					{
						await ProfileService.PostRemoveFavoriteRestaurantAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, model.Id, CancellationToken.None);
					}
					else
					{
						await ProfileService.PostAddFavoriteRestaurantAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, model.Id, CancellationToken.None);
					}
				}
				else
				{
					await ProfileService.PostAddFavoriteRestaurantAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, model.Id, CancellationToken.None);
				}


				// Refetches the profile so the cached favorites match the server after the add or
				// remove.
				QuaraToApp.AEUserProfile = JOjbectToDtoConverter.ConvertToProfile(await ProfileService.GetProfileAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, "", CancellationToken.None));

				return AEMessageWarning.None;

			}

			return AEMessageWarning.CredentialsRequiredWarning;
        }

}
}

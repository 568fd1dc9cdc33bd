/*
 * Looks up one restaurant by the identifier held in RestaurantId, through a restaurant service
 * obtained once in the constructor. The lookup reads RestaurantId when it is called, so assign it
 * first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using QuaraTo.Services;

namespace QuaraTo
{
    public class RestaurantFavoritesViewModel : ViewModel
    {
        IRestaurantService RestaurantService;

        string _restaurantId;
        public string RestaurantId
        {
            get { return _restaurantId; }
            set { SetProperty(ref _restaurantId, value); }
        }

        public RestaurantFavoritesViewModel()
        {
            RestaurantService = Resolver.Resolve<IRestaurantService>();
        }

        public async Task<RestaurantViewModel> GetRestaurantFromService()
        {
            // A default token equals CancellationToken.None, so callers cannot cancel this
            // request.
            return await RestaurantService.GetRestaurantById(RestaurantId, default(CancellationToken));
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }
    }
}

/*
 * Loads further pages of restaurants into a ListView as the user nears the end of the list. When
 * an item among the last five of its parent listing's Restaurants appears, the behavior asks that
 * listing view model for another page. Three fields persist across events: dataLoading blocks
 * overlapping requests and triggers one scroll back to the next appearing item, skip holds the
 * paging offset, and DontCallAgainUntilIndexIsGreaterThan stores the list size after a request so
 * the same tail cannot trigger again. A sort change scrolls to the top and resets the offset and
 * the guard.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    public class RestaurantListingBehavior : Behavior<ListView>
    {
        private bool dataLoading = false;
        private int skip = 0;
        private int DontCallAgainUntilIndexIsGreaterThan = 0;
        protected override void OnAttachedTo(ListView listview)
        {
            base.OnAttachedTo(listview);
            listview.SeparatorVisibility = SeparatorVisibility.None;
            listview.ItemAppearing += (sender, e) =>
            {
                var restaurant = e.Item as RestaurantViewModel;
               var restList = restaurant.ParentListingViewModel.Restaurants;
                try
                {
                    var index = restList.IndexOf(restaurant);

                    // After a sort change, the list jumps to the first item without animation, and
                    // paging starts again from offset zero.
                    if (restaurant.ParentListingViewModel.SortTypeChanged)
                    {
                        listview.ScrollTo(restList[0], ScrollToPosition.Start, false);
                        restaurant.ParentListingViewModel.SortTypeChanged = false;
                        DontCallAgainUntilIndexIsGreaterThan = 0;
                        this.skip = 0;
                    }
                    else
                    {


                        // While a page request is flagged, the next appearing item is centered
                        // with animation, and the flag is cleared so another page can be
                        // requested.
                        if (restList[index] != null && dataLoading == true)
                        {
                            dataLoading = false;
                            listview.ScrollTo(restList[index], ScrollToPosition.Center, true);
                        }

                    }

                    // With 20 items, indexes 16–19 satisfy 15 < index, and the guard of 0 is below
                    // 20. The guard then becomes 21, so no further request happens until the list
                    // holds at least 22 items.
                    if (restList.Count - 5 < index && DontCallAgainUntilIndexIsGreaterThan < restList.Count)
                    {
                        
                        GetMoreData(restaurant.ParentListingViewModel);
                        DontCallAgainUntilIndexIsGreaterThan = restList.Count + 1;

                    }
                }
                catch (ArgumentOutOfRangeException)
                {

                }
                catch (Exception) { }
               
                return;
            };
            listview.ItemSelected += (sender, e) =>
          {
              var items = e.SelectedItem;
              return;
          };

        }

        protected override void OnDetachingFrom(ListView listview)
        {
            base.OnDetachingFrom(listview);
        }

        private async Task GetMoreData(RestaurantListingViewModel2 vm)
        {
            if (dataLoading == true)
            {
                return;
            }
            // The offset grows before loading: with a take amount of 20, successive requests use
            // skip 20, then 40.
            dataLoading = true;
            this.skip = this.skip + ConstValues.RESTAURANTLISTING_TAKE_AMOUNT;

            // Clearing the flag here keeps the next appearing item from being treated as a sort
            // change.
            vm.SortTypeChanged = false;
            // Device.OnPlatform runs only the current platform's action. The iOS action starts
            // LoadRestaurants without awaiting it, while the Android action awaits it inside its
            // async lambda.
            Device.OnPlatform(iOS: () =>
            {
                vm.LoadRestaurants(this.skip, ConstValues.RESTAURANTLISTING_TAKE_AMOUNT, vm.SortType);
            },
            Android: async () =>
            {
                await vm.LoadRestaurants(this.skip, ConstValues.RESTAURANTLISTING_TAKE_AMOUNT, vm.SortType);
            });
        }
    }
}

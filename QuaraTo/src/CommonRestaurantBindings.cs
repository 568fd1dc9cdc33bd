/*
 * Static helpers that turn API DTOs and the app-wide session (bearer token and cached user profile
 * on QuaraToApp) into display values for restaurant screens. They choose the favorite icon, build
 * the logo URL, and map allergy, review, link, social, badge and reservation data into view-model
 * lists. Review mapping also marks whether the signed-in user follows, thanked or reported each
 * reviewer. The class keeps no state of its own; each method reads only its arguments and the
 * shared QuaraToApp state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraTo.Dtos;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;


namespace QuaraTo
{
	public class CommonRestaurantBindings
	{
		public CommonRestaurantBindings()
		{
		}

		/// <summary>
		/// A restaurant counts as a favorite only when a token is present and its Id is in the
		/// profile's favorites. A preferred-partner pick gets partner icons unless
		/// overridePreferredPartner is set. For example, preferred, favorited and no override gives
		/// ICON_PREFERREDPARTNER_FAVORITE_SELECTED. Any exception, such as a missing profile, is
		/// swallowed, and the result is then an empty string.
		/// </summary>
		public static string FavoriteIconToDisplay(RestaurantViewModel model, bool overridePreferredPartner = false)
		{
            var itemToReturn = string.Empty;
            try{
                var isFavorite = false;
                if (QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0 && QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants != null && QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants.Count > 0 && QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants.Find(r => r == model.Id) != null)
                {
                    isFavorite = true;
                }

                if(model.IsPreferredRandomSelected){
                    itemToReturn = isFavorite ? ConstValues.ICON_PREFERREDPARTNER_FAVORITE_SELECTED : ConstValues.ICON_PREFERREDPARTNER_FAVORITE_UNSELECTED;
                    if (overridePreferredPartner)
                    {
                        itemToReturn = isFavorite ? ConstValues.ICON_FAVORITE_SELECTED : ConstValues.ICON_FAVORITE_UNSELECTED;
                    }
                }
                else
                {
                    itemToReturn = isFavorite ? ConstValues.ICON_FAVORITE_SELECTED : ConstValues.ICON_FAVORITE_UNSELECTED;
                }
            }
            catch(Exception){}

			return itemToReturn;
		}


        public static void RetreiveRestaurantImageToDisplay(string imagePath)
        {

            // Builds a centered 300x300 cached image with a 30-day cache and three retries 250
            // apart; the control stays local to this method.
            FFImageLoading.Forms.CachedImage imageToDisplay = new FFImageLoading.Forms.CachedImage
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                WidthRequest = 300,
                HeightRequest = 300,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleHeight = 300,
                RetryCount = 3,
                RetryDelay = 250
            };

            imageToDisplay.Source = imagePath;
        }




        /// <summary>
        /// Falls back to the bundled "restaurantimage" name when LogoUrl is null or empty.
        /// Otherwise LogoUrl "a.png" gives BaseUrl + "/images/logos/a.png".
        /// </summary>
        public static string RestaurantImageToDisplay(RestaurantViewModel model)
		{
            var imageToReturn = string.Empty;
            if (model.LogoUrl != null && model.LogoUrl.Length > 0)
            {

                imageToReturn = QuaraToApp.QuaraToAppSettings.BaseUrl + "/images/logos/" + model.LogoUrl;
            }
            else
            {
                imageToReturn = "restaurantimage";
            }


			return imageToReturn;
		}

		/// <summary>
		/// Maps each DTO item to one view model, keeping input order, name and average.
		/// </summary>
		public static List<AllergenForRestaurantViewModel> ConvertToAllergyFriendlyForViewModel(List<AllergyFriendlyForDto> dto)
		{
			var allergyList = new List<AllergenForRestaurantViewModel>();

			foreach (AllergyFriendlyForDto dtoItem in dto)
			{
				allergyList.Add(new AllergenForRestaurantViewModel { AllergenName = dtoItem.name, AllergenAverage = dtoItem.average });
			}

			return allergyList;
		}

		/// <summary>
		/// Only a signed-in user with a loaded profile gets personal state. Follow means the
		/// reviewer is in FavoriteUsersList. Thanked means the user's name is in markedHelpfulBy,
		/// and the date comes from the first match. Reported means a flagged entry matches
		/// reviewer, restaurant and review date. Signed out, a review shows as reported when
		/// flaggedCount is above zero.
		/// </summary>
		public static List<RestaurantReviewViewModel> ConvertToReviewsViewModel(List<ReviewDto> dto, string restaurantId)
		{
			var reviewsList = new List<RestaurantReviewViewModel>();

			if (dto != null)
			{
				try
				{
					foreach (ReviewDto review in dto)
					{
						var followUser = false;
						var reviewMarkedHelpful = false;
						var reviewMarkedHelpfulDateString = "";
						var reviewFlagged = false;

						if (QuaraToApp.QuaraToAppSettings.BearerAccessToken != null && QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0)
						{
							if (QuaraToApp.AEUserProfile != null)
							{
								// The profile is converted again for every review in the loop.
								var profileModel = DtoToModelConverter.ConvertToUserProfileViewModel(QuaraToApp.AEUserProfile);

								var followUserObject = profileModel.FavoriteUsersList?.Where(x => x.Username == review.reviewerUsername);
								followUser = followUserObject?.Any() ?? false;

								if (review.markedHelpfulBy != null && review.markedHelpfulBy.Count > 0)
								{
									var myReviewMarkedAsHelful = review.markedHelpfulBy?.Where(x => x.username == profileModel.Username);

									if (myReviewMarkedAsHelful.Any())
									{
										reviewMarkedHelpful = true;
										reviewMarkedHelpfulDateString = myReviewMarkedAsHelful.FirstOrDefault().date;
									}
								}

								var myFlaggedReview = profileModel.FlaggedReviews?.Where(x => x.ReviewerThatWasFlagged == review.reviewerUsername && x.RestaurantIdThatWasFlagged == restaurantId && x.DateOfReview == review.date);
								reviewFlagged = myFlaggedReview?.Any() ?? false;
							}
						}
						else
						{
						    if(review.flaggedCount > 0){
						        reviewFlagged = true;
						    }
						}

						// Reviews with a null or empty comment are left out of the result.
						if (!string.IsNullOrEmpty(review.comment))
						{
							reviewsList.Add(new RestaurantReviewViewModel
							{
								AllergyFriendlyFor = review.allergyFriendlyFor,
								Comment = review.comment,
								IsCommentAvailable = true,
								Date = review.date,
								ReviewerId = review.reviewerId,
								ReviewerLocation = review.reviewerLocation,
								ReviewerUserName = review.reviewerUsername,
								ProfileImage = QuaraToApp.ApiBaseUrl + "/api/v1/profile/avatar?username=" + review.reviewerUsername + "&dt="+DateTime.Now.ToString(),
								FollowingUser = followUser,
								FollowingUserText = followUser ? "Following" : "Follow",
								ReviewMarkedHelpful = reviewMarkedHelpful,
								ReviewMarkedHelpfulText = reviewMarkedHelpful ? "Thanked" : "Give Thanks",
								ReviewMarkedHelpfulDate = reviewMarkedHelpfulDateString,
								ReviewFlagged = reviewFlagged,
								ReviewFlaggedText = reviewFlagged ? "Reported" : "Report",
								FlaggedCount = review.flaggedCount
							});
						}
					}
				}
				catch (Exception ex)
				{
					// On an error the reviews added so far are kept, and the exception is logged
					// to Google Analytics and App Center.
					GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
					Crashes.TrackError(ex);
				}
			}

			// Comparing y to x sorts the list by Date in descending order, newest first.
			reviewsList.Sort((x, y) => y.Date.CompareTo(x.Date));

			return reviewsList;
		}

		/// <summary>
		/// Returns an empty view model when dto or its data is null. Only ReservationUrl is copied.
		/// </summary>
		public static OpenTableDetailsViewModel ConvertToOpenTableViewModel(OpenTableDto dto)
		{
			OpenTableDetailsViewModel returnValue = new OpenTableDetailsViewModel();

			if (dto != null)
			{
				if (dto.data != null)
				{
                                        returnValue.ReservationUrl = dto.data.reservation_url;



				}

			}

			return returnValue;
		}

		/// <summary>
		/// Keeps only non-advanced links; ConvertToAdvancedLinksViewModel takes the rest, so the
		/// two split one list. SortOrder is copied but not applied, so input order stays.
		/// </summary>
		public static List<RestaurantLinksViewModel> ConvertToRestaurantLinksViewModel(List<RestaurantLinksDto> dto, bool preferred)
		{
			var linkList = new List<RestaurantLinksViewModel>();

			if (dto != null)
			{
				foreach (RestaurantLinksDto dtoItem in dto)
				{
					if (dtoItem.advanced == false)
					{
						linkList.Add(new RestaurantLinksViewModel { Title = dtoItem.title, Url = dtoItem.url, IsPreferredPartner = preferred, SortOrder = dtoItem.sortOrder });
					}
				}
			}

			return linkList;
		}

		/// <summary>
		/// The counterpart of ConvertToRestaurantLinksViewModel, keeping only links flagged
		/// advanced. Every item gets the same preferred value.
		/// </summary>
		public static List<RestaurantLinksViewModel> ConvertToAdvancedLinksViewModel(List<RestaurantLinksDto> dto, bool preferred)
		{
			var linkList = new List<RestaurantLinksViewModel>();

			if (dto != null)
			{
				foreach (RestaurantLinksDto dtoItem in dto)
				{
					if (dtoItem.advanced == true)
					{
						linkList.Add(new RestaurantLinksViewModel { Title = dtoItem.title, Url = dtoItem.url, IsPreferredPartner = preferred, SortOrder = dtoItem.sortOrder });
					}
				}
			}

			return linkList;
		}

		public static List<SocialLinksViewModel> ConvertToSocialLinksViewModel(List<SocialLinksDto> dto)
		{
			var linkList = new List<SocialLinksViewModel>();

			if (dto != null)
			{
				foreach (SocialLinksDto dtoItem in dto)
				{
					linkList.Add(new SocialLinksViewModel { Type = dtoItem.type, Url = dtoItem.url });
				}
			}

			return linkList;
		}


		/// <summary>
		/// Takes each badge's app-specific description and image. A null dto or data gives an empty
		/// list.
		/// </summary>
		public static List<BadgeViewModel> ConvertToBadgesViewModel(BadgesDataDto dto)
		{
			var badgeList = new List<BadgeViewModel>();

			if (dto != null)
			{
				if (dto.data != null)
				{
					foreach (BadgesDetailsDto badgeItem in dto.data)
					{
						badgeList.Add(new BadgeViewModel
						{
							Name = badgeItem.name,
							Description = badgeItem.descriptions.app,
							Image = badgeItem.images.app
						});
					}
				}

			}


			return badgeList;
		}



	}
}

/*
 * Bindable record of a flagged review, holding the flagged reviewer, the review date and the
 * restaurant id. Each setter goes through the base ViewModel's SetProperty and passes the property
 * name explicitly.
 */
using System;

namespace QuaraTo
{
	public class FlaggedReviewsListViewModel : ViewModel
	{
		string _reviewerThatWasFlagged;
		public string ReviewerThatWasFlagged
		{
			get { return _reviewerThatWasFlagged; }
			set { SetProperty(ref _reviewerThatWasFlagged, value, "ReviewerThatWasFlagged"); }
		}

		DateTime _dateOfReview;
		public DateTime DateOfReview
		{
			get { return _dateOfReview; }
			set { SetProperty(ref _dateOfReview, value, "DateOfReview"); }
		}

		string _restaurantIdThatWasFlagged;
		public string RestaurantIdThatWasFlagged
		{
			get { return _restaurantIdThatWasFlagged; }
			set { SetProperty(ref _restaurantIdThatWasFlagged, value, "RestaurantIdThatWasFlagged"); }
		}
	}
}

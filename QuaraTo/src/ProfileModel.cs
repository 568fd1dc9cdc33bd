/*
 * Plain field bag for a user's name and email, the skip-registration flag, two access tokens with
 * timestamps, login and logout times, last known coordinates and a UserProfileModel.
 */
using System;
namespace QuaraTo
{
	public class ProfileModel
	{
		public string FirstName;
		public string LastName;
		public string EmailAddress;
		public bool SkipRegistration;
		public DateTime SkipRegistrationTimeStamp;
		public string AEAccessToken;
		public DateTime AEAccessTokenTimeStamp;
		public string OAuthAccessToken;
		public DateTime OAuthAccessTokenTimeStamp;
		public DateTime LoginTimeStamp;
		public DateTime LogOutTimeStamp;
		public double LastKnownLatitude;
		public double LastKnownLongitude;
		public UserProfileModel UserProfile;
		public ProfileModel ()
		{
		}
	}
}

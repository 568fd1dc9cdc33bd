/*
 * Holds a social link's type and URL, each assigned through the base class's SetProperty.
 */
using System;
namespace QuaraTo
{
	public class SocialLinksViewModel : ViewModel
	{
		string _type;
		public string Type
		{
			get { return _type; }
			set { SetProperty(ref _type, value); }
		}

		string _url;
		public string Url
		{
			get { return _url; }
			set { SetProperty(ref _url, value); }
		}
	}
}

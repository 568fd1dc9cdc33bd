/*
 * Holds the colours and bundled image names that restaurant listing screens read through static
 * members, so every page draws from one shared set of values. Colours are grouped by card tier,
 * and icons are grouped by purpose. Each FileImageSource is built once, when its class is first
 * used, and the same instance goes to every caller.
 */
using SkiaSharp;
using Xamarin.Forms;
namespace QuaraTo
{
	public static class GeneralStyleKitForRestarantListing
	{
		/// <summary>
		/// Six-digit hex strings give opaque colours. The preferred-partner and normal tiers hold
		/// the same value here, so only the promoted tier looks different.
		/// </summary>
		public static class BorderColor
		{
			public static Color PromotedPreferredPartnerCardColor = Color.FromHex("053E6E");
			public static Color PreferredPartnerCardColor = Color.FromHex("E8F7FE");
			public static Color NormalCardColor = Color.FromHex("E8F7FE");
		}
		public static Color BarBackgroundColor = Color.FromHex ("B81920");

		public static class BackgroundColor
		{
			/// <summary>
			/// This is the same value as the promoted border colour, so that card's fill and
			/// outline match.
			/// </summary>
			public static Color PromotedPreferredPartnerCardColor = Color.FromHex("053E6E");
			public static Color PreferredPartnerCardColor = Color.FromHex("F6FAFE");
			public static Color NormalCardColor = Color.FromHex("F6FAFE");
		}
		public static Color CardFooterBackgroundColor = Color.FromHex("F6F6F6");

		public class AllergyIcons
		{
			/// <summary>
			/// Instances carry no state; callers read the static fields directly.
			/// </summary>
			public AllergyIcons() {}
			/// <summary>
			/// File values are file names the platform resolves from the app's bundled images.
			/// </summary>
			public static FileImageSource Peanuts = new FileImageSource { File = "Peanuts.png" };
			public static FileImageSource Dairy = new FileImageSource { File = "Milk.png" };
			public static FileImageSource Wheat = new FileImageSource { File = "Wheat.png" };
			public static FileImageSource Fish = new FileImageSource { File = "Fish.png" };
			public static FileImageSource Sesame = new FileImageSource { File = "Sesame.png" };
			public static FileImageSource TreeNuts = new FileImageSource { File = "Peanuts.png" };
			public static FileImageSource Eggs = new FileImageSource { File = "Eggs.png" };
			public static FileImageSource Gluten = new FileImageSource { File = "Fiber.png" };
			public static FileImageSource Shellfish = new FileImageSource { File = "Shellfish.png" };
			public static FileImageSource Soy = new FileImageSource { File = "Soy.png" };
			public static FileImageSource GenericAllergy = new FileImageSource { File = "GenericAllergy.png" };
		}

		public class RestaurantIcons
		{
			public RestaurantIcons() {}
			public static FileImageSource CalvaRa = new FileImageSource { File = "calvara.png" };
		}

		public class ActionIcons
		{
			public ActionIcons() {}
			public static FileImageSource OpenTable = new FileImageSource { File = "opentable.png" };
			public static FileImageSource CallNow = new FileImageSource { File = "Phone.png" };
			public static FileImageSource Favorite = new FileImageSource { File = "Favorite.png" };
			public static FileImageSource Menu = new FileImageSource { File = "Menu.png" };
			public static FileImageSource RateNow = new FileImageSource { File = "Star.png" };
		}

		public class RatingIcons
		{
			public RatingIcons() {}
			public static FileImageSource FullStar = new FileImageSource { File = "redstarfull.png" };
		}
	}
}

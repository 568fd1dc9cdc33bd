/*
 * Restyles one allergen view model after a tap, optionally flipping its selection first, and can
 * sync that choice into the app-wide profile and search allergen lists. The darkBackground flag
 * swaps which of two palettes means selected. With updateProfile, it edits
 * QuaraToApp.MyProfileAllergens, rebuilds the profile allergy list and posts it through an
 * IProfileService resolved from Resolver. With updateSearch, it adds or removes the name in
 * QuaraToApp.MySearchAllergens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuaraTo
{
	public class CommonProfileCommands
    {
		public static async Task ExecuteAllergenSelectedCommand(AllergenDetailViewModel allergenVM
			, bool darkBackground = true
			, bool updateProfile = false
			, bool updateSearch = false
			, bool toggleSelectedFlag = true)
		{
			// When toggleSelectedFlag is false, IsSelected is taken as already set, and only the
			// styling and list updates follow from it.
			if (toggleSelectedFlag)
			{
				allergenVM.IsSelected = !allergenVM.IsSelected;
			}

			if (darkBackground)
			{
				//darkbackground is true in this instance meaning we are on the 'select allergens' page
				if (allergenVM.IsSelected)
				{
					allergenVM.AllergenBackgroundColor = Xamarin.Forms.Color.White;
					// The image name is the lowercased allergen name with spaces removed plus a
					// colour suffix, e.g. "Tree Nuts" gives "treenutsblue.png".
					allergenVM.AllergenImage = allergenVM.AllergenName.ToLower().Replace(" ", "") + "blue.png";
					allergenVM.AllergenTextColor = Xamarin.Forms.Color.FromHex("255980");
					allergenVM.AllergenOutlineColor = Xamarin.Forms.Color.FromHex("255980");
				}
				else
				{
					allergenVM.AllergenBackgroundColor = Xamarin.Forms.Color.FromHex("255980");
					allergenVM.AllergenImage = allergenVM.AllergenName.ToLower().Replace(" ", "") + "white.png";
					allergenVM.AllergenTextColor = Xamarin.Forms.Color.White;
					allergenVM.AllergenOutlineColor = Xamarin.Forms.Color.White;
				}
			}
			else
			{
				//otherwise it's false because we are on a popup page
				if (allergenVM.IsSelected)
				{
					// The same two palettes as the page branch, swapped, so a selected allergen
					// here looks like an unselected one on the page.
					allergenVM.AllergenBackgroundColor = Xamarin.Forms.Color.FromHex("255980");
					allergenVM.AllergenImage = allergenVM.AllergenName.ToLower().Replace(" ", "") + "white.png";
					allergenVM.AllergenTextColor = Xamarin.Forms.Color.White;
					allergenVM.AllergenOutlineColor = Xamarin.Forms.Color.White;
				}
				else
				{
					allergenVM.AllergenBackgroundColor = Xamarin.Forms.Color.White;
					allergenVM.AllergenImage = allergenVM.AllergenName.ToLower().Replace(" ", "") + "blue.png";
					allergenVM.AllergenTextColor = Xamarin.Forms.Color.FromHex("255980");
					allergenVM.AllergenOutlineColor = Xamarin.Forms.Color.FromHex("255980");
				}
			}

			if (updateProfile)
			{
				IProfileService profileService = Resolver.Resolve<IProfileService>();

				if (QuaraToApp.MyProfileAllergens == null)
				{
					QuaraToApp.MyProfileAllergens = new List<string>();
				}
				if (allergenVM.IsSelected)
				{
					// The Contains check keeps the profile list free of duplicates.
					if (!QuaraToApp.MyProfileAllergens.Contains(allergenVM.AllergenName))
					{
						QuaraToApp.MyProfileAllergens.Add(allergenVM.AllergenName);
					}
				}
				else
				{
					if (QuaraToApp.MyProfileAllergens.Contains(allergenVM.AllergenName))
					{
						QuaraToApp.MyProfileAllergens.Remove(allergenVM.AllergenName);
					}
				}

				// Rebuilding from the master list puts the names in QuaraToAllergensAll.data order
				// and drops any name not in it, e.g. master [A,B,C] with profile [C,A] gives
				// [A,C].
				var newListOfStrings = new List<string>();
				foreach (var allergen in QuaraToApp.QuaraToAllergensAll.data)
				{
					if (QuaraToApp.MyProfileAllergens.Contains(allergen.name))
					{
						newListOfStrings.Add(allergen.name);
					}
				}
				// The local profile is changed before the request is awaited.
				QuaraToApp.AEUserProfile.data.profile.allergies = newListOfStrings;

				var allergenProfile = new QuaraTo.Dto.AllergenProflleDto();
				allergenProfile.allergies = newListOfStrings;
				
				var response = await profileService.PostProfileAllergiesOnlyAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken
					, allergenProfile, new CancellationToken());
				if (response != null) //here we know that it's successful because no exception has been thrown
				{
					Settings.SearchAllergensOverride = false;
				}
			}

			if (updateSearch)
			{
				if (allergenVM.IsSelected)
				{
					if (QuaraToApp.MySearchAllergens == null)
					{
						QuaraToApp.MySearchAllergens = new List<string>();
					}
					// A name is added only if absent, the master list is loaded, and a master
					// entry of that name has order other than 999999.
					if (!QuaraToApp.MySearchAllergens.Contains(allergenVM.AllergenName)
						&& QuaraToApp.QuaraToAllergensAll != null
						&& QuaraToApp.QuaraToAllergensAll.data
							.Where(x => x.order != 999999)
							.Where(x => x.name == allergenVM.AllergenName)
							.Any())
					{
						QuaraToApp.MySearchAllergens.Add(allergenVM.AllergenName);
					}
				}
				else
				{
					// The null check is needed because removal can run before the search list was
					// ever created.
					if (QuaraToApp.MySearchAllergens != null && QuaraToApp.MySearchAllergens.Contains(allergenVM.AllergenName))
					{
						QuaraToApp.MySearchAllergens.Remove(allergenVM.AllergenName);
					}
				}
			}
		}
	}
}

/*
 * View model for AllergensIntolerancesPage. It holds an allergen list, which is set through
 * SetProperty, and a filter string that is assigned directly. The allergen service is resolved
 * only the first time it is used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaraTo
{
	[ViewType(typeof(AllergensIntolerancesPage))]
	public class AllergensIntolerancesViewModel : ViewModel
	{
		List<AllergenModel> _allergens;

		IAllergenService _allergenService;


		/// <summary>
		/// The Resolver lookup runs once, and later reads return the cached service.
		/// </summary>
		IAllergenService AllergenService => _allergenService ?? (_allergenService = Resolver.Resolve<IAllergenService>());

		string _filter;
		public string Filter
		{
			get { return _filter; }
			set { _filter = value; }
		}

		public List<AllergenModel> Allergens
		{
			get { return _allergens; }
			set { SetProperty(ref _allergens, value); }
		}

		public async Task LoadAllergens()
		{
		}
	}
}

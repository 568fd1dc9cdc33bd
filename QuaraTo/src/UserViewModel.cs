using QuaraTo.Base;
using QuaraTo.Services;
using Xamarin.Forms;
using QuaraTo.Dtos;
using System.Net.Http;
using QuaraTo.Resx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using Plugin.GoogleAnalytics;
using ModernHttpClient;

namespace QuaraTo
{
    /// <summary>
    /// Bound to QuaraToUserPage by ViewType. It adds nothing to the base ViewModel.
    /// </summary>
    [ViewType(typeof(QuaraToUserPage))]
    public class UserViewModel : ViewModel
    {
        public UserViewModel()
        {
        }
    }
}

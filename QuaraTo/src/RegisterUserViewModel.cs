using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using QuaraTo.Dtos;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Registration, plain or after a social sign-in, with the allergen tiles; and, opened from the
    /// profile's edit button (WhereComingFrom.EditUserProfile), the edit of the signed-in profile.
    /// Each command ends by completing TaskCompletionSource for the calling flow.
    /// </summary>
    [ViewType(typeof(RegisterUserPage))]
    public class RegisterUserViewModel : UserProfileViewModelSuper, IAllergenViewModel
    {
        bool _isSocialLogin;
        bool _loaded;
        ImageSource _avatarPreview;
        Command _registerCommand;
        Command _saveCommand;
        Command _backCommand;
        Command _skipCommand;
        Command _changePictureCommand;
        Command _allergenSelectedVMCommand;
        Command _selectOtherAllergensCommand;

        /// <summary>
        /// Reads the mode: edit when the profile's edit button opened the page for a signed-in user.
        /// </summary>
        public RegisterUserViewModel()
        {
            IsEditMode = QuaraToApp.WhereComingFrom == WhereComingFrom.EditUserProfile
                && !string.IsNullOrEmpty(QuaraToApp.QuaraToAppSettings?.BearerAccessToken);
        }

        /// <summary>
        /// Gets or sets the source completed with where the flow goes next.
        /// </summary>
        public TaskCompletionSource<WhereToGoNext> TaskCompletionSource { get; set; }

        /// <summary>
        /// Gets or sets the action the Apple flow hands in; that flow closes the page itself once
        /// TaskCompletionSource completes.
        /// </summary>
        public Action AfterAppleRegistrationAction { get; set; }

        /// <summary>
        /// Gets or sets whether the user comes from a social sign-in (no password then).
        /// </summary>
        public bool IsSocialLogin
        {
            get { return _isSocialLogin; }
            set
            {
                SetProperty(ref _isSocialLogin, value);
                OnPropertyChanged(nameof(DisplayText));
                OnPropertyChanged(nameof(IsPasswordVisible));
            }
        }

        /// <summary>
        /// Gets or sets the social provider ("facebook", "twitter", "apple").
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the provider's token (the Apple user id for Apple).
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the provider's secret.
        /// </summary>
        public string Secret { get; set; }

        /// <summary>
        /// Gets whether the page edits the signed-in profile rather than registering.
        /// </summary>
        public bool IsEditMode { get; }

        /// <summary>
        /// Gets whether the page registers a new user.
        /// </summary>
        public bool IsNotEditMode => !IsEditMode;

        /// <summary>
        /// Gets whether a password is asked for (plain registration only).
        /// </summary>
        public bool IsPasswordVisible => !IsEditMode && !IsSocialLogin;

        /// <summary>
        /// Gets the text at the top of the page.
        /// </summary>
        public string DisplayText => IsEditMode ? "Edit your profile"
            : IsSocialLogin ? ConstValues.REGISTERUSERPAGE_SOCIAL_DISPLAYTEXT : ConstValues.REGISTERUSERPAGE_REGULAR_DISPLAYTEXT;

        /// <summary>
        /// Gets or sets the preview of a picture chosen on the device.
        /// </summary>
        public ImageSource AvatarPreview
        {
            get { return _avatarPreview; }
            set { SetProperty(ref _avatarPreview, value); }
        }

        /// <summary>
        /// Gets or sets the allergens chosen on the form.
        /// </summary>
        public List<AllergenDetailDto> SelectedAllergens { get; set; } = new List<AllergenDetailDto>();

        /// <summary>
        /// Gets or sets the tiles of the allergen layout.
        /// </summary>
        public List<AllergenDetailViewModel> AEAllergens2 { get; set; }

        /// <summary>
        /// Gets or sets the layout the allergen tiles are built into (set by the page).
        /// </summary>
        public StackLayout QuaraToAllergensLayout { get; set; }

        /// <summary>
        /// Raised with every invalid field, one per line.
        /// </summary>
        public EventHandler<MessageEventArgs> WarningMessageToUser { get; set; }

        /// <summary>
        /// Raised with a message for an OK alert.
        /// </summary>
        public EventHandler<MessageEventArgs> GenericOKMessageToUser { get; set; }

        /// <summary>
        /// Registers, signs in, saves the chosen allergens and completes with SearchPage.
        /// </summary>
        public Command RegisterCommand => _registerCommand ?? (_registerCommand = new Command(async () => await ExecuteRegisterCommand()));

        /// <summary>
        /// Saves the edited profile and completes with ProfilePage.
        /// </summary>
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await ExecuteSaveCommand()));

        /// <summary>
        /// Completes with Back.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(() => TaskCompletionSource?.TrySetResult(WhereToGoNext.Back)));

        /// <summary>
        /// Completes with Skip.
        /// </summary>
        public Command SkipCommand => _skipCommand ?? (_skipCommand = new Command(() => TaskCompletionSource?.TrySetResult(WhereToGoNext.Skip)));

        /// <summary>
        /// Opens CameraPage to take or pick the profile's picture.
        /// </summary>
        public Command ChangePictureCommand => _changePictureCommand ?? (_changePictureCommand = new Command(() => CreateNewAvatar()));

        /// <summary>
        /// Toggles a tile and records it in SelectedAllergens.
        /// </summary>
        public Command AllergenSelectedVMCommand
        {
            get
            {
                return _allergenSelectedVMCommand ?? (_allergenSelectedVMCommand = new Command<AllergenDetailViewModel>(
                    async (allergen) => await ExecuteAllergenSelectedVMCommand(allergen), (allergen) => true));
            }
        }

        /// <summary>
        /// Toggles the tile (nothing is sent until registration).
        /// </summary>
        public async Task ExecuteAllergenSelectedVMCommand(AllergenDetailViewModel allergenVM)
        {
            await CommonProfileCommands.ExecuteAllergenSelectedCommand(allergenVM, true, false, false, true);
            var existing = SelectedAllergens.Find(x => x.AllergenName == allergenVM.AllergenName);
            if (existing != null)
            {
                existing.IsSelected = allergenVM.IsSelected;
            }
            else
            {
                SelectedAllergens.Add(new AllergenDetailDto { AllergenName = allergenVM.AllergenName, IsSelected = allergenVM.IsSelected });
            }
        }

        /// <summary>
        /// Opens OtherAllergensPage and takes its choices.
        /// </summary>
        public Command SelectOtherAllergensCommand
        {
            get
            {
                return _selectOtherAllergensCommand ?? (_selectOtherAllergensCommand = new Command(async () =>
                {
                    var tcs = new TaskCompletionSource<List<AllergenDetailDto>>();
                    await QuaraToApp.LostOurNav.PushModalAsync<OtherAllergensViewModel>((vm, page) =>
                    {
                        vm.SelectedAllergens = SelectedAllergens;
                        vm.TaskCompletionSource = tcs;
                    }, true);
                    SelectedAllergens = await tcs.Task;
                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                    await BuildAllergenLayoutAsync();
                }));
            }
        }

        /// <summary>
        /// The field checks of registration and edit; each message names one invalid field.
        /// </summary>
        public List<string> CheckForErrors()
        {
            var errors = new List<string>();
            if (!IsEditMode && string.IsNullOrWhiteSpace(Username))
            {
                errors.Add("Please enter a Username.");
            }
            if (IsPasswordVisible && (Password == null || Password.Length < ConstValues.PASSWORD_REQUIRED_LENGTH))
            {
                errors.Add($"Please enter a Password of at least {ConstValues.PASSWORD_REQUIRED_LENGTH} characters.");
            }
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                errors.Add("Please enter your First Name.");
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                errors.Add("Please enter your Last Name.");
            }
            if (string.IsNullOrEmpty(EmailAddress) || !EmailAddress.Contains("@"))
            {
                errors.Add("Please enter a valid Email Address.");
            }
            if (!string.IsNullOrEmpty(ZipCode) && (ZipCode.Length != ConstValues.ZIPCODE_REQUIRED_LENGTH || !ZipCode.All(char.IsDigit)))
            {
                errors.Add($"Please enter a {ConstValues.ZIPCODE_REQUIRED_LENGTH} digit Zip Code.");
            }
            return errors;
        }

        bool Warn()
        {
            var errors = CheckForErrors();
            if (errors.Count > 0)
            {
                WarningMessageToUser?.Invoke(this, new MessageEventArgs(string.Join("\n", errors)));
            }
            return errors.Count > 0;
        }

        async Task ExecuteRegisterCommand()
        {
            if (IsBusy || Warn())
            {
                return;
            }
            IsBusy = true;
            try
            {
                var accountService = Resolver.Resolve<IAccountService>();
                var ct = new CancellationToken(false);
                var registered = IsSocialLogin
                    ? await accountService.PutRegisterWithAsync(Provider, Token, Secret, Username, FirstName, LastName, EmailAddress, ct)
                    : await accountService.PutRegisterAsync(Username, Password, FirstName, LastName, EmailAddress, ct);
                var reply = JOjbectToDtoConverter.ConvertToAccount(registered);
                if (reply.data == null)
                {
                    IsBusy = false;
                    var error = reply.messages.Find(x => x.severity == "Error");
                    GenericOKMessageToUser?.Invoke(this, new MessageEventArgs(error?.message?.error_description ?? "Registration was unsuccessful. The username may already be taken."));
                    return;
                }

                JObject login;
                if (!IsSocialLogin)
                {
                    login = await accountService.LoginAsync(Username, Password, ct);
                }
                else if (Provider == "apple")
                {
                    login = await accountService.LoginWithAsync(new AppleLoginModel { Username = Token, Token = new AppleToken { IDToken = Secret, Email = EmailAddress } }, ct);
                }
                else
                {
                    login = await accountService.LoginWithAsync(Provider, Token, Secret, ct);
                }
                var account = JOjbectToDtoConverter.ConvertToAccount(login);
                if (account == null || account.data == null)
                {
                    IsBusy = false;
                    GenericOKMessageToUser?.Invoke(this, new MessageEventArgs("Your account was created. Please log in."));
                    TaskCompletionSource?.TrySetResult(WhereToGoNext.Back);
                    return;
                }

                var token = account.data.access_token;
                Settings.BearerAccessToken = token;
                Settings.LoggedInUserName = Username;
                Settings.SkipRegistration = true;
                QuaraToApp.QuaraToAppSettings.DidJustLogIn = true;
                QuaraToApp.QuaraToAppSettings.BearerAccessToken = token;
                QuaraToApp.QuaraToAppSettings.SkipRegistration = true;

                // The chosen allergens (and zip, and a social picture) go to the new profile.
                var chosen = SelectedAllergens.Where(x => x.IsSelected).Select(x => x.AllergenName).ToList();
                var profile = new ProfileDetailDto
                {
                    allergies = QuaraToApp.QuaraToAllergensAll?.data?.Select(x => x.name).Where(chosen.Contains).ToList() ?? chosen,
                    address = string.IsNullOrEmpty(ZipCode) ? null : new AddressDto { zip = ZipCode },
                    avatar = string.IsNullOrEmpty(AvatarOption) ? null : Avatar,
                    avatarOption = string.IsNullOrEmpty(AvatarOption) ? null : AvatarOption
                };
                await Resolver.Resolve<IProfileService>().PostProfileAsync(token, profile, ct);

                QuaraToApp.AEUserProfile = null;
                await QuaraToApp.LoadUserProfileGlobal();
                IsBusy = false;
                TaskCompletionSource?.TrySetResult(WhereToGoNext.SearchPage);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        async Task ExecuteSaveCommand()
        {
            if (IsBusy || Warn())
            {
                return;
            }
            IsBusy = true;
            try
            {
                var current = QuaraToApp.AEUserProfile?.data?.profile;
                var address = current?.address ?? new AddressDto();
                address.zip = ZipCode;
                var body = new ProfileDetailDto
                {
                    firstName = FirstName,
                    lastName = LastName,
                    email = new EmailDto { address = EmailAddress, frequency = current?.email?.frequency, optIn = current?.email?.optIn ?? false },
                    address = address
                };
                if (AvatarOption == "device" && !string.IsNullOrEmpty(Avatar))
                {
                    body.avatar = Avatar;
                    body.avatarOption = AvatarOption;
                    body.avatarContentType = AvatarContentType;
                }
                var result = await Resolver.Resolve<IProfileService>().PostProfileAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, body, new CancellationToken(false));
                IsBusy = false;
                var failed = result == null || result.SelectTokens("$..severity").Any(s => s.ToString().StartsWith("error", StringComparison.OrdinalIgnoreCase));
                if (failed)
                {
                    GenericOKMessageToUser?.Invoke(this, new MessageEventArgs("Your profile could not be saved. Please try again."));
                    return;
                }
                QuaraToApp.AEUserProfile = null;
                TaskCompletionSource?.TrySetResult(WhereToGoNext.ProfilePage);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Shows a picture chosen on the device as the preview.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Avatar) && AvatarOption == "device" && !string.IsNullOrEmpty(Avatar))
            {
                var bytes = Convert.FromBase64String(Avatar);
                AvatarPreview = ImageSource.FromStream(() => new MemoryStream(bytes));
            }
        }

        /// <summary>
        /// On first showing: fills the form from the profile (edit), or builds the allergen tiles.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            try
            {
                if (IsEditMode)
                {
                    if (QuaraToApp.AEUserProfile == null)
                    {
                        QuaraToApp.AEUserProfile = JOjbectToDtoConverter.ConvertToProfile(await Resolver.Resolve<IProfileService>().GetProfileAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, "", new CancellationToken(false)));
                    }
                    var profile = DtoToModelConverter.ConvertToUserProfileViewModel(QuaraToApp.AEUserProfile);
                    Username = profile.Username;
                    FirstName = profile.FirstName;
                    LastName = profile.LastName;
                    EmailAddress = profile.EmailAddress;
                    ZipCode = profile.ZipCode;
                    ProfileImage = ProfileViewModel.AvatarAddress(profile.Username);
                    GoogleAnalytics.Current.Tracker.SendView("EditProfilePage");
                }
                else
                {
                    if (QuaraToApp.QuaraToAllergensAll == null)
                    {
                        QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));
                    }
                    await BuildAllergenLayoutAsync();
                    GoogleAnalytics.Current.Tracker.SendView("RegisterUserPage");
                }
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        async Task BuildAllergenLayoutAsync()
        {
            if (QuaraToAllergensLayout == null)
            {
                return;
            }
            var names = SelectedAllergens.Where(x => x.IsSelected).Select(x => x.AllergenName).ToList();
            AEAllergens2 = CommonProfileBindings.SetupBindingsForAllergiesToDisplayOnDarkBackground(names, true);
            await CommonProfileBindings.SetupAllergenLayout(this, QuaraToAllergensLayout, true, SelectedAllergens, "forRegisterUserViewModel");
        }
    }
}

/*
 * Builds allergen badge view models and lays the badges out as rows in Xamarin.Forms for
 * profile-style screens. The two list builders load the shared allergen catalogue into
 * QuaraToApp.QuaraToAllergensAll on first use, drop entries with order 999999, sort by order, and
 * give each allergen a colour scheme that depends on whether it is in the caller's selection.
 * SetupAllergenLayout then reads the view model's AEAllergens2 list and places its badges into up
 * to four horizontal rows of three. Once ten badges are placed, it adds an "Other Allergies"
 * button built by buildMoreAllergens. SetupAllergenLayout never loads the catalogue itself, so the
 * catalogue must already be loaded or nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Holds only static helpers; the one state they share is the catalogue cached in
    /// QuaraToApp.QuaraToAllergensAll.
    /// </summary>
    public class CommonProfileBindings
    {

        /// <summary>
        /// For a dark page, a selected allergen gets a white fill, 255980 text and outline, and the
        /// "blue" icon, while an unselected one gets the reverse. The result has one entry per
        /// catalogue item in catalogue order, so names in allergensToApply that match no catalogue
        /// item are ignored. An empty list is returned if the catalogue or its data is null.
        /// </summary>
        public static List<AllergenDetailViewModel> SetupBindingsForAllergiesToDisplayOnDarkBackground(List<string> allergensToApply, bool allowClickable = true)
        {

            List<AllergenDetailViewModel> AEAllergens = new List<AllergenDetailViewModel>();

            // The catalogue is fetched only once and cached for every later call, including the
            // light-background builder. If the conversion yields null, the field stays null and
            // the next call fetches again.
            if (QuaraToApp.QuaraToAllergensAll == null)
            {
                // .Result blocks the calling thread until the service task finishes; a faulted
                // task throws here as an AggregateException.
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(Resolver.Resolve<IAllergenService>().GetAllergensAsync("").Result);
            }

            if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data != null)
            {
                // Entries with order 999999 are excluded, and OrderBy is stable, so allergens with
                // equal order keep their catalogue sequence.
                foreach (AllergenDetailDto item in QuaraToApp.QuaraToAllergensAll.data.FindAll(x => x.order != 999999).OrderBy(ao => ao.order))
                {


                    // A null or empty selection makes every badge unselected.
                    if (allergensToApply != null && allergensToApply.Count > 0)
                    {
                        // Matching is an exact, case-sensitive comparison with the catalogue name.
                        if (allergensToApply.Find(a => a == item.name) != null)
                        {
                            // The icon file name is the lowercased name with spaces removed plus a
                            // suffix, so "Tree Nuts" becomes "treenutsblue.png".
                            AEAllergens.Add(new AllergenDetailViewModel { IsSelected = true, AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "blue.png", AllergenBackgroundColor = Color.White, AllergenTextColor = Color.FromHex("255980"), AllergenOutlineColor = Color.FromHex("255980"), AllowClickable = allowClickable });

                        }
                        else
                        {

                            AEAllergens.Add(new AllergenDetailViewModel { AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "white.png", IsSelected = false, AllergenBackgroundColor = Color.FromHex("255980"), AllergenTextColor = Color.White, AllergenOutlineColor = Color.White, AllowClickable = allowClickable });

                        }
                    }
                    else
                    {
                        AEAllergens.Add(new AllergenDetailViewModel { AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "white.png", IsSelected = false, AllergenBackgroundColor = Color.FromHex("255980"), AllergenTextColor = Color.White, AllergenOutlineColor = Color.White, AllowClickable = allowClickable });

                    }

                }
            }

            return AEAllergens;

        }

        /// <summary>
        /// This mirrors the dark builder with the colours swapped: a selected allergen gets a
        /// 255980 fill, white text and outline, and the "white" icon, while an unselected one gets
        /// a white fill. Catalogue loading, filtering and ordering are the same.
        /// </summary>
        public static List<AllergenDetailViewModel> SetupBindingsForAllergiesToDisplayOnLightBackground(List<string> allergensToApply, bool allowClickable = true)
        {

            List<AllergenDetailViewModel> AEAllergens = new List<AllergenDetailViewModel>();

            if (QuaraToApp.QuaraToAllergensAll == null)
            {
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(Resolver.Resolve<IAllergenService>().GetAllergensAsync("").Result);
            }

            if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data != null)
            {
                foreach (AllergenDetailDto item in QuaraToApp.QuaraToAllergensAll.data.FindAll(x => x.order != 999999).OrderBy(ao => ao.order))
                {


                    if (allergensToApply != null && allergensToApply.Count > 0)
                    {
                        if (allergensToApply.Find(a => a == item.name) != null)
                        {
                            AEAllergens.Add(new AllergenDetailViewModel { IsSelected = true, AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "white.png", AllergenBackgroundColor = Color.FromHex("255980"), AllergenTextColor = Color.White, AllergenOutlineColor = Color.White, AllowClickable = allowClickable });

                        }
                        else
                        {

                            AEAllergens.Add(new AllergenDetailViewModel { AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "blue.png", IsSelected = false, AllergenBackgroundColor = Color.White, AllergenTextColor = Color.FromHex("255980"), AllergenOutlineColor = Color.FromHex("255980"), AllowClickable = allowClickable });

                        }
                    }
                    else
                    {
                        AEAllergens.Add(new AllergenDetailViewModel { AllergenName = item.name, AllergenImage = item.name.ToLower().Replace(" ", "") + "blue.png", IsSelected = false, AllergenBackgroundColor = Color.White, AllergenTextColor = Color.FromHex("255980"), AllergenOutlineColor = Color.FromHex("255980"), AllowClickable = allowClickable });

                    }

                }
            }

            return AEAllergens;

        }

        /// <summary>
        /// Badges come from vm.AEAllergens2, not from the catalogue; the catalogue only acts as a
        /// gate. The method is async but awaits nothing, so it runs to completion synchronously.
        /// </summary>
        public static async Task SetupAllergenLayout(IAllergenViewModel vm, StackLayout QuaraToAllergensLayout, bool moreAllergensEnabled = false, List<AllergenDetailDto> allergensSelected = null, string buildMoreScreenforViewModel = null)
        {
            // No loading happens here, so a builder above must have filled the cache first;
            // otherwise the layout is left untouched.
            if (QuaraToApp.QuaraToAllergensAll == null || QuaraToApp.QuaraToAllergensAll.data == null)
            {
                return;
            }
			
			if(vm == null || vm.AEAllergens2 == null){
				return;
			}
			
			// Clearing first means a repeat call rebuilds the rows instead of appending a second
			// set.
			if(QuaraToAllergensLayout.Children.Count > 0){
				QuaraToAllergensLayout.Children.Clear();
			}

            if (QuaraToApp.QuaraToAllergensAll.data.FindAll(x => x.order != 999999).OrderBy(ao => ao.order) != null)
            {

                // There are four row stacks. Each one is attached to the outer layout only when it
                // fills, when it receives the "Other Allergies" button, or at the end if it is
                // left part-filled.
                StackLayout stp1 = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                StackLayout stp2 = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill };
                StackLayout stp3 = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                StackLayout stp4 = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                List<StackLayout> stackedLayouts = new List<StackLayout>();
                //add stacks to list
                stackedLayouts.Insert(0, stp1);
                stackedLayouts.Insert(1, stp2);
                stackedLayouts.Insert(2, stp3);
                stackedLayouts.Insert(3, stp4);


                // CurrentNumber is the slot within the current row (0 to 2), CurrentStack is the
                // row index, and StackCount is the total number of badges placed so far.
                int AllergyLayoutCurrentNumber = 0;
                int AllergyLayoutCurrentStack = 0;
                int AllergyLayoutMaxStacks = stackedLayouts.Count;
                int AllergyLayoutStackCount = 0;

                foreach (AllergenDetailViewModel displayAllergy in vm.AEAllergens2)
                {

                    Image SLAEAllergy = new Image { WidthRequest = 22, HeightRequest = 22, Aspect = Aspect.Fill, HorizontalOptions = LayoutOptions.Start };
                    SLAEAllergy.SetBinding(Image.SourceProperty, "AllergenImage");

                    Label SLAEAllergyName = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), FontAttributes = FontAttributes.Bold, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
                    SLAEAllergyName.SetBinding(Label.TextProperty, "AllergenName");
                    SLAEAllergyName.SetBinding(Label.TextColorProperty, "AllergenTextColor");

                    //creates the stack hosting the button and label and touch event
                    StackLayout allergenStackLayout = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("255980"), WidthRequest = 200, HeightRequest = 50};
                    // The image, label and frame bind by property name, and they resolve those
                    // names through this inherited binding context. Renaming a view-model property
                    // therefore silently blanks the badge rather than failing to compile.
                    allergenStackLayout.BindingContext = displayAllergy;

                    StackLayout slButtonContent = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(2, 2, 2, 2) };
                    slButtonContent.Children.Add(SLAEAllergy);
                    slButtonContent.Children.Add(SLAEAllergyName);

                    // Only the branch for the running platform executes. On any other platform,
                    // the badge stack is added to a row with no content.
                    Device.OnPlatform(iOS: () =>
                    {


                        //creates the button that wraps the image and label, outling it
                        Frame AEButtonPlusName = new Frame { HasShadow = false, Padding = new Thickness(3), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, Content = slButtonContent };
                        // On iOS the frame carries both the outline and the fill binding, and a
                        // single recognizer on the whole badge stack handles taps.
                        AEButtonPlusName.SetBinding(Frame.OutlineColorProperty, "AllergenOutlineColor");
                        AEButtonPlusName.SetBinding(VisualElement.BackgroundColorProperty, "AllergenBackgroundColor");


                        allergenStackLayout.Children.Add(AEButtonPlusName);


                        //if allergen is not currently selected(clickable), allow click to add to allergen collection that you want to filter by\
                        if (displayAllergy.AllowClickable == true)
                        {
                            //adds the allergen to the selected allergens upon click
                            TapGestureRecognizer tapGestureRecognizerForCheck = new TapGestureRecognizer();
                            // The badge's own view model is passed as the parameter so the command
                            // knows which allergen was tapped. When AllowClickable is false, no
                            // recognizer is attached and taps do nothing.
                            tapGestureRecognizerForCheck.Command = vm.AllergenSelectedVMCommand;
                            tapGestureRecognizerForCheck.CommandParameter = displayAllergy;
                            allergenStackLayout.GestureRecognizers.Add(tapGestureRecognizerForCheck);
                        }

                    }, Android: () =>
                    {


                        //creates the button that wraps the image and label, outling it
                        Frame AEButtonPlusName = new Frame { HasShadow = false, Padding = new Thickness(3), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, BackgroundColor=Color.Transparent, Content = slButtonContent };
                        // On Android the frame stays transparent, and the fill binding sits on a
                        // wrapping stack of width 500 instead.
                        AEButtonPlusName.SetBinding(Frame.OutlineColorProperty, "AllergenOutlineColor");

                        StackLayout allergenStackLayout2 = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, WidthRequest = 500, HeightRequest = 50};
                        allergenStackLayout2.Children.Add(AEButtonPlusName);
                        allergenStackLayout2.SetBinding(VisualElement.BackgroundColorProperty, "AllergenBackgroundColor");

                        allergenStackLayout.Children.Add(allergenStackLayout2);


                        //if allergen is not currently selected(clickable), allow click to add to allergen collection that you want to filter by\
                        if (displayAllergy.AllowClickable == true)
                        {
                            //adds the allergen to the selected allergens upon click
                            AEButtonPlusName.GestureRecognizers.Add(new TapGestureRecognizer{Command = vm.AllergenSelectedVMCommand,CommandParameter = displayAllergy});
                            // The frame and the content row each get their own recognizer, and
                            // both run the same command with the same parameter.
                            slButtonContent.GestureRecognizers.Add(new TapGestureRecognizer{Command = vm.AllergenSelectedVMCommand,CommandParameter = displayAllergy});
                        }

                    });



                    // Badges past the fourth row are left out, as there is no row for them.
                    if (AllergyLayoutCurrentStack < AllergyLayoutMaxStacks)
                    {

                       // Example with twelve badges: badge 10 lands in row 3 at slot 0, and the
                       // button goes in at slot 1. Badge 11 is then inserted at slot 1, which
                       // pushes the button right. Badge 12 fills the row, whose attachment is
                       // skipped because it is already attached. CurrentStack then becomes 4, and
                       // any further badges are dropped.
                       stackedLayouts[AllergyLayoutCurrentStack].Children.Insert(AllergyLayoutCurrentNumber, allergenStackLayout);
                        AllergyLayoutCurrentNumber += 1;
                        AllergyLayoutStackCount += 1;



                        // A row holds three badges: after the third (number 3) the row is attached
                        // to the outer layout at its own index, unless the "Other Allergies" button
                        // attached it already, and the next row starts at position 0.
                        if (AllergyLayoutCurrentNumber > 2)
                        {
                            StackLayout slRowToAdd = stackedLayouts[AllergyLayoutCurrentStack];
                            if (!QuaraToAllergensLayout.Children.Contains(slRowToAdd))
                                QuaraToAllergensLayout.Children.Insert(AllergyLayoutCurrentStack, slRowToAdd);
                            AllergyLayoutCurrentNumber = 0;
                            AllergyLayoutCurrentStack += 1;
                        }
                        else if (AllergyLayoutStackCount == 10)
                        {

                            // This branch is reached only when the badge did not complete a row.
                            // With three per row, the tenth badge is the first in row 3, so the
                            // button appears only when at least ten badges exist.
                            StackLayout buildOtherAllergensStackLayout = buildMoreAllergens(vm, buildMoreScreenforViewModel, allergensSelected);

                            // When disabled, the button is transparent but still occupies its slot
                            // in the row.
                            if (moreAllergensEnabled == true)
                            {
                                buildOtherAllergensStackLayout.IsEnabled = true;
                                buildOtherAllergensStackLayout.Opacity = 1;
                            }
                            else
                            {
                                buildOtherAllergensStackLayout.IsEnabled = false;
                                buildOtherAllergensStackLayout.Opacity = 0;
                            }

                            stackedLayouts[AllergyLayoutCurrentStack].Children.Insert(AllergyLayoutCurrentNumber, buildOtherAllergensStackLayout);

                            StackLayout slRowToAdd = stackedLayouts[AllergyLayoutCurrentStack];
                            // The insert index equals the outer layout's current child count,
                            // because the layout was cleared and rows are attached in order.
                            QuaraToAllergensLayout.Children.Insert(AllergyLayoutCurrentStack, slRowToAdd);
                        }
                    }
                }

                // A last row left part-filled, with no "Other Allergies" button, is attached too.
                if (AllergyLayoutCurrentStack < AllergyLayoutMaxStacks && AllergyLayoutCurrentNumber > 0 && !QuaraToAllergensLayout.Children.Contains(stackedLayouts[AllergyLayoutCurrentStack]))
                {
                    QuaraToAllergensLayout.Children.Insert(AllergyLayoutCurrentStack, stackedLayouts[AllergyLayoutCurrentStack]);
                }
            }
        }

        /// <summary>
        /// Returns a stack that runs vm.SelectOtherAllergensCommand with no parameter when tapped.
        /// Its look depends on whether any selected allergen lacks a badge and on which screen
        /// asked for it.
        /// </summary>
        static StackLayout buildMoreAllergens(IAllergenViewModel vm, string buildMoreScreenforViewModel, List<AllergenDetailDto> allergensSelected)
        {
            bool otherSelected = false;
            // Only these three screen values can produce the selected look; any other value,
            // including null, always gets the unselected one.
            if (buildMoreScreenforViewModel == "forRateRestaurantViewModel" || buildMoreScreenforViewModel == "forRegisterUserViewModel" || buildMoreScreenforViewModel == "forProfileViewModel")
            {
                if (allergensSelected != null && allergensSelected.Count > 0)
                {

                    foreach (var allergen in allergensSelected)
                    {
                        // Names are compared case-insensitively against the badges in
                        // vm.AEAllergens2, which the caller has already checked for null. For
                        // example, a selected "Mustard" with no matching badge sets otherSelected.
                        var existingAllergen = vm.AEAllergens2.Where(x => x.AllergenName.ToLower() == allergen.AllergenName.ToLower()).FirstOrDefault();
                        if (existingAllergen == null && allergen.IsSelected == true)
                        {
                            otherSelected = true;
                        }
                    }

                }
            }

            Image SLAEAllergy = new Image { WidthRequest = 22, HeightRequest = 22, Aspect = Aspect.Fill };
            SLAEAllergy.Source = "ae_icon";

            // In the unselected look with the default screen, the text and outline are white on a
            // 255980 fill. For "forRateRestaurantViewModel", the text and outline are 255980 on a
            // transparent fill.
            if (otherSelected == false)
            {
                Color textColor = Color.White;
                if (buildMoreScreenforViewModel == "forRateRestaurantViewModel")
                {
                    textColor = Color.FromHex("255980");
                }
                Label SLOtherAllergyName = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), FontAttributes = FontAttributes.Bold, XAlign = TextAlignment.Center, YAlign = TextAlignment.Center, Text = "Other Allergies", TextColor = textColor };
                Color labelColor = Color.White;
                if (buildMoreScreenforViewModel == "forRateRestaurantViewModel")
                {
                    labelColor = Color.FromHex("255980");
                }

                Color backgroundColor = Color.FromHex("255980");
                if (buildMoreScreenforViewModel == "forRateRestaurantViewModel")
                {
                    backgroundColor = Color.Transparent;
                }
                //Stacked allergen and name
                Frame AEButtonPlusName = new Frame { HasShadow = false, Padding = new Thickness(3), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, OutlineColor = labelColor, BackgroundColor = Color.Transparent, Content = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(4, 2, 4, 2), Children = { SLOtherAllergyName } } };

                StackLayout allergenStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = backgroundColor, WidthRequest = 500, HeightRequest = 50, Children = { AEButtonPlusName } };

                // Both platforms attach the same recognizer to the outer stack; only how it is
                // constructed differs.
                Device.OnPlatform(iOS: () =>
                {
                    TapGestureRecognizer tapGestureRecognizerForCheck = new TapGestureRecognizer();
                    tapGestureRecognizerForCheck.Command = vm.SelectOtherAllergensCommand;
                    allergenStackLayout.GestureRecognizers.Add(tapGestureRecognizerForCheck);

                }, Android: () =>
                {
                    allergenStackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = vm.SelectOtherAllergensCommand });
                });

                return allergenStackLayout;
            }
            else
            {
                // The selected look has no outlined frame, just nested stacks on a solid fill. The
                // default screen shows 255980 text on white, and "forRateRestaurantViewModel"
                // shows white text on 255980, which inverts the unselected colours.
                Color labelColor = Color.FromHex("255980");
                if (buildMoreScreenforViewModel == "forRateRestaurantViewModel")
                {
                    labelColor = Color.White;
                }
                Color frameColor = Color.White;
                if (buildMoreScreenforViewModel == "forRateRestaurantViewModel")
                {
                    frameColor = Color.FromHex("255980");
                }
                Label SLOtherAllergyName = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), FontAttributes = FontAttributes.Bold, XAlign = TextAlignment.Center, YAlign = TextAlignment.Center, Text = "Other Allergies", TextColor = labelColor };

                StackLayout allergenStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = frameColor, WidthRequest = 500, HeightRequest = 50, Children = { new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.Transparent, Children = { new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(4, 2, 4, 2), Children = { SLOtherAllergyName } } } } } };

                Device.OnPlatform(iOS: () =>
                {
                    TapGestureRecognizer tapGestureRecognizerForUnCheck = new TapGestureRecognizer();
                    tapGestureRecognizerForUnCheck.Command = vm.SelectOtherAllergensCommand;
                    allergenStackLayout.GestureRecognizers.Add(tapGestureRecognizerForUnCheck);

                }, Android: () =>
                {
                    allergenStackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = vm.SelectOtherAllergensCommand });

                });

                return allergenStackLayout;
            }




        }


    }
}

using System;
using Prism.Navigation;
using Xamarin.Forms;
using SafetyProduct.Legacy.ViewModels;
#if FOREIGN_PROGRAM
using SafetyProduct.Models.LocalModels;
using SafetyProduct.Services.AppIndexing;
using SafetyProduct.Models.TaskSnippets;
using SafetyProduct.Services.Storage;
using SafetyProduct.Services.Crashes;
using SafetyProduct.Services.Authentication;
using SafetyProduct.Models.Auth;
using SafetyProduct.ProjectShare;
using SafetyProduct.Services.AppIndexing;
using SafetyProduct.Services.Authentication;
using SafetyProduct.Services.Crashes;
using SafetyProduct.Services.Rights;
using static SafetyProduct.Services.ApiConstants;
#endif
using Prism.Services;
using SafetyProduct.Helpers;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Acr.UserDialogs;
using SafetyProduct.CustomControls;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.Models.RemoteModels;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity.Abstractions;
using Prism.Navigation;
using SafetyProduct.Helpers;
using SafetyProduct.Localization;
using SafetyProduct.Models.RemoteModels;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using SafetyProduct.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private void AdjustSearchContactBar()
        {
                         if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
        {
            var SearchContactBar =  ( this.pageContent.FindByName<SearchBar>("SearchContactBar"));
            SearchContactBar?.SetValue(SearchBar.MinimumHeightRequestProperty, DeviceFormFactorHelper.IsPhone ? 56 : 64);

        }
        }

#if FOREIGN_PROGRAM
        private async void PopSyncActionsPopup(object sender, EventArgs e)
        {
            await this.Navigation.PushPopupAsync(new EntitySyncActionsPopup(true, false));
        }    
        
        private async void Wrapper_TaskImagesButton_Clicked(object sender, EventArgs e)
        {
            BindableUI.UseSafeMode = true;
            Button doneButton = (Button)sender;
            MultyLineButton target = (MultyLineButton)doneButton.BindingContext;
            SurveyImageDataModel item = (SurveyImageDataModel)target.BindingContext;    
            
                    await NavigateAsync(nameof(EditImagePage), (ImagePageContextViewModel.NavigationKey, new ImagePageContextViewModel(item, item.TasksCount)));
           BindableUI.UseSafeMode = false;
        }
#endif

        private DataTemplate CreateAuditImageTemplate()
        {
            return new DataTemplate(CreateAuditImageView);
        }

        private object CreateAuditImageView()
        {
            var grid = new Grid
            {
                HeightRequest = 148,
                RowSpacing = 2,
                ColumnSpacing = 20,
                Padding = new Thickness(0, 4),
                VerticalOptions = LayoutOptions.Start
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = 34 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 66 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
            titleLabel.SetBinding(Label.TextProperty, "ImageTitle");
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var takeOrViewButton = new MultyLineButton
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 15,
                WidthRequest = 140
            };
            takeOrViewButton.SetBinding(Button.TextProperty, new Binding("IsPhotoExist", converter: (IValueConverter)FindResource("BoolToStringConverterExistPhotoShow")));
            takeOrViewButton.SetBinding(Button.CommandProperty, "TakeOrViewCommand");
            takeOrViewButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            takeOrViewButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
            takeOrViewButton.Triggers.Add(new DataTrigger(typeof(MultyLineButton))
            {
                Binding = new Binding("IsPhotoExist"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#43bdac") }
                }
            });
            Grid.SetRow(takeOrViewButton, 1);
            Grid.SetColumn(takeOrViewButton, 0);
            grid.Children.Add(takeOrViewButton);

            var deleteOrSkipButton = new MultyLineButton
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            deleteOrSkipButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
            deleteOrSkipButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            deleteOrSkipButton.SetBinding(Button.TextProperty, new Binding("IsPhotoExist", converter: (IValueConverter)FindResource("BoolToStringConverterExistPhoto")));
            deleteOrSkipButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSkipped", converter: (IValueConverter)FindResource("boolInverseConverter")));
            deleteOrSkipButton.SetBinding(Button.CommandProperty, "DeleteOrSkipCommand");
            Grid.SetRow(deleteOrSkipButton, 1);
            Grid.SetColumn(deleteOrSkipButton, 1);
            grid.Children.Add(deleteOrSkipButton);

            var skippedButton = new MultyLineButton
            {
                BackgroundColor = Color.FromHex("#43bdac"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center
            };
            var pictureSkippedText = new TranslateExtension { Text = "PictureSkipped" };
            skippedButton.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)pictureSkippedText).ProvideValue(null));
            skippedButton.SetBinding(VisualElement.IsVisibleProperty, "IsSkipped");
            skippedButton.SetBinding(Button.CommandProperty, "DeleteOrSkipCommand");
            Grid.SetRow(skippedButton, 1);
            Grid.SetColumn(skippedButton, 1);
            grid.Children.Add(skippedButton);

            var skipReasonLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start
            };
            skipReasonLayout.SetBinding(VisualElement.IsVisibleProperty, "IsSkipped");
            Grid.SetRow(skipReasonLayout, 2);
            Grid.SetColumn(skipReasonLayout, 0);
            Grid.SetColumnSpan(skipReasonLayout, 2);

            var skipReasonTitle = new Label
            {
                MaxLines = 2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 14
            };
            skipReasonTitle.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
            var skipReasonText = new TranslateExtension { StringFormat = "{0}:", Text = "SkipReason" };
            skipReasonTitle.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)skipReasonText).ProvideValue(null));
            skipReasonLayout.Children.Add(skipReasonTitle);

            var skipReasonLabel = new Label
            {
                MaxLines = 2,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            skipReasonLabel.SetBinding(Label.TextProperty, "SkipReasonText");
            skipReasonLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
            skipReasonLayout.Children.Add(skipReasonLabel);
            grid.Children.Add(skipReasonLayout);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.Gray,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(separator, 3);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }
    }
}

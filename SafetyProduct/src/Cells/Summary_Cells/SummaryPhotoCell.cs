/*
 * Lists photos in a summary block: a heading label, then one row per photo, each holding a
 * 150-by-150 cached thumbnail next to its description. The photos come from the list passed in, or
 * from the shared ReportData photo URLs when no list is given. Tapping a thumbnail asks the photo
 * helper service, resolved from the app's Prism container, to show the full-size image.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Prism.Ioc;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Cells.Summary_Cells
{
    public class SummaryPhotoCell : SummaryPortionView
    {
        /// <summary>
        /// Resolved once in the constructor from the application's container.
        /// </summary>
        private readonly IPhotoHelperService _photoService;

        Layout<View> _photosLayout;

        /// <summary>
        /// A null questionText falls back to LocalizationStrings.TakenPhotos as the heading.
        /// </summary>
        public SummaryPhotoCell(string questionText = null, List<PhotoData> photoUrlList = null)
        {
            if (_photoService == null)
            {
                _photoService = ((App)Application.Current).Container.Resolve<IPhotoHelperService>();
            }

            var photoQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = questionText ?? LocalizationStrings.TakenPhotos,
                TextColor = App.LookupColor("BlueTextColor"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            _photosLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Children = { photoQuestionLabel }
            };

            // Inserted before any photo is added; the rows added afterwards still appear because
            // they go into this same layout.
            ViewLayout.Children.Insert(0, _photosLayout);

            // An empty list gives only the heading, with no rows.
            if (photoUrlList == null)
            {
                foreach (var photo in ReportData.SharedInstance.PhotoURLs)
                {
                    AddPhotoToView(photo);
                }
            }
            else
            {
                foreach (var photo in photoUrlList)
                {
                    AddPhotoToView(photo);
                }
            }
        }

        private void AddPhotoToView(PhotoData photo)
        {
            var image = new CachedImage
            {
                Source = photo.ImageURI,
                WidthRequest = 150,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LoadingPlaceholder = "loading_imge.png"
            };

            // The command captures this photo's URI, so each thumbnail opens its own image.
            image.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await _photoService.ShowFullPhotoAsync(photo.ImageURI);
                })
            });

            var photoDescLabel = new Label
            {
                Text = photo.ImageDescription,
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                Margin = new Thickness(0, 0, 10, 0)
            };

            // Puts the image and its description side by side; the label's right margin leaves 10
            // units after the text.
            _photosLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.StartAndExpand, Children = { image, photoDescLabel } });
        }
    }
}

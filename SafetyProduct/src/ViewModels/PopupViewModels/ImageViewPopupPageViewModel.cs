using System;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    /// <summary>
    /// Class representing logic for our View for displaying a chosen photo larger
    /// </summary>
    public class ImageViewPopupPageViewModel : BasePopupPageViewModel
    {
        private string _imageSource;
        public string ImageSource
        {
            get { return _imageSource; }
            set { SetProperty(ref _imageSource, value); }
        }

        #region constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ImageViewPopupPageViewModel(ITplPopupNavigation popupNavigation) : base(popupNavigation)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Takes the image source from the "String" key. A value that is not a string leaves
        /// ImageSource null.
        /// </summary>
        public override void OnNavigatingFrom(Prism.Navigation.NavigationParameters parameters)
        {
            //extract data passed in navigation parameters
            ImageSource = parameters["String"] as string;
        }

        #endregion
    }
}

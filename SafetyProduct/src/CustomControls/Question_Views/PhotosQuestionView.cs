/*
 * Lets the user attach photos to a statement, either from the camera or from the picker, and lists
 * the attached photos as removable PhotoCell rows. RetrieveStoredAnswers loads the working list
 * from ReportData.PhotoURLs and must run before capture or selection, because both append to that
 * list. With a network connection a new photo is uploaded and only gets its row when an
 * "Uploading" message with IsUploading false arrives; that message supplies the server ID. Without
 * a connection the photo is queued in UnuploadedImageData and shown at once. GetUserAnswer writes
 * the list and its IDs back to the statement, and deletion undoes a photo in every place it was
 * recorded.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using SafetyProduct.Utilities;
using SafetyProduct.Resources;
using SafetyProduct.Cells;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Data.WebServices;
using Acr.UserDialogs;
using SignaturePad.Forms;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Enums;
using Prism.Ioc;

namespace SafetyProduct.CustomControls.Question_Views
{
	public class PhotosQuestionView : QuestionView
	{
		/// <summary>
		/// Every captured or picked photo is appended here.
		/// </summary>
		List<PhotoData> _photosToUploadList = new List<PhotoData> ();
		readonly IPhotoHelperService _photoHelperService;
		StackLayout _photosSectionStack;

		/// <summary>
		/// Stays null until RetrieveStoredAnswers assigns ReportData.PhotoURLs or, when that is
		/// null, a new empty list.
		/// </summary>
		List<PhotoData> _photosList;

		Button _takePhotoButton;
		Button _selectPhotoButton;
		/// <summary>
		/// Passed to each upload, then post-incremented. With 3 stored photos RetrieveStoredAnswers
		/// sets it to 2, so the next upload sends 2 and leaves 3.
		/// </summary>
		int _currentImageIndex;

		public PhotosQuestionView (QuestionObject question) : base(question)
		{
			if (_photoHelperService == null)
			{
				_photoHelperService = (Application.Current as App).Container.Resolve<IPhotoHelperService>();
			}
			
			contentLayout.Spacing = 15;
			contentLayout.Children.Add (CreatePhotoSelectionButtons());

			_photosSectionStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5,Margin = new Thickness(0,20)};
			contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			contentLayout.Children.Add(_photosSectionStack);

			Content = contentLayout;
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
			// Subscribed only while the view is on screen; OnDisappearing and CleanUp both
			// unsubscribe.
			MessagingCenter.Subscribe<UploadModel>(this, "Uploading", e => HandleUploading(e));
		}

		public override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
		}

		void HandleUploading(UploadModel model)
		{
			if (model.IsUploading)
				UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
			else
			{
				// The finally block hides the loading dialog even if matching the photo throws.
				try
				{
					// Targets a photo that has no server ID yet and is not in the offline queue,
					// meaning one sent for upload. Offline photos also have ID 0 but are excluded
					// here. With several pending uploads, the first in list order takes the ID.
					var photo = _photosList?.FirstOrDefault(t => t.ID == 0
						&& !ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Any(u => u.ImageURI == t.ImageURI));
					if (photo != null)
					{
						photo.ID = model.ImageID;
						photo.ImageURI = model.FileName;

						// The row is added on the main thread, whichever thread delivered the
						// message.
						Device.BeginInvokeOnMainThread(() =>
						{
							AddPhotoToView(photo);
						});

					}

				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}
	 

		public override async Task GetUserAnswer ()
		{
		    ReportData.SharedInstance.PhotoURLs = _photosList;
		    // Union merges the IDs without duplicates. If ImageIds is null, the null-conditional
		    // leaves it null.
		    var uploadedImageIds = _photosList?.Select(image => (int)image.ID).ToArray();
		    ReportData.SharedInstance.CurrentStatementData.ImageIds = ReportData.SharedInstance.CurrentStatementData.ImageIds?.Union(uploadedImageIds).ToList();

		    DisplayedQuestion.ExecuteOnAnswer(NavPage);
		  }

		public override void RetrieveStoredAnswers ()
		{
			// For the Photos question, when the accident was answered Yes for motor vehicle, the
			// extra text is added before the base call runs.
			if(DisplayedQuestion.QId == QuestionID.Photos)
			{
				// Set Photo text changes
				if(ReportData.SharedInstance.GetStatementDataAnswer(StatementProperties.IsMotorVehicleAccident, SpecialQuestionType.None) == YesNoDecisionEnumeration.Yes.ToString())
				{
					_questionText = DisplayedQuestion.QuestionText + " ("+ LocalizationStrings.LaterPhotoText +")";
				}
			}

			base.RetrieveStoredAnswers ();

			_photosList = ReportData.SharedInstance.PhotoURLs ?? new List<PhotoData>();

			if(_photosList.Count > 0)
			{
				RefreshPhotoCells();
				_currentImageIndex = _photosList.Count - 1;
			}

			// Next is enabled whatever the photo count, so the user can move on without photos.
			NavPage.SetNextButtonEnabled (true);
		}

		public override void CleanUp()
		{
			_photosSectionStack?.Children.Clear();
			MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
		}

		View CreatePhotoSelectionButtons ()
		{
			_takePhotoButton = new MultyLineButton {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness (8, 3),
				WidthRequest = 150,
				TextColor = Colors.DefaultButtonTextColor,
				FontSize = Fonts.DefaultButtonFontSize,
				FontFamily = Fonts.DefaultButtonFont,
				Text = LocalizationStrings.TakePhoto,
				BackgroundColor = Colors.DarkBlue,
				ImageSource = "camera.png",
			};
			
			_takePhotoButton.Command = new Command(async () => {
			  await ShowPhotoCaptureAsync();
			  
			});

			_selectPhotoButton = new MultyLineButton {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 150,
				Padding = 8,
				TextColor = Colors.DefaultButtonTextColor,
				FontSize = Fonts.DefaultButtonFontSize,
				FontFamily = Fonts.DefaultButtonFont,
				Text = LocalizationStrings.Pick_Photo,
				BackgroundColor = Colors.DarkBlue,
				ImageSource = "camera.png",
			};
			_selectPhotoButton.Command = new Command(async () => {
			   await ShowPhotoSelectionAsync();
			 
			});
			var stackLayout = new StackLayout {
				Margin = new Thickness (0, 20),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10
			};

			stackLayout.Children.Add (_takePhotoButton);
			stackLayout.Children.Add(_selectPhotoButton);

			return stackLayout;
		}

		async Task ShowPhotoCaptureAsync()
		{
			// The flag is set for the whole flow and cleared on both the early return and the
			// normal end.
			NavPage.IsTakingOrSelectingImage = true;
			MediaFile file = null;
			try
			{
				file = await _photoHelperService.TakePhotoAsync();
			}
			catch
			{
			}

			if (file == null)
            {
				NavPage.IsTakingOrSelectingImage = false;
				return;
            }

			// The wait dialog shows for 1.5 s, then a 300 ms pause passes before the description
			// prompt opens.
			ShowWaitDialog(LocalizationStrings.PleaseWait);
			await Task.Delay(1500);
			DismissWaitDialog();
			await Task.Delay(300);

			// The prompt cannot be cancelled, so a response always comes back, though its Text may
			// be empty.
			var imageDescriptionResponse = await UserDialogs.Instance.PromptAsync(new PromptConfig { 
				Title = LocalizationStrings.AddImageDescriptionTitle,
				Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
				IsCancellable = false,
				OkText = LocalizationStrings.OK

			});

			var photoToUpload = new PhotoData
			{
				ImageURI = Device.RuntimePlatform == Device.iOS ? await file.GetIosImageForStorageUri() : file.Path,
				ImageDescription = imageDescriptionResponse.Text,
				Index = _currentImageIndex
			};

		    _photosList.Add(photoToUpload);
		    _photosToUploadList.Add(photoToUpload);

		    // When online, no row is added here; HandleUploading adds it once the upload reports
		    // back.
		    if (WebServices.HasNetworkConnection())
		    {
		        WebServices.UploadMedia(MediaTypeEnumeration.Photo, photoToUpload.ImageURI,
		            _currentImageIndex++, photoToUpload, photoToUpload.ImageDescription);
		    }
		    else
		    {
		        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoToUpload);
                AddPhotoToView(photoToUpload);
		    }

            NavPage.IsTakingOrSelectingImage = false;
		}

		async Task ShowPhotoSelectionAsync()
		{
			NavPage.IsTakingOrSelectingImage = true;

			// Unlike capture, exceptions from the picker are not caught here.
			MediaFile file = await _photoHelperService.ChoosePhotoAsync();

			if (file == null)
			{
				NavPage.IsTakingOrSelectingImage = false;
				return;
			}

			await Task.Delay(1000);

			var imageDescriptionResponse = await UserDialogs.Instance.PromptAsync (new PromptConfig { 
				Title = LocalizationStrings.AddImageDescriptionTitle,
				Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
				IsCancellable = false,
				OkText = LocalizationStrings.OK

			});
			
			var imageUri = Helper.IsIOS ? await file.GetIosImageForStorageUri() : file.Path;
			
			//in ios must remove temp folder at end of path or images wont be moved correctly causing crash
			if (Helper.IsIOS)
			{
				// Replace drops every "temp/" in the path, so ".../temp/IMG.jpg" becomes
				// ".../IMG.jpg", and the file is moved there.
				var appFolderPath = file.Path.Replace("temp/", "");
				FileHandler.MoveFile(imageUri, appFolderPath);
				imageUri = appFolderPath;
			}

			var photoToUpload = new PhotoData {
				ImageURI = imageUri,
				ImageDescription = imageDescriptionResponse.Text,
			};
			
			_photosList.Add(photoToUpload);
			
			_photosToUploadList.Add (photoToUpload);
    
		    if (WebServices.HasNetworkConnection())
		    {
		        WebServices.UploadMedia(MediaTypeEnumeration.Photo, photoToUpload.ImageURI,
		            _currentImageIndex++, photoToUpload, photoToUpload.ImageDescription);
		    }
		    else
		    {
		        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoToUpload);
                AddPhotoToView(photoToUpload);
		    }

			NavPage.IsTakingOrSelectingImage = false;
		}

        /// <summary>
        /// Declared async void so it fits the PhotoCell RemoveClicked delegate. Answering No to the
        /// confirmation leaves everything unchanged.
        /// </summary>
        async void RemovePhotoURL(string imagePath)
        {
            if (await NavPage.DisplayAlert(LocalizationStrings.Confirm, LocalizationStrings.PhotoDeleteConfirmation, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                // The first match is kept before RemoveAll drops every photo with that URI. The
                // rows are then rebuilt from what remains.
                var photo = _photosList.FirstOrDefault(t => t.ImageURI == imagePath);
                _photosList.RemoveAll(t => t.ImageURI == imagePath);
                RefreshPhotoCells();

                if (photo == null) return;

                _selectPhotoButton.IsEnabled = true;
                _takePhotoButton.IsEnabled = true;

                FileHandler.DeleteFile(photo.ImageURI);

                // ID 0 means the server never assigned one, so only photos with a nonzero ID are
                // deleted remotely.
                if (photo.ID != 0)
                {
                    WebServices.DeleteMedia(MediaTypeEnumeration.Photo, photo.ID.ToString());
                }

                //check if photo in list of unuploaded if so, remove
                var unuploadedPhotoToRemove =
                    ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(
                        img => img.ImageURI == photo.ImageURI);
                // The photo is also dropped from the offline queue, so it is never uploaded later.
                if (unuploadedPhotoToRemove != null)
                {
                    ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(unuploadedPhotoToRemove);
                }
                
            }
        }

	    void RefreshPhotoCells()
	    {
	        // Clears the rows and re-adds one per photo in list order, on the main thread.
	        Device.BeginInvokeOnMainThread(() =>
	        {
	            _photosSectionStack.Children.Clear();

	            foreach (var photo in _photosList)
	            {
	                AddPhotoToView(photo);
	            }

            });
		}

	    void AddPhotoToView(PhotoData photoData)
	    {
	        // A null photo adds no row.
	        if (photoData != null)
	        {
	            var photo = new PhotoCell(photoData, true)
	            {
	                HorizontalOptions = LayoutOptions.FillAndExpand,
	                Margin = new Thickness(20, 0)
	            };

	            // RemovePhotoURL matches the string it receives against each photo's ImageURI.
	            photo.RemoveClicked = RemovePhotoURL;

	            _photosSectionStack.Children.Add(photo);
	        }
	    }
	}
    }

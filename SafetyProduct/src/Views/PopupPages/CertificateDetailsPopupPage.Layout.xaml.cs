/*
 * Builds a certificate-details popup in code. It has read-only fields bound to Model, an
 * attributes frame hidden when its text is empty, image and PDF lists, and a close button bound to
 * CloseCommand. Handle_Clicked awaits OnClose, then hides and reshows the attribute label.
 */
using Rg.Plugins.Popup.Pages;
using SafetyProduct.Converters;
using SafetyProduct.Enums;
using SafetyProduct.Helpers.UI.Converters;
using SafetyProduct.Localization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
	public partial class CertificateDetailsPopupPage : PopupPage
	{
		PopupPage Page;
		/// <summary>
		/// The attribute caption and frame both watch this label's Text, and a null or empty value
		/// hides them.
		/// </summary>
		Label atributeValueLabel;
		RepeaterView ImageList;

		public System.Func<CertificateDetailsPopupPage, Task> OnClose;

		void InitializeComponent()
		{
			BindingBase Translate(string text, string stringFormat = null)
			{
				var extension = new TranslateExtension { Text = text };
				if (stringFormat != null)
				{
					extension.StringFormat = stringFormat;
				}
				return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
			}

			Label CreateCaptionLabel(string textKey)
			{
				var label = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start
				};
				label.SetBinding(Label.TextProperty, Translate(textKey, "{0}:"));
				label.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
				return label;
			}

			CustomBorderEntry CreateReadOnlyEntry(string placeholderKey, double fontSize)
			{
				var entry = new CustomBorderEntry
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HasBorder = true,
					FontSize = fontSize,
					PlaceholderColor = Color.Gray,
					IsEnabled = false,
					HeightRequest = 40
				};
				entry.SetBinding(Entry.PlaceholderProperty, Translate(placeholderKey));
				entry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
				return entry;
			}

			DataTrigger CreateHideWhenNoAttributesTrigger(System.Type targetType)
			{
				return new DataTrigger(targetType)
				{
					Binding = new Binding("Text", source: atributeValueLabel) { TargetNullValue = "" },
					Value = "",
					Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
				};
			}

			var dateTimeConverter = new DateToDynamicStringFormatConverter { DateFormatType = EDateTimeFormats.OnlyDate };
			var boolInverseConverter = new InverseBooleanConverter();
			Resources = new ResourceDictionary
			{
				{ "DateTimeConverter", dateTimeConverter },
				{ "boolInverseConverter", boolInverseConverter }
			};

			Page = this;

			atributeValueLabel = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				FontSize = 13,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start
			};
			atributeValueLabel.SetBinding(Label.TextProperty, "Model.CredentialAttributes");
			atributeValueLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
			atributeValueLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");

			var certNumberEntry = CreateReadOnlyEntry("CertificationNumber", 14);
			certNumberEntry.SetBinding(Entry.TextProperty, "Model.CertNumber");

			var certifiedDateEntry = CreateReadOnlyEntry("DateCertified", 14);
			certifiedDateEntry.SetBinding(Entry.TextProperty, new Binding("Model.CertifiedDate", BindingMode.OneTime, dateTimeConverter));

			var expirationDateLabel = CreateCaptionLabel("ExpirationDate");
			expirationDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.IsNonExpiring", converter: boolInverseConverter));

			var expirationDateEntry = CreateReadOnlyEntry("ExpirationDate", 14);
			expirationDateEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.IsNonExpiring", converter: boolInverseConverter));
			expirationDateEntry.SetBinding(Entry.TextProperty, new Binding("Model.ExpirationDate", BindingMode.OneTime, dateTimeConverter));

			var certifiedByEntry = CreateReadOnlyEntry("TrainersName", 13);
			certifiedByEntry.SetBinding(Entry.TextProperty, "Model.CertifiedBy");

			var attributesLabel = CreateCaptionLabel("CredentialAttributes");
			attributesLabel.Triggers.Add(CreateHideWhenNoAttributesTrigger(typeof(Label)));

			var attributesFrame = new Frame
			{
				HasShadow = false,
				CornerRadius = 0,
				Padding = new Thickness(5, 10),
				IsClippedToBounds = true,
				BackgroundColor = Color.White,
				BorderColor = Color.LightGray,
				Content = atributeValueLabel
			};
			attributesFrame.Triggers.Add(CreateHideWhenNoAttributesTrigger(typeof(Frame)));

			var issuedByEntry = CreateReadOnlyEntry("NameOfTrainingInstitution", 13);
			issuedByEntry.SetBinding(Entry.TextProperty, "Model.IssuedBy");

			var imagesLabel = CreateCaptionLabel("ImagesOfCertificate");
			imagesLabel.SetBinding(VisualElement.IsVisibleProperty, "Model.HasCertificationImages");

			ImageList = new RepeaterView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			ImageList.SetBinding(RepeaterView.ItemsSourceProperty, "Model.CertificationImageUrls");
			ImageList.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(new ImageItemTemplate { root = this }.LoadDataTemplate));

			var pdfsLabel = CreateCaptionLabel("PdfsOfCredentials");
			pdfsLabel.SetBinding(VisualElement.IsVisibleProperty, "Model.HasPdfs");

			var pdfList = new RepeaterView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			pdfList.SetBinding(RepeaterView.ItemsSourceProperty, "Model.PdfCertificates");
			pdfList.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(new PdfItemTemplate { root = this }.LoadDataTemplate));

			var detailsLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					CreateCaptionLabel("CertificationNumber"),
					certNumberEntry,
					CreateCaptionLabel("DateCertified"),
					certifiedDateEntry,
					expirationDateLabel,
					expirationDateEntry,
					CreateCaptionLabel("CredentialedBy"),
					certifiedByEntry,
					attributesLabel,
					attributesFrame,
					CreateCaptionLabel("IssuedBy"),
					issuedByEntry,
					imagesLabel,
					ImageList,
					pdfsLabel,
					pdfList
				}
			};

			var closeButton = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
			closeButton.SetDynamicResource(VisualElement.StyleProperty, "StandardButtonStyle");
			closeButton.SetBinding(Button.TextProperty, Translate("Close"));
			closeButton.SetBinding(Button.CommandProperty, "CloseCommand");

			var popupFrame = new Frame
			{
				HasShadow = false,
				CornerRadius = 10,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = new StackLayout
				{
					Children =
					{
						new ScrollView { Content = detailsLayout },
						closeButton
					}
				}
			};
			popupFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundPopupColor");
			Grid.SetColumn(popupFrame, 1);

			var rootGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(0.10, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.10, GridUnitType.Star) }
				}
			};
			rootGrid.Children.Add(popupFrame);

			Content = rootGrid;
		}

		async void Handle_Clicked(object sender, System.EventArgs e)
		{
			if (OnClose != null)
            {
                await OnClose?.Invoke(this);
            }
            await Task.Run(async() =>
            {
                await Task.Delay(250);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    atributeValueLabel.IsVisible = false;
                    atributeValueLabel.IsVisible = true;
                });
            });
        }
	}
}

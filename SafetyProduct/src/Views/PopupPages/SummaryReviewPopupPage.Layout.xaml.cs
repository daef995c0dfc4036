/*
 * Builds this popup's whole view in code and leaves data to Prism's auto-wired view model, whose
 * SummaryModel supplies four wrapped text lines and a list of preventative actions. Each action is
 * drawn by afe.LoadDataTemplate as a bordered four-row grid: a header, the action text, then the
 * target date and the completion date. Colours and styles are dynamic resources, so they follow
 * the current theme. The close button pops the most recently pushed popup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Localization;

namespace SafetyProduct.Views.PopupPages
{
    public partial class SummaryReviewPopupPage : PopupPage
    {
        /// <summary>
        /// Autowiring is set before any binding is created so that Prism assigns the view model as
        /// BindingContext, and every path below resolves against it. Each element is built and
        /// added in code, in the order it appears.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            var details = new StackLayout();
            foreach (var path in new[] { "SummaryModel.ObservationType", "SummaryModel.FacilityName", "SummaryModel.LocationDetails", "SummaryModel.IncidentActivityDescription" })
            {
                var label = new Label { FontSize = 14d, LineBreakMode = LineBreakMode.WordWrap };
                label.SetBinding(Label.TextProperty, path);
                label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                details.Children.Add(label);
            }
            var actions = new StackLayout { Spacing = 10d };
            actions.SetBinding(BindableLayout.ItemsSourceProperty, "SummaryModel.PreventativeActions");
            BindableLayout.SetItemTemplate(actions, new DataTemplate(new afe().LoadDataTemplate));
            details.Children.Add(actions);
            var closeButton = new Button();
            closeButton.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Close" }).ProvideValue(null));
            closeButton.Clicked += async (sender, e) => await PopupNavigation.Instance.PopAsync();
            var frame = new Frame { Margin = new Thickness(20d), Padding = new Thickness(10d), Content = new StackLayout { Children = { new ScrollView { Content = details }, closeButton } } };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundPopupColor");
            Content = frame;
        }

        private sealed partial class afe
        {
            /// <summary>
            /// Returns a grid whose bindings are relative to a single action item, namely Action,
            /// TargetDate and CompletionDate, and never to the page's view model.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Rows are 50, Auto, 50 and 50 high, so only the action text row can grow to fit
                // its wrapped text.
                var grid = new Grid { RowSpacing = 0d, RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("50,Auto,50,50") };

                // The left and right lines span all four rows, which draws continuous sides round
                // the item.
                var leftBorder = new BoxView { WidthRequest = 1d, BackgroundColor = Color.Gray, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(leftBorder, 0);
                Grid.SetRowSpan(leftBorder, 4);
                grid.Children.Add(leftBorder);

                var rightBorder = new BoxView { WidthRequest = 1d, BackgroundColor = Color.Gray, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(rightBorder, 0);
                Grid.SetRowSpan(rightBorder, 4);
                grid.Children.Add(rightBorder);

                // Only row 0 gets a top line. Each row then gets a bottom line at its End, so for
                // four rows there are five horizontal lines and the item reads as a boxed table.
                var topBorder = new BoxView { HeightRequest = 1d, BackgroundColor = Color.Gray, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(topBorder, 0);
                grid.Children.Add(topBorder);

                var headerBottomBorder = new BoxView { HeightRequest = 1d, BackgroundColor = Color.Gray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(headerBottomBorder, 0);
                grid.Children.Add(headerBottomBorder);

                var actionBottomBorder = new BoxView { HeightRequest = 1d, BackgroundColor = Color.Gray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(actionBottomBorder, 1);
                grid.Children.Add(actionBottomBorder);

                var targetDateBottomBorder = new BoxView { HeightRequest = 1d, BackgroundColor = Color.Gray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(targetDateBottomBorder, 2);
                grid.Children.Add(targetDateBottomBorder);

                var completionDateBottomBorder = new BoxView { HeightRequest = 1d, BackgroundColor = Color.Gray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(completionDateBottomBorder, 3);
                grid.Children.Add(completionDateBottomBorder);

                // The header is one line that is truncated at the tail. Its StringFormat appends a
                // colon, so a translated "X" shows as "X:".
                var headerLabel = new Label { Margin = new Thickness(5d, 0d), HorizontalOptions = LayoutOptions.Start, FontSize = 14d, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(headerLabel, 0);
                headerLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
                headerLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                headerLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "CAPAHeader", StringFormat = "{0}:" }).ProvideValue(null));
                grid.Children.Add(headerLabel);

                // The vertical margin of 10 pads the Auto-sized row, and WordWrap lets long action
                // text grow that row instead of being cut off.
                var actionLabel = new Label { Margin = new Thickness(5d, 10d), HorizontalOptions = LayoutOptions.Start, FontSize = 14d, LineBreakMode = LineBreakMode.WordWrap, VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(actionLabel, 1);
                actionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                actionLabel.SetBinding(Label.TextProperty, new Binding("Action"));
                grid.Children.Add(actionLabel);

                // The text is composed from caption, space and value spans in FormattedText, so
                // the bold caption and the bound date share one truncating line.
                var targetDateLabel = new Label { Margin = new Thickness(5d, 0d), HorizontalOptions = LayoutOptions.Start, FontSize = 14d, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(targetDateLabel, 2);
                targetDateLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
                targetDateLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                var targetDateCaptionSpan = new Span { FontSize = 14d };
                targetDateCaptionSpan.SetBinding(Span.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "TargetDate", StringFormat = "{0}:" }).ProvideValue(null));
                targetDateCaptionSpan.SetDynamicResource(Span.FontFamilyProperty, "BoldLabelStyle");
                var targetDateSpaceSpan = new Span { Text = " " };
                var targetDateValueSpan = new Span { FontSize = 14d };
                // When TargetDate is null, TargetNullValue shows "---" in place of an empty value.
                targetDateValueSpan.SetBinding(Span.TextProperty, new Binding("TargetDate") { TargetNullValue = "---" });
                var targetDateText = new FormattedString();
                targetDateText.Spans.Add(targetDateCaptionSpan);
                targetDateText.Spans.Add(targetDateSpaceSpan);
                targetDateText.Spans.Add(targetDateValueSpan);
                targetDateLabel.FormattedText = targetDateText;
                grid.Children.Add(targetDateLabel);

                // Mirrors the target-date row one row lower, bound to CompletionDate with the same
                // "---" shown for null.
                var completionDateLabel = new Label { Margin = new Thickness(5d, 0d), HorizontalOptions = LayoutOptions.Start, FontSize = 14d, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(completionDateLabel, 3);
                completionDateLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
                completionDateLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                var completionDateCaptionSpan = new Span { FontSize = 14d };
                completionDateCaptionSpan.SetBinding(Span.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "CompletionDate", StringFormat = "{0}:" }).ProvideValue(null));
                completionDateCaptionSpan.SetDynamicResource(Span.FontFamilyProperty, "BoldLabelStyle");
                var completionDateSpaceSpan = new Span { Text = " " };
                var completionDateValueSpan = new Span { FontSize = 14d };
                completionDateValueSpan.SetBinding(Span.TextProperty, new Binding("CompletionDate") { TargetNullValue = "---" });
                var completionDateText = new FormattedString();
                completionDateText.Spans.Add(completionDateCaptionSpan);
                completionDateText.Spans.Add(completionDateSpaceSpan);
                completionDateText.Spans.Add(completionDateValueSpan);
                completionDateLabel.FormattedText = completionDateText;
                grid.Children.Add(completionDateLabel);

                // The returned grid becomes the item's view, and the grids stack with 10 spacing
                // inside the scrollable details.
                return grid;
            }
        }
    }
}

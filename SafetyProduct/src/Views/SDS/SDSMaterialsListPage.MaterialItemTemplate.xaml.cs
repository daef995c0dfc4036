/*
 * Builds in code the cell template for the SDS materials list. Each item becomes a bordered card
 * with three bold, translated captions, each followed by its value: name, manufacturer and sheet
 * code. The values bind once to the item, and the tap command also binds against the item. Text
 * and background colors use resource keys, so they follow resource changes.
 */
using SafetyProduct.ViewModels.SDS;
using Xamarin.Forms;
using SafetyProduct.Resources;
using SafetyProduct.Localization;
using Xamarin.CommunityToolkit.UI.Views.Options;
using System.Runtime.CompilerServices;
using SafetyProduct.Models.SDS;

namespace SafetyProduct.Views.SDS
{
    public partial class SDSMaterialsListPage : ContentPage
    {
       
        /// <summary>
        /// The factory lambda runs once for each cell, so every row gets its own views.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Frame viewContainer = new Frame
                {
                    CornerRadius = 5,
                    Padding = new Thickness(10),
                    BorderColor = Color.LightGray
                };
                // A dynamic resource is looked up at runtime and re-applied whenever that resource
                // key changes.
                viewContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundMenuColor");
                StackLayout contentContainer = new StackLayout
                {
                    Spacing = 0
                };
                var tap = new TapGestureRecognizer();
                // The path resolves against the cell's binding context, which is the list item, so
                // the item itself must expose this command or tapping has no effect.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectOneSDSCommand");
                // "." binds to the whole binding context, so the command receives the tapped item
                // as its parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // The recognizer sits on the stack inside the frame, so taps on the frame's
                // 10-unit padding fall outside it.
                contentContainer.GestureRecognizers.Add(tap);

                Label name = new Label
                {
                    Text = "Name".Translate() +":",
                    FontSize = 14,
                    FontFamily = Fonts.BoldFontName
                };
                name.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                contentContainer.Children.Add(name);

                Label nameContainer = new Label
                {
                    FontSize = 14
                };
                nameContainer.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Grid.SetColumn(nameContainer, 0);
                nameContainer.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "Name",
                    Mode = BindingMode.OneTime
                });
                contentContainer.Children.Add(nameContainer);

                Label brandContainer = new Label
                {
                    FontSize = 14,
                    FontFamily = Fonts.BoldFontName,
                    Text = "Manufacturer".Translate() + ":"
                };
                brandContainer.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Label companyContainer1 = new Label
                {
                    FontSize = 14,
                    MaxLines = 1,
                };
                companyContainer1.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                companyContainer1.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "Manufacturer",
                    Mode = BindingMode.OneTime
                });
                contentContainer.Children.Add(brandContainer);
                Label comapanyContainer = new Label
                {
                    FontSize = 14,
                    FontFamily = Fonts.BoldFontName,
                    Text = "ManufacturesCode".Translate() + ":"
                };
                comapanyContainer.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Label companyContainer2 = new Label
                {
                    FontSize = 14
                };
                companyContainer2.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                companyContainer2.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "SheetCode",
                    Mode = BindingMode.OneTime
                });
                // Character wrapping lets long sheet codes without spaces break across lines.
                companyContainer2.LineBreakMode = LineBreakMode.CharacterWrap;
                // The order of Children.Add sets the vertical order: each caption sits directly
                // above its value.
                contentContainer.Children.Add(companyContainer1);
                contentContainer.Children.Add(comapanyContainer);
                contentContainer.Children.Add(companyContainer2);
                viewContainer.Content = contentContainer;
                // The outer padding keeps neighbouring cards apart.
                ContentView contentContainer1 = new ContentView
                {
                    Padding = new Thickness(10),
                    Content = viewContainer
                };
                // List items must be cells, so the card is wrapped in a ViewCell.
                return new ViewCell
                {
                    View = contentContainer1
                };
            });
        }
    }
}

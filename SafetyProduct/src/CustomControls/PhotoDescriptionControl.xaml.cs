/*
 * Exposes a photo collection and two commands as bindable properties, so a page can bind its own
 * data to them. The constructor points the inner MainStack at the control itself, so the XAML
 * inside that stack binds to these properties.
 */
using SafetyProduct.Legacy.Data.Audit;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoDescriptionControl
    {
        /// <summary>
        /// Two-way by default, so a binding with no explicit mode also pushes a collection assigned
        /// on the control back to its source. The default is null.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            propertyName: "Source",
            returnType: typeof(ObservableCollection<MultiAssetPhotoModel>),
            declaringType: typeof(PhotoDescriptionControl),
            defaultValue: default(ObservableCollection<MultiAssetPhotoModel>),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The default is null, so elements bound to this command get no command until the page
        /// supplies one.
        /// </summary>
        public static readonly BindableProperty RemoveCommandProperty = BindableProperty.Create(
         propertyName: "RemoveCommand",
         returnType: typeof(ICommand),
         declaringType: typeof(PhotoDescriptionControl),
         defaultValue: default(ICommand),
         defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ReplaceImageCommandProperty = BindableProperty.Create(
           propertyName: "ReplaceImageCommand",
           returnType: typeof(ICommand),
           declaringType: typeof(PhotoDescriptionControl),
           defaultValue: default(ICommand),
           defaultBindingMode: BindingMode.TwoWay);

        public PhotoDescriptionControl()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates MainStack. Setting the
            // context on the stack rather than on the control leaves the control's own
            // BindingContext inherited from the page, so the page's bindings to Source and the
            // commands still resolve against the page.
            MainStack.BindingContext = this;
        }

        public ObservableCollection<MultiAssetPhotoModel> Source
        {
            get { return (ObservableCollection<MultiAssetPhotoModel>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public ICommand ReplaceImageCommand
        {
            get { return (ICommand)GetValue(ReplaceImageCommandProperty); }
            set { SetValue(ReplaceImageCommandProperty, value); }
        }
    }
}

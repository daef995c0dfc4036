/*
 * Builds the task details page in code rather than XAML, as one vertical stack inside a ScrollView
 * whose title, text and visibility all come from bindings. Every path resolves against the page's
 * inherited BindingContext, so nothing shows data until that context is set. Each optional section
 * is hidden or shown by its own boolean property.
 */
namespace SafetyProduct.Views.Tasks {
    using SafetyProduct.Resources;
    using Xamarin.Forms;
    
    
    public partial class ActionTaskPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The Text binding uses no converter or explicit mode, so a path that does not resolve
        /// just leaves the label empty.
        /// </summary>
        static Label BoundLabel(string path) {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
        
        /// <summary>
        /// Returns the same view typed as T so callers keep the concrete type, for example a
        /// StackLayout whose Children are then filled.
        /// </summary>
        static T VisibleWhen<T>(T view, string path) where T : VisualElement {
            view.SetBinding(VisualElement.IsVisibleProperty, path);
            return view;
        }
        
        /// <summary>
        /// Only the text is fixed. The command and the visibility are both bound.
        /// </summary>
        static Button CommandButton(string commandPath, string visibilityPath, string text) {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            return VisibleWhen(button, visibilityPath);
        }
        
        /// <summary>
        /// The stack is wrapped in a ScrollView because all the sections together can be taller
        /// than the screen.
        /// </summary>
        void InitializeComponent() {
            this.SetBinding(TitleProperty, "ModelTitle");
            Content = new ScrollView { Content = BuildTaskDetails() };
        }
        
        View BuildTaskDetails() {
            var scoreBlock = VisibleWhen(new StackLayout(), "IsScoreTask");
            scoreBlock.Children.Add(BoundLabel("Model.RiskScore"));
            scoreBlock.Children.Add(BoundLabel("Model.QuestionName"));
            scoreBlock.Children.Add(BoundLabel("Model.IssueStatement"));
            scoreBlock.Children.Add(BoundLabel("Model.ActionDescription"));
            
            var failBlock = VisibleWhen(new StackLayout(), "IsFailTask");
            failBlock.Children.Add(BoundLabel("Model.IssueStatement"));
            
            var description = BoundLabel("HtmlDescription");
            // Html text type makes the label render the markup in HtmlDescription rather than show
            // the raw tags.
            description.TextType = TextType.Html;
            
            var createdBlock = VisibleWhen(new StackLayout(), "IsCreatedVisisble");
            createdBlock.Children.Add(BoundLabel("Model.CreatedDate"));
            
            var courseButton = VisibleWhen(new Button { Text = LocalizationStrings.StartUpperCase }, "IsElerningVisible");
            courseButton.SetBinding(Button.CommandProperty, "ClickCourseCommand");
            
            var resolutionBlock = VisibleWhen(new StackLayout(), "IsVisibleResolutionCompletedBlock");
            resolutionBlock.Children.Add(BoundLabel("Model.Resolution"));
            resolutionBlock.Children.Add(BoundLabel("Model.CompletedDate"));
            
            var photos = new CarouselView();
            photos.SetBinding(ItemsView.ItemsSourceProperty, "PhotosList");
            photos.ItemTemplate = CreatePhotoItemTemplate();
            var photoIndicator = new IndicatorView();
            // The indicator is bound to the same PhotosList as the carousel, so its dot count
            // matches the items, and assigning it to photos links the current position.
            photoIndicator.SetBinding(IndicatorView.ItemsSourceProperty, "PhotosList");
            photos.IndicatorView = photoIndicator;
            var photosBlock = VisibleWhen(new StackLayout(), "IsPhotosBlockVisible");
            photosBlock.Children.Add(photos);
            photosBlock.Children.Add(photoIndicator);
            
            var taskLogs = new CollectionView();
            taskLogs.SetBinding(ItemsView.ItemsSourceProperty, "TaskLogsCollection");
            // LoadDataTemplate is passed as a factory and is invoked for each log item, with the
            // collection view and this page handed in.
            taskLogs.ItemTemplate = new DataTemplate(new TaskLogItemTemplate { parentValues = new object[] { taskLogs, this }, root = this }.LoadDataTemplate);
            
            // The order of insertion sets the order on screen, and hidden sections take up no
            // space.
            var layout = new StackLayout();
            layout.Children.Add(BoundLabel("Header"));
            layout.Children.Add(scoreBlock);
            layout.Children.Add(failBlock);
            layout.Children.Add(BoundLabel("DateTitle"));
            layout.Children.Add(BoundLabel("Model.DueDate"));
            layout.Children.Add(description);
            layout.Children.Add(createdBlock);
            layout.Children.Add(courseButton);
            layout.Children.Add(resolutionBlock);
            layout.Children.Add(photosBlock);
            // Update and Assign share IsActionButtonsVisible, so they appear together, while
            // Completed has its own flag.
            layout.Children.Add(CommandButton("AddStatusUpdateCommand", "IsActionButtonsVisible", LocalizationStrings.Update));
            layout.Children.Add(CommandButton("CompleteActionCommand", "IsCompleteButtonsVisible", LocalizationStrings.Completed));
            layout.Children.Add(CommandButton("ReassignCommand", "IsActionButtonsVisible", LocalizationStrings.Assign));
            layout.Children.Add(taskLogs);
            return layout;
        }
    }
}

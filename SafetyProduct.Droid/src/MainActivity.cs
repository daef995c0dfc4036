/*
 * The Android launcher activity. On creation it stores itself as the shared context and
 * initializes Xamarin.Essentials, the current-activity plugin and Xamarin.Forms. It then registers
 * the Android implementations of shared interfaces with DependencyService and loads the shared App
 * with the Android platform initializer. The back button runs a static action in place of the
 * default behaviour whenever that action is set.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.CurrentActivity;
using SafetyProduct.Contracts.CustomPermissions;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Droid.Dependency;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SafetyProduct.Droid
{
    [Activity(Label = "SafetyProduct", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static Action BackPressedAction { get; set; }

        public static Context MainActivityContext { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set on every creation, so it holds the most recently created instance of this
            // activity.
            MainActivityContext = this;
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // These are registered before App is constructed, so code that runs during App's
            // start-up can resolve them.
            DependencyService.Register<IFileHandler, FileHandler>();
            DependencyService.Register<IDeviceInfoLegacy, DeviceInfoLegacy>();
            DependencyService.Register<ISoundHelper, SoundHelper>();
            DependencyService.Register<IKeyboardService, KeyboardService>();
            DependencyService.Register<IKeyboardNotifications, KeyboardNotifications>();
            DependencyService.Register<IReadMediaImagesPermission, ReadMediaImagesPermission>();
            DependencyService.Register<IMediaLocationPermission, MediaLocationPermission>();
            DependencyService.Register<IRecordAudioPermission, RecordAudioPermission>();

            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnBackPressed()
        {
            // When an action is set it fully replaces the system behaviour: base.OnBackPressed is
            // skipped, so the activity is not finished by this press.
            if (BackPressedAction != null)
            {
                BackPressedAction();
                return;
            }
            base.OnBackPressed();
        }
    }
}

/*
 * Binds the shared service contracts to their Android implementations in Prism's container. Each
 * is registered as a singleton, so every resolve of one interface yields the same instance for the
 * app's lifetime.
 */
using Prism.Ioc;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.Remote.Services.SavePdfFileService;
using SafetyProduct.Droid.Dependency;

namespace SafetyProduct.Droid
{
    public class AndroidInitializer : global::Prism.IPlatformInitializer
    {
        /// <summary>
        /// Prism calls this during container setup, before shared code resolves any of these
        /// interfaces.
        /// </summary>
        public void RegisterTypes(IContainerRegistry container)
        {
            container.RegisterSingleton<IDeviceInfoLegacy, DeviceInfoLegacy>();
            container.RegisterSingleton<IFileHandler, FileHandler>();
            container.RegisterSingleton<IBackButton, BackButton>();
            container.RegisterSingleton<ISaveAndOpenFile, SaveAndOpenFile>();
            container.RegisterSingleton<IKeyboardService, KeyboardService>();
            container.RegisterSingleton<IOAuthService, OAuthService>();
        }
    }
}

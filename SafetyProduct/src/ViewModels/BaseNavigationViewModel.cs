/*
 * Empty abstract generic base that derives from Prism's BindableBase.
 */
using Prism.Mvvm;

namespace SafetyProduct.ViewModels
{
    public abstract class BaseNavigationViewModel<TPage> : BindableBase
    {
    }
}

/*
 * Android implementation that stores the given back-press callback in MainActivity's static
 * BackPressedAction, replacing any earlier one.
 */
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Droid.Dependency;
using System;
using Xamarin.Forms;

namespace SafetyProduct.Droid.Dependency
{
    public class BackButton : IBackButton
    {
        public void SetBackButtonAction(Action backAction)
        {
            MainActivity.BackPressedAction = backAction;
        }
    }
}

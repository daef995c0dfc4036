/*
 * Vibrates the device for the given number of milliseconds, 250 by default, and on failure cancels
 * vibration instead of rethrowing.
 */
using System;
using Xamarin.Essentials;


namespace SafetyProduct.Helpers
{
    public static class VibrateHelper
    {
        public static void Vibrate(double vibrateDurationTime = 250)
        {
            try
            {
                Vibration.Vibrate(vibrateDurationTime);
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                Vibration.Cancel();
            }
        }
    }
}

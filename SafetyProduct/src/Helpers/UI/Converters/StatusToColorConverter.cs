/*
 * Binding converter that maps a certification status to a color from the Colors resources.
 */
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Resources;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Helpers.UI.Converters
{
    public class StatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so a null value throws instead of reaching the
            // fallback color.
            switch (((CertificationStatuses)value))
            {
                // Required, Renewal and Suspended share the red, Archived and Revoked share the
                // grey, and SoonExpired uses the yellow.
                case CertificationStatuses.Required:
                case CertificationStatuses.Renewal:
                    return Colors.ExpiredRedCm;
                case CertificationStatuses.Active:
                    return Colors.ActiveGreenCm;
                case CertificationStatuses.Archived:
                    return Colors.ArchivedGreyCm;
                case CertificationStatuses.Revoked:
                    return Colors.ArchivedGreyCm;
                case CertificationStatuses.Suspended:
                    return Colors.ExpiredRedCm;
                case CertificationStatuses.SoonExpired:
                    return Colors.ApproachingDueYellowCm;
                    
            }
            // Status values not listed fall back to the active green.
            return Colors.ActiveGreenCm;
        }
        public  object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ignores its input and always returns Active.
            return CertificationStatuses.Active;
        }
    }
}

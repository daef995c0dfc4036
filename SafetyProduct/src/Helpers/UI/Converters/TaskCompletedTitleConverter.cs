/*
 * Builds the displayed title for a task item, appending a completed-by note for tasks of type id 2
 * that are not marked incomplete.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using SafetyProduct.Resources;
using SafetyProduct.Models.Tasks;
using Task = SafetyProduct.Models.Tasks.TaskApiItemListModel;

namespace SafetyProduct.Helpers.UI.Converters
{
    public class TaskCompletedTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var task = value as Task;

            if (task != null)
            {
                // && binds tighter than ||, so the raw title is shown when the task is explicitly
                // incomplete or its type id is not 2. A type-2 task with IsComplete null or true
                // gets the completed form.
                if (task.IsComplete.HasValue && !task.IsComplete.Value || task.TaskTypeId != 2)
                {
                    return task.Title;
                }
                else
                {
                    // Keeps only the text before the first '-', so a title such as "Check
                    // pump-old" becomes "Check pump - ", followed by the completed text and the
                    // assigner. A title without '-' is kept whole, and a null Title throws.
                    var taskTitle = task.Title.Split('-').FirstOrDefault();

                    return $"{taskTitle} - {LocalizationStrings.TaskTitleCompleted} {task.UserAssignedByFullName}";
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

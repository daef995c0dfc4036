// Stand-in for Android's launcher: creates the [Activity(MainLauncher = true)] activity as Android does,
// calls OnCreate, and prints the page on screen (its type, title and the texts of its labels, entries,
// buttons and pickers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Prism.Common;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace SafetyProduct.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Launch();
            Console.WriteLine(Describe(ShownPage));
            return 0;
        }

        public static Activity Launch()
        {
            // Single throws unless exactly one activity is marked MainLauncher, whereas Android
            // accepts several launcher activities.
            var type = typeof(Droid.MainActivity).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.PerformCreate(null);
            return activity;
        }

        public static Page ShownPage => PageUtilities.GetCurrentPage(Application.Current?.MainPage);

        public static string Describe(Page page)
        {
            var text = new StringBuilder($"[page] {page?.GetType().FullName} \"{page?.Title}\" ({page?.BindingContext?.GetType().FullName})\n");
            foreach (var element in Descendants(page))
            {
                var line = element switch
                {
                    Label label => $"label: {label.Text ?? string.Concat(label.FormattedText?.Spans.Select(s => s.Text) ?? Array.Empty<string>())}",
                    Entry entry => $"entry: {entry.Text} ({entry.Placeholder})",
                    Editor editor => $"editor: {editor.Text} ({editor.Placeholder})",
                    Button button => $"button: {button.Text}",
                    Picker picker => $"picker: {picker.Title} [{string.Join(", ", picker.Items)}] = {picker.SelectedItem}",
                    _ => null
                };
                if (line != null)
                {
                    text.Append("  ").AppendLine(line);
                }
            }
            return text.ToString();
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null) yield break;
            foreach (var child in element.LogicalChildren.Where(c => (c as VisualElement)?.IsVisible != false))
            {
                yield return child;
                foreach (var descendant in Descendants(child)) yield return descendant;
            }
        }
    }
}

/*
 * Drives the task module as a signed-in user. It covers listing assigned tasks, opening one,
 * posting a status update with a photo, completing, reassigning, witness statements, credential
 * links, creating tasks, filtering and paging. The helpers chain in order: OpenTasksAsync yields
 * the list view model, OpenTaskAsync opens one of its rows, and Press and the popup helpers act on
 * whatever page or popup is current. Results are checked both on view models and on the harness's
 * server state, which holds the tasks, logs and files. Tests that use the file picker set a
 * process-wide environment variable and clear it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.CertificationManagement;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.ViewModels.Tasks;
using SafetyProduct.Views.Tasks;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    // My assigned tasks, working on a task and creating one: the employee (Emma Wilson, employee 5) has three open tasks in the seed: 1 (corrective action, by Brian Lee),
    // 3 (credential, by Alice Morgan) and 4 (generic, by Brian Lee); the supervisor has the witness task 6.
    public class TaskTests
    {
        // Signs in, syncs from home (the employee pickers read the synced employees) and opens My Assigned Tasks.
        static async Task<MyAssignedTasksPageViewModel> OpenTasksAsync(AppHarness app, int open = 3)
        {
            var home = await app.SignInAsync();
            home.OnSyncDataCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => ReportData.SharedInstance.EmployeeList?.Count > 0), app.Output);
            home.OpenMyAssignedTasksCommand.Execute(null);
            var tasks = await app.WaitForAsync<MyAssignedTasksPageViewModel>();
            // The list pages in tens, so the first load shows min(open, 10) rows. With open set to
            // 15, the total is 15 but only 10 rows are present.
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == open && tasks.OpenedTasksList?.Count == Math.Min(open, 10)), app.Output);
            return tasks;
        }

        /// <summary>
        /// Opens the task by id from the loaded rows. It waits until both the model and its HTML
        /// description are set, which shows the page has finished loading. Single throws if the id
        /// is not among the open rows.
        /// </summary>
        static async Task<ActionTaskPageViewModel> OpenTaskAsync(AppHarness app, MyAssignedTasksPageViewModel tasks, int id)
        {
            tasks.SelectOneTaskCommand.Execute(tasks.OpenedTasksList.Single(t => t.Id == id));
            var task = await app.WaitForAsync<ActionTaskPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => task.Model?.Id == id && task.HtmlDescription != null), app.Output);
            return task;
        }

        // Taps the task page's button that shows the text.
        static void Press(AppHarness app, string text) => Wizard.Tap(Wizard.All<Button>(app.Shown).Single(b => b.Text == text));

        /// <summary>
        /// Waits until the top popup is bound to the expected view-model type, so an unrelated or
        /// closing popup is never returned.
        /// </summary>
        static async Task<T> PopupAsync<T>() where T : class
        {
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext is T));
            return (T)PopupNavigation.Instance.PopupStack.Last().BindingContext;
        }

        /// <summary>
        /// Selects from the employee picker popup by EmployeeId, compared as a string. Rows of
        /// other types are skipped.
        /// </summary>
        static async Task PickEmployeeAsync(string employeeId)
        {
            var people = await PopupAsync<DataListViewPageModel>();
            people.ItemSelectedCommand.Execute(people.Items.OfType<EmployeeResponse>().Single(e => e.EmployeeId == employeeId));
        }

        /// <summary>
        /// Opens the type picker and selects by the type's Id. Id 0 is used later to drop the type
        /// filter.
        /// </summary>
        static async Task PickTaskTypeAsync(MyAssignedTasksPageViewModel tasks, int typeId)
        {
            tasks.TapOnTaskTypeCommand.Execute(null);
            var picker = await PopupAsync<PickerPopupPageViewModel<TaskType>>();
            picker.ItemSelectedCommand.Execute(picker.Items.Single(i => i.Value.Id == typeId));
        }

        [Fact]
        public async Task MyAssignedTasksListsMyOpenTasksAndOpensOne()
        {
            using var app = new AppHarness("employee@acme.test");
            var tasks = await OpenTasksAsync(app);
            // The open rows must appear in this order, each with its title and the assigner's full
            // name.
            Assert.Equal(new[] { "Restock first-aid kit in the warehouse/Brian Lee", "Fix horn on forklift FL-100/Brian Lee", "Renew forklift operator credential/Alice Morgan" },
                tasks.OpenedTasksList.Select(t => $"{t.Title}/{t.UserAssignedByFullName}"));
            // With no completed tasks for this user, the all-tasks total equals the open total.
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalAll == 3));

            var task = await OpenTaskAsync(app, tasks, 4);
            Assert.IsType<ActionTaskPage>(app.Shown);
            Assert.Equal(("Restock first-aid kit in the warehouse", "Task assigned"), (app.Shown.Title, task.TaskLogsCollection.Single().Title));
            // A generic task offers these three actions, in this order.
            Assert.Equal(new[] { LocalizationStrings.Update, LocalizationStrings.Completed, LocalizationStrings.Assign }, Wizard.All<Button>(app.Shown).Select(b => b.Text));
        }

        [Fact]
        public async Task AStatusUpdateWithAPhotoIsStoredShownAndDeletedThenTheTaskIsCompleted()
        {
            // A unique temp folder holding one image file is the photo picker's source.
            var pictures = Path.Combine(Path.GetTempPath(), "sp-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pictures);
            File.WriteAllBytes(Path.Combine(pictures, "shelf.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", pictures);
            try
            {
                using var app = new AppHarness("employee@acme.test");
                var tasks = await OpenTasksAsync(app);
                var task = await OpenTaskAsync(app, tasks, 4);

                Press(app, LocalizationStrings.Update);
                var update = await app.WaitForAsync<AddStatusUpdatePageViewModel>();
                // Registers the harness's reply to the choose-photo prompt. The stored photo
                // description checked below comes from this reply.
                app.Answer(LocalizationStrings.ChoosePhoto, "Empty shelf");
                update.AddPhotoCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => update.Photos.Count == 1));
                // Saving without action text fails with the required-field message built from the
                // ActionText label.
                update.SaveUpdateCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(string.Format(LocalizationStrings.SpecificFieldRequired, LocalizationStrings.ActionText))));
                update.ActionTaken = "Ordered bandages";
                update.SaveUpdateCommand.Execute(null);

                await app.WaitForAsync<ActionTaskPageViewModel>();
                // The update adds a second log entry after the assignment log, and its photo is
                // listed on the task.
                Assert.True(await AppHarness.WaitAsync(() => task.TaskLogsCollection.Count == 2 && task.PhotosList?.Count == 1), app.Output);
                var stored = app.State.Tasks.Find(t => t.Id == 4);
                // LogAction 1 marks the status-update log. Its single image id links to the stored
                // file whose description came from the prompt reply.
                var log = stored.Logs.Single(l => l.LogAction == 1);
                Assert.Equal(("Ordered bandages", "Empty shelf"), (log.Text, app.State.Files.Find(f => f.Id == log.ImageIds.Single()).Description));
                Assert.Equal("Empty shelf", task.PhotosList.Single().Description);

                // The full-size photo popup is closed through its own Close button, which empties
                // the popup stack.
                task.ShowFullPhotoCommand.Execute(task.PhotosList[0]);
                Wizard.Tap(Wizard.All<Button>(Assert.IsType<Views.PopupPages.ShowPhotoPopupPage>(PopupNavigation.Instance.PopupStack.Last())).Single(b => b.Text == LocalizationStrings.Close));
                Assert.True(await AppHarness.WaitAsync(() => !PopupNavigation.Instance.PopupStack.Any()));

                // Only one log shows a delete button here, so Single picks it. Deleting it removes
                // the log from both the page and the server.
                task.DeleteLogCommand.Execute(task.TaskLogsCollection.Single(l => l.IsVisibleDeleteButton));
                Assert.True(await AppHarness.WaitAsync(() => task.TaskLogsCollection.Count == 1));
                Assert.DoesNotContain(stored.Logs, l => l.LogAction == 1);

                // Completing reuses the status-update page with the resolution question. Saving
                // returns to the list with one fewer open task and stores the text as the
                // resolution.
                Press(app, LocalizationStrings.Completed);
                var complete = await app.WaitForAsync<AddStatusUpdatePageViewModel>();
                Assert.Equal(LocalizationStrings.Resolution, complete.QuestionText);
                complete.ActionTaken = "Kit restocked";
                complete.SaveUpdateCommand.Execute(null);
                await app.WaitForAsync<MyAssignedTasksPageViewModel>();
                Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == 2), app.Output);
                Assert.Equal((true, "Kit restocked"), (stored.IsComplete, stored.Resolution));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", null);
            }
        }

        [Fact]
        public async Task ReassigningATaskNeedsAnEmployeeAndTakesItOffMyList()
        {
            using var app = new AppHarness("employee@acme.test");
            var tasks = await OpenTasksAsync(app);
            await OpenTaskAsync(app, tasks, 1);
            Press(app, LocalizationStrings.Assign);
            var reassign = await app.WaitForAsync<ReassignPageViewModel>();
            // Reassigning with no employee chosen logs the select-person message and stays on the
            // page.
            reassign.ReassignCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.SelectPersonToUpdate)));

            reassign.SelectEmployeeCommand.Execute(null);
            // Picks employee 4, and the page then shows that employee's name.
            await PickEmployeeAsync("4");
            Assert.Equal("David Chen", reassign.AssignedToText);
            reassign.Comment = "David drives FL-100";
            reassign.ReassignCommand.Execute(null);
            await app.WaitForAsync<MyAssignedTasksPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == 2 && tasks.OpenedTasksList.All(t => t.Id != 1)), app.Output);
            var stored = app.State.Tasks.Find(t => t.Id == 1);
            // The task moves to employee 4, the signed-in employee 5 becomes the assigner, and the
            // comment becomes the newest log's text.
            Assert.Equal((4, 5, "David drives FL-100"), (stored.AssignedTo, stored.AssignedBy, stored.Logs.Last().Text));
        }

        [Fact]
        public async Task AWitnessCompletesTheirTaskWithAStatement()
        {
            using var app = new AppHarness("supervisor@acme.test");
            // The supervisor has one open task, the witness task.
            var tasks = await OpenTasksAsync(app, open: 1);
            var task = await OpenTaskAsync(app, tasks, 6);
            // A witness task hides the action buttons and shows only completion.
            Assert.Equal((true, false, true), (task.IsWitnessTask, task.IsActionButtonsVisible, task.IsCompleteButtonsVisible));
            Press(app, LocalizationStrings.Completed);
            var witness = await app.WaitForAsync<CompleteWitnessTaskPageViewModel>();
            Assert.Equal("Witness statement for the tank farm spill", witness.Model.Title);
            witness.WitnessStatement = "The valve on tank 3 was left open.";
            // The statement is stored as the task's resolution and the task closes, leaving no
            // open tasks.
            witness.CompleteCommand.Execute(null);
            await app.WaitForAsync<MyAssignedTasksPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == 0), app.Output);
            var stored = app.State.Tasks.Find(t => t.Id == 6);
            Assert.Equal((true, "The valve on tank 3 was left open."), (stored.IsComplete, stored.Resolution));
        }

        [Fact]
        public async Task TheCourseLinkOfACredentialTaskOpensMyCredentials()
        {
            using var app = new AppHarness("employee@acme.test");
            var task = await OpenTaskAsync(app, await OpenTasksAsync(app), 3);
            // A credential task shows the e-learning link instead of the complete buttons.
            Assert.Equal((true, false), (task.IsElerningVisible, task.IsCompleteButtonsVisible));
            // Start opens the credential details of the signed-in employee, and the wait confirms
            // the credential list loads.
            Press(app, LocalizationStrings.StartUpperCase);
            var credentials = await app.WaitForAsync<EmployeeCertificationDetailsPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => credentials.CertificationsList?.Count > 0), app.Output);
            Assert.Equal("Emma Wilson", credentials.EmployeeModel.FullName);
        }

        [Fact]
        public async Task CreatingATaskNeedsATitleAndAnEmployeeThenItIsStoredAndListed()
        {
            using var app = new AppHarness("employee@acme.test");
            var tasks = await OpenTasksAsync(app);
            tasks.AddNewTaskCommand.Execute(null);
            var add = await app.WaitForAsync<AddNewTaskPageViewModel>();
            // With no title, create logs the empty-title error and marks the title invalid.
            add.CreateTaskCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.EmptyTitleError)));
            Assert.False(add.IsTitleValid);
            add.Title = "Sweep the loading dock";
            // With a title but no employee, create fails again and the employee flag stays false.
            add.CreateTaskCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => !add.IsEmployeeSelected));

            add.SelectEmployeeCommand.Execute(null);
            // The employee assigns the task to themselves, employee 5.
            await PickEmployeeAsync("5");
            add.Date = DateTime.Today.AddDays(4);
            add.Description = "Before the truck arrives.";
            add.CreateTaskCommand.Execute(null);
            await app.WaitForAsync<MyAssignedTasksPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == 4), app.Output);
            var stored = app.State.Tasks.Single(t => t.Title == "Sweep the loading dock");
            // The stored task keeps the chosen due date and gets type 8, which the filter test
            // below shows as Generic.
            Assert.Equal((5, 5, DateTime.Today.AddDays(4), 8, "Before the truck arrives."), (stored.AssignedTo, stored.AssignedBy, stored.DueDate, stored.TaskTypeId, stored.Description));
            Assert.Contains(tasks.OpenedTasksList, t => t.Id == stored.Id);
        }

        [Fact]
        public async Task TheListFiltersByTypeAssignerAndTextAndClearResetsThem()
        {
            using var app = new AppHarness("employee@acme.test");
            var tasks = await OpenTasksAsync(app);
            // Waits until both the open total and the loaded rows equal count, then returns the
            // ids sorted so their display order does not matter.
            async Task<IEnumerable<int>> OpenIdsAsync(int count)
            {
                Assert.True(await AppHarness.WaitAsync(() => tasks.TotalOpened == count && tasks.OpenedTasksList.Count == count), app.Output);
                return tasks.OpenedTasksList.Select(t => t.Id).OrderBy(id => id);
            }

            // Type 8 leaves only task 4, and choosing type 0 afterwards brings back all three.
            await PickTaskTypeAsync(tasks, 8);
            Assert.Equal(new[] { 4 }, await OpenIdsAsync(1));
            Assert.Equal("Generic", tasks.TaskTypeText);
            await PickTaskTypeAsync(tasks, 0);
            Assert.Equal(new[] { 1, 3, 4 }, await OpenIdsAsync(3));

            // Filtering on assigner employee 2 keeps tasks 1 and 4.
            tasks.TapOnAssignedByCommand.Execute(null);
            await PickEmployeeAsync("2");
            Assert.Equal(new[] { 1, 4 }, await OpenIdsAsync(2));
            Assert.Equal("Brian Lee", tasks.AssignedByText);
            // Search applies on top of the assigner filter and ignores case, so HORN keeps only
            // task 1.
            tasks.SearchText = "HORN";
            tasks.SearchCommand.Execute(null);
            Assert.Equal(new[] { 1 }, await OpenIdsAsync(1));
            // The text 4 leaves only task 4 of the two.
            tasks.SearchText = "4";
            tasks.SearchCommand.Execute(null);
            Assert.Equal(new[] { 4 }, await OpenIdsAsync(1));

            // Clear resets type, assigner and text to their placeholders and reloads all three
            // tasks.
            tasks.ClearCommand.Execute(null);
            Assert.Equal(new[] { 1, 3, 4 }, await OpenIdsAsync(3));
            Assert.Equal((LocalizationStrings.SelectTaskType, LocalizationStrings.SelectAssignedBy, ""), (tasks.TaskTypeText, tasks.AssignedByText, tasks.SearchText));
        }

        [Fact]
        public async Task TheListLoadsTheNextPageWhenItsLastTaskAppears()
        {
            // Seeds 13 more tasks for employee 5, ids 101 to 113, with the last one complete. That
            // gives 3 + 12 = 15 open tasks and 3 + 13 = 16 in total.
            using var app = new AppHarness("employee@acme.test", s =>
            {
                for (var i = 1; i <= 13; i++)
                    s.Tasks.Add(new TaskItem { Id = 100 + i, Title = $"Check extinguisher {i}", TaskTypeId = 2, AssignedTo = 5, AssignedBy = 2, DueDate = DateTime.Today.AddDays(20 + i), IsComplete = i == 13 });
            });
            var tasks = await OpenTasksAsync(app, open: 15);
            // Unlike the whole-tree helper in the other test files, this yields only descendants,
            // each one before its own children.
            IEnumerable<Element> Tree(Element e) => e.LogicalChildren.SelectMany(c => Tree(c).Prepend(c));
            // The page holds one list per tab, and each list is found by the collection it is
            // bound to.
            CommandListView ListOf(object items) => Tree(app.Shown).OfType<CommandListView>().Single(l => l.ItemsSource == items);

            // The last open row appearing loads the remaining 5 rows, from 10 to 15. The
            // distinct-id check shows that paging adds no duplicates.
            ListOf(tasks.OpenedTasksList).SendItemAppearing(tasks.OpenedTasksList.Last());
            Assert.True(await AppHarness.WaitAsync(() => tasks.OpenedTasksList.Count == 15), app.Output);
            Assert.Equal(15, tasks.OpenedTasksList.Select(t => t.Id).Distinct().Count());

            // Switching the toggle sets IsDisplayAll and loads the all-tasks list, again starting
            // with 10 of 16 rows.
            Tree(app.Shown).OfType<CustomToggleControl>().Single().IsToggled = true;
            Assert.True(tasks.IsDisplayAll);
            Assert.True(await AppHarness.WaitAsync(() => tasks.TotalAll == 16 && tasks.AllTasksList.Count == 10), app.Output);
            ListOf(tasks.AllTasksList).SendItemAppearing(tasks.AllTasksList.Last());
            Assert.True(await AppHarness.WaitAsync(() => tasks.AllTasksList.Count == 16), app.Output);
            // The completed task 113 is among the loaded all-tasks rows.
            Assert.Contains(tasks.AllTasksList, t => t.Id == 113 && t.IsComplete == true);
            // Another appearing event after the last page must not add rows. The delay gives any
            // extra load time to show.
            ListOf(tasks.AllTasksList).SendItemAppearing(tasks.AllTasksList.Last());
            await Task.Delay(300);
            Assert.Equal(16, tasks.AllTasksList.Count);
        }
    }
}

/*
 * Backs a list of personnel assignment rows for one audit question, whose rows live in the parent
 * question view model's PersonnelAssignmentListVM. The constructor fills
 * PersonnelAssignmentCollection once from the question: saved assignments first, then a blank row
 * per assigned task, otherwise an empty collection. The add and delete commands change the
 * parent's list rather than PersonnelAssignmentCollection. On iOS each add or delete attempt
 * broadcasts a "ChangedPersoneCollection" message so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Utilities;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Views.Inspections;
using SafetyProduct.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class PersonnelAssignmentViewModel : BaseViewModel
    {
        #region PropertiesAndFields

        /// <summary>
        /// Built only in the constructor; an empty question still gets an empty collection, so
        /// bindings never see null after construction.
        /// </summary>
        private ObservableCollection<PersonnelAssignmentListViewModel> _personnelAssignmentCollection;
        public ObservableCollection<PersonnelAssignmentListViewModel> PersonnelAssignmentCollection
        {
            get => _personnelAssignmentCollection;
            set => SetProperty(ref _personnelAssignmentCollection, value);
        }

        private AuditQuestionViewModel _parentVM;
        private readonly INavigation _navigation;
        #endregion
        #region Commands  
        private ICommand _addNewTappedCommand;
        public ICommand AddNewTappedCommand => _addNewTappedCommand ?? (_addNewTappedCommand = new Command(async () =>
                                                   await AddNewItemAsync()));

        private ICommand _deleteCommand;
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command<object>(async (itemToDelete) =>
                                                   await DeleteItemAsync(itemToDelete)));
        #endregion

        #region Constructor
        /// <summary>
        /// The navigation and parent fields are assigned before SetUIForPersonnelAssignment runs,
        /// because the rows it builds are given the navigation object.
        /// </summary>
        public PersonnelAssignmentViewModel(INavigation navigation, AuditQuestion question, AuditQuestionViewModel parentModel) : base(navigation)
        {
            _navigation = navigation;
            _parentVM = parentModel;
            SetUIForPersonnelAssignment(question);
        }


        #endregion

        #region CommandMethods
        /// <summary>
        /// The item must be a PersonnelAssignmentListViewModel already held in
        /// PersonnelAssignmentCollection, or nothing happens and no dialog is shown.
        /// </summary>
        public async Task DeleteItemAsync(object itemToDelete)
        {
            var itemToDel = itemToDelete as PersonnelAssignmentListViewModel;
            if (itemToDel != null && PersonnelAssignmentCollection != null && PersonnelAssignmentCollection.Contains(itemToDel))
            {
                // The result is true when the user picks Yes, so despite its name a true cancel
                // means go ahead with the removal.
                var cancel = await ShowConfirmAsync(LocalizationStrings.DoYouWantDeletePersonnelAssignment, LocalizationStrings.Yes, LocalizationStrings.No, "");
                if (cancel)
                {
                    // Removes the row from the parent's list; PersonnelAssignmentCollection itself
                    // is left as it was.
                    _parentVM.PersonnelAssignmentListVM.Remove(itemToDel);
                }
                // Sent whether the user answered Yes or No.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MessagingCenter.Send((object)true, "ChangedPersoneCollection");
                }
            }
        }
        private async Task AddNewItemAsync()
        {
            // The work is queued on the main thread, so this method returns before the new row
            // exists; the 100 ms delay pushes the add past the current UI pass.
            Device.BeginInvokeOnMainThread(async () =>
           {
               await Task.Delay(100);

               // Rows created by the user pass true as the last argument, while rows seeded from
               // assigned tasks pass false.
               var ipersonnelAssignmentRow = new PersonnelAssignmentListViewModel(_navigation, this, true);

               // Only guards against a null collection; the new row goes into the parent's list,
               // not into this collection.
               if (PersonnelAssignmentCollection == null)
               {
                   PersonnelAssignmentCollection = new ObservableCollection<PersonnelAssignmentListViewModel>();
               }
               _parentVM.PersonnelAssignmentListVM.Add(ipersonnelAssignmentRow);
               if (Device.RuntimePlatform == Device.iOS)
               {
                   MessagingCenter.Send((object)true, "ChangedPersoneCollection");
               }
           });

        }

        /// <summary>
        /// Sources are tried in order: saved PersonnelAssignments are converted by the adapter,
        /// then each AssignedTasks entry gets one row; with three tasks and no saved assignments
        /// the collection holds three rows.
        /// </summary>
        private void SetUIForPersonnelAssignment(AuditQuestion question)
        {
            if (question.PersonnelAssignments != null && question.PersonnelAssignments.Any())
            {
                PersonnelAssignmentCollection = new ObservableCollection<PersonnelAssignmentListViewModel>(PersonnelAssignMentAdapter.BackModelToPersonnelAssignmentListVM(_navigation, this, question.PersonnelAssignments));
            }
            else if (question.AssignedTasks != null && question.AssignedTasks.Any())
            {
                PersonnelAssignmentCollection = new ObservableCollection<PersonnelAssignmentListViewModel>();

                foreach (var task in question.AssignedTasks)
                {
                    PersonnelAssignmentListViewModel pModel = new PersonnelAssignmentListViewModel(_navigation, this, false);
                    pModel.AssignedTask = task;
                    PersonnelAssignmentCollection.Add(pModel);
                }
            }
            else
            {
                PersonnelAssignmentCollection = new ObservableCollection<PersonnelAssignmentListViewModel>();
            }
        }
        #endregion
    }
}//end of namespace

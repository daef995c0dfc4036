/*
 * One entry in a task's history. It derives from Prism's BindableBase so the delete button's
 * visibility can change live. LogAction drives three derived display members marked JsonIgnore, so
 * they are neither written nor read as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace SafetyProduct.Models.Tasks
{
    public class TaskLogModel : BindableBase
    {
        private bool _isVisibleDeleteButton;

        public int Id { get; set; }

        public int LogAction { get; set; }

        public string Text { get; set; }

        public NameModel UpdatedBy { get; set; }

        public DateTime UpdatedDateTime { get; set; }

        public NameModel AssignedBy { get; set; }

        public NameModel AssignedTo { get; set; }
        
        public List<FileView> Images { get; set; }

        public bool IsVisibleDeleteButton
        {
            get => _isVisibleDeleteButton;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _isVisibleDeleteButton, value);
        }

        /// <summary>
        /// True for every action except update (1) and completion (4), for example 2 and 3.
        /// </summary>
        [JsonIgnore]
        public bool IsNotUpdateItem => LogAction != 1 &&
                                       LogAction != 4;

        /// <summary>
        /// 1 is updated, 2 assigned, 3 reassigned and 4 completed; anything else gives an empty
        /// title.
        /// </summary>
        [JsonIgnore]
        public string Title
        {
            get
            {
                switch (LogAction)
                {
                    case 1:
                        return Resources.LocalizationStrings.TaskUpdated;
                    case 2:
                        return Resources.LocalizationStrings.TaskAssigned;
                    case 3:
                        return Resources.LocalizationStrings.TaskReAssigned;
                    case 4:
                        return Resources.LocalizationStrings.TaskCompleted;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Only completion (4) reads "completed by"; every other action, including unknown ones,
        /// reads "updated by".
        /// </summary>
        [JsonIgnore] public string ActionTitle => LogAction == 4 ? Resources.LocalizationStrings.CompletedBy : Resources.LocalizationStrings.UpdatedBy;
    }
}

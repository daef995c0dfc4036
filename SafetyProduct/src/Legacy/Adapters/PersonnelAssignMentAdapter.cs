/*
 * Converts personnel assignment rows between the screen and the back-end model. Each row holds an
 * employee, an assigned task and up to two signatures (Signature and OutSignature). Outgoing, a
 * signature becomes a png FileApiModel when it has either base64 content or a file URL. Incoming,
 * the employee is looked up in the shared ReportData list. Each signature's image source is set
 * from its URL, or decoded from its base64 content when no usable URL image exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SafetyProduct.Data;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public static class PersonnelAssignMentAdapter
    {
        public static List<PersonnelAssignment> PersonnelAssignmentListVMToBackModel(ObservableCollection<PersonnelAssignmentListViewModel> listViewModels)
        {
            var result = new List<PersonnelAssignment>();
            if (listViewModels != null)
            {
                foreach (var viewModel in listViewModels)
                {
                    // A missing selection or a non-numeric id gives UserId 0.
                    int.TryParse(viewModel.SelectedEmployee?.EmployeeId, out var employeeId);

                    FileApiModel firstFile = null;
                    FileApiModel secondFile = null;
                    // With neither content nor a URL the signature stays null, so an unsigned slot
                    // is sent as null rather than as an empty file. A missing IDFirstSignature
                    // becomes Id 0.
                    if (!string.IsNullOrEmpty(viewModel.Base64FirstSignature) || !string.IsNullOrEmpty(viewModel.FirstFileUrl))
                    {
                        firstFile = new FileApiModel()
                        {
                            Content = viewModel.Base64FirstSignature,
                            Type = "png",
                            Id = viewModel.IDFirstSignature.GetValueOrDefault(),
                            FileUrl = viewModel.FirstFileUrl,
                        };
                    }
                    // The same rule applies to the second signature, which is sent as
                    // OutSignature.
                    if (!string.IsNullOrEmpty(viewModel.Base64SecondSignature) || !string.IsNullOrEmpty(viewModel.SecondFileUrl))
                    {
                        secondFile = new FileApiModel()
                        {
                            Content = viewModel.Base64SecondSignature,
                            Type = "png",
                            Id = viewModel.IDSecondSignature.GetValueOrDefault(),
                            FileUrl = viewModel.SecondFileUrl
                        };
                    }

                    var model = new PersonnelAssignment()
                    {
                        AssignedTask = viewModel.AssignedTask,
                        UserId = employeeId,
                        Signature = firstFile,
                        OutSignature = secondFile,
                        SignatureTimeStamp = viewModel.TimeStampFirstSignature,
                        OutSignatureTimeStamp = viewModel.TimeStampSecondSignature,
                        Id = viewModel.MainAssignmentId
                    };

                    result.Add(model);
                }
            }

            return result;
        }

        public static List<PersonnelAssignmentListViewModel> BackModelToPersonnelAssignmentListVM(INavigation navigation, PersonnelAssignmentViewModel parentVM, List<PersonnelAssignment> personnelAssignments)
        {
            List<PersonnelAssignmentListViewModel> result = new List<PersonnelAssignmentListViewModel>();

            foreach (var item in personnelAssignments)
            {
                // The id is matched as a string. With no match, the name falls back to the
                // select-employee prompt.
                var localEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == item.UserId.ToString());

                PersonnelAssignmentListViewModel en = new PersonnelAssignmentListViewModel(navigation, parentVM, false)
                {
                    AssignedTask = item.AssignedTask,
                    SelectedEmployee = localEmployee,
                    SelectedEmployeeFullName = localEmployee?.FullName ?? LocalizationStrings.SelectEmployee,
                    FirstImageSource = item.Signature?.FileUrl,
                    FirstFileUrl = item.Signature?.FileUrl,
                    SecondImageSource = item.OutSignature?.FileUrl,
                    TimeStampFirstSignature = item.SignatureTimeStamp,
                    TimeStampSecondSignature = item.OutSignatureTimeStamp,
                    SecondFileUrl = item.OutSignature?.FileUrl,
                    IDFirstSignature = item.Signature?.Id,
                    IDSecondSignature = item.OutSignature?.Id,
                    MainAssignmentId = item.Id,
                    Base64FirstSignature = item.Signature?.Content,
                    Base64SecondSignature = item.OutSignature?.Content
                };

                if (!string.IsNullOrEmpty(item.Signature?.FileUrl))
                {
                    // Only a slot that already has a stored signature file gets its button text
                    // cleared. A slot with base64 content but no URL keeps its caption.
                    en.FirstButtonText = string.Empty;
                }

                if (!string.IsNullOrEmpty(item.OutSignature?.FileUrl))
                {
                    en.SecondButtonText = string.Empty;
                }

                // Base64 is decoded only when no image source is set yet, or when the URL-based
                // one is empty and content exists. For example, a signature with no FileUrl but
                // with Content gets its image from the decoded bytes.
                if ((en.FirstImageSource == null) || (en.FirstImageSource != null && en.FirstImageSource.IsEmpty && !string.IsNullOrEmpty(item?.Signature?.Content)))
                {
                    try
                    {
                        // FromStream stores the lambda and calls it only when the image is loaded,
                        // so the base64 text is decoded at display time, once per load.
                        en.FirstImageSource = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(item?.Signature.Content)));
                    }
                    catch
                    {

                    }
                }

                if ((en.SecondImageSource == null) || (en.SecondImageSource != null && en.SecondImageSource.IsEmpty && !string.IsNullOrEmpty(item?.OutSignature?.Content)))
                {
                    try
                    {
                        // The second signature uses the same fallback, reading OutSignature's
                        // content.
                        en.SecondImageSource = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(item?.OutSignature.Content)));
                    }
                    catch
                    {

                    }
                }

                result.Add(en);
            }
            return result;
        }
    }
}

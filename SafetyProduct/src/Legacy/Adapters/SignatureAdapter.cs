/*
 * Converts a signature audit question to and from its signature view model. Loading fills the
 * signer from the shared employee list and the image from the file URL, or from decoded base64
 * content. It also checks the format of the stored phone number. Saving rebuilds the signature
 * file only when content or a URL exists, then writes it, the phone and the signer id back onto
 * the question.
 */
using Plugin.Connectivity;
using SafetyProduct.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public static class SignatureAdapter
    {
        public static SignatureViewModel FromQuestionToSignatureViewModel(AuditQuestion question, INavigation navigation)
        {
            var localEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == question.SignatureUserId.ToString());

            SignatureViewModel viewModel = new SignatureViewModel(navigation)
            {
                PhoneNumber = question.Phone,
                SignatureFileUrl = question.Signature?.FileUrl,
                SignatureImageSource = question.Signature?.FileUrl,
                IDSignature = question.Signature?.Id,
                SelectedEmployee = localEmployee,
                SelectedEmployeeFullName = localEmployee?.FullName ?? LocalizationStrings.SelectEmployee,
                TimeStampSignature = question.SignatureTimeStamp,
                PrintNameText = question.Text,
                IsValidPhoneNumber = Regex.IsMatch(question.Phone ?? string.Empty, @"\([0-9]{3}\)\s?[0-9]{3}-[0-9]{4}", RegexOptions.IgnoreCase),
                Base64Signature = question.Signature?.Content
            };

            if (!string.IsNullOrEmpty(question.Signature?.FileUrl))
            {
                // Only a signature backed by a URL clears the button caption.
                viewModel.SignatureButtonText = string.Empty;
            }

            // Decoding is a fallback for when there is no image source yet, or an empty one while
            // base64 content exists.
            if ((viewModel.SignatureImageSource == null) || (viewModel.SignatureImageSource != null && viewModel.SignatureImageSource.IsEmpty && !string.IsNullOrEmpty(question?.Signature?.Content)))
            {
                try
                {
                    // The base64 text is decoded each time the image stream is opened, not here.
                    viewModel.SignatureImageSource = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(question?.Signature?.Content)));
                }
                catch
                {

                }
            }

            return viewModel;
        }

        public static AuditQuestion FromSignatureViewModelToQuestion(AuditQuestion question, SignatureViewModel signatureViewModel)
        {
            // Unlike the other adapters, a missing or non-numeric id gives null rather than 0.
            int? signatureUserId = int.TryParse(signatureViewModel.SelectedEmployee?.EmployeeId, out var employeeId) ? employeeId : (int?)null;

            FileApiModel file = null;
            // With neither content nor a URL, the question's Signature is set to null, which
            // clears any earlier file. A missing IDSignature becomes Id 0.
            if (!string.IsNullOrEmpty(signatureViewModel.Base64Signature) || !string.IsNullOrEmpty(signatureViewModel.SignatureFileUrl))
            {
                file = new FileApiModel
                {
                    Content = signatureViewModel.Base64Signature,
                    Type = "png",
                    Id = signatureViewModel.IDSignature.GetValueOrDefault(),
                    FileUrl = signatureViewModel.SignatureFileUrl
                };
            }

            question.Signature = file;
            question.SignatureTimeStamp = signatureViewModel.TimeStampSignature;
            question.Phone = signatureViewModel.PhoneNumber;
            question.SignatureUserId = signatureUserId;
            return question;
        }
    }
}

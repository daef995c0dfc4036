/*
 * Moves score answers between an audit question and the one-to-five score view model.
 * BackModelToScoreListVM copies the question's answer fields and images into a ScoreItemFullModel.
 * It also looks up the score value that matches the question's ScoreId.
 * FromScoreViewModelToQuestion writes the edited full model back onto the same question object,
 * changing it in place, and returns it.
 */
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public static class ScoreAdapter
    {
        public static AuditQuestion FromScoreViewModelToQuestion(AuditQuestion question, OneToFiveItemScoreViewModel scoreViewModel)
        {
            // With no view model, the question comes back unchanged.
            if (scoreViewModel != null)
            {
                question.Problem = scoreViewModel.ScoreItemFullModel.Problem;
                question.ImageIDs = scoreViewModel.ScoreItemFullModel.ImageIds;
                question.DueDate = scoreViewModel.ScoreItemFullModel.DueDate;
                question.Resolution = scoreViewModel.ScoreItemFullModel.Resolution;
                question.StringResponse = scoreViewModel.ScoreItemFullModel.StringResponse;
                question.ScoreId = scoreViewModel.ScoreItemFullModel.ScoreId;
                question.CompletedDate = scoreViewModel.ScoreItemFullModel.CompletedDate;
                // IsResolved decides which ids are written. An unresolved answer copies the
                // assignee ids and a resolved one copies the resolver ids; the other pair on the
                // question keeps whatever it held.
                if (scoreViewModel.ScoreItemFullModel.IsResolved == false)
                {
                    // Null ids are skipped rather than written, so a cleared assignee leaves the
                    // question's earlier value in place.
                    if (scoreViewModel.ScoreItemFullModel.AssignedToContractorId != null)
                    {
                        question.AssignedToContractorID = (int)scoreViewModel.ScoreItemFullModel.AssignedToContractorId;
                    }
                    if (scoreViewModel.ScoreItemFullModel.AssignedToId != null)
                    {
                        question.AssignedToID = (int)scoreViewModel.ScoreItemFullModel.AssignedToId;
                    }
                }
                else
                {
                    if (scoreViewModel.ScoreItemFullModel.ResolvedById != null)
                    {
                        question.ResolvedByID = (int)scoreViewModel.ScoreItemFullModel.ResolvedById;
                    }
                    if (scoreViewModel.ScoreItemFullModel.ResolvedByContractorId != null)
                    {
                        question.ResolvedByContractorID = (int)scoreViewModel.ScoreItemFullModel.ResolvedByContractorId;
                    }
                }
                // This is written after the branch, so the stored flag matches the branch that was
                // taken.
                question.IsResolved = scoreViewModel.ScoreItemFullModel.IsResolved;
            }

            return question;
        }

        public static OneToFiveItemScoreViewModel BackModelToScoreListVM(INavigation navigation, AuditQuestion question, AuditQuestionViewModel viewModel)
        {
            var fullModel = new ScoreItemFullModel()
            {
                QuestionID = question.ID,
                Problem = question.Problem,
                DueDate = question.DueDate,
                ResolvedByContractorId = question.ResolvedByContractorID,
                ResolvedById = question.ResolvedByID,
                ImageIds = question.ImageIDs,
                StringResponse = question.StringResponse,
                AssignedToContractorId = question.AssignedToContractorID,
                AssignedToId = question.AssignedToID,
                CompletedDate = question.CompletedDate,
                IsResolved = question.IsResolved,
                Resolution = question.Resolution,
                ScoreId = question.ScoreId
            };

            // Images is always a fresh list, empty when the question has none. Each entry is a new
            // FileApiModel, so edits made through the view model don't touch the question's own
            // image objects.
            fullModel.Images = new List<FileApiModel>();
            if (question.Images != null && question.Images.Count > 0)
            {
                foreach (var image in question.Images)
                {
                    var img = new FileApiModel()
                    {
                        FileUrl = image.FileUrl,
                        Id = image.Id,
                        Description = image.Description,
                        ImageUrl = image.ImageUrl,
                        Content = image.Content
                    };
                    fullModel.Images.Add(img);
                }
            }

            var resultScore = new OneToFiveItemScoreViewModel(navigation, question, viewModel)
            {
                ScoreLabel = question.Text,
                ScoreValue = question.ScoreQuestionsList?.FirstOrDefault(s => s.ID == question.ScoreId)?.ScoreValue,
                Threshold = question.Threshold,
                ScoreItemFullModel = fullModel
            };

            return resultScore;
        }

    }
}

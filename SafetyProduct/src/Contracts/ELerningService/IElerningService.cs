/*
 * Declares fetching and launching e-learning training for a certification id, and keeps a started
 * flag and certificate id as mutable state that can be cleared.
 */
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Credentials;

namespace SafetyProduct.Contracts.ELerningService
{
    public interface IElerningService
    {
        bool IsElearningStarted { get; set; }
        int StartedCertificateId { get; set; }
        Task<IResponseData<ELearningTrainingModel>> GetElerningTrainig(int certificationId);
        Task<IResponseData<ELearningTrainingModel>> LaunchElerningTrainig(int certificationId);
        void ClearElearningStatus();
    }
}

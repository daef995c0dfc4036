/*
 * Wraps two server calls for e-learning training of a certificate and holds a pair of in-memory
 * values recording whether training was started and for which certificate id. Both calls POST to
 * the registration API with the id in the query string and return the parsed response, or null
 * when the request throws. ClearElearningStatus resets that pair; the class itself never sets it,
 * so callers set and clear it.
 */
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Credentials;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.ELerningService
{
    public class ElerningService : BaseHttpService<FendenexClientLocator>, IElerningService
    {
        public bool IsElearningStarted { get; set; }
        public int StartedCertificateId { get; set; }

        public ElerningService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }
        public async Task<IResponseData<ELearningTrainingModel>> GetElerningTrainig(int certificationId)
        {
            // Stays null if PostAsync throws, so callers must null-check the result.
            IResponseData<ELearningTrainingModel> resp = null;

            try
            {
                resp = await PostAsync<ELearningTrainingModel>($"/api/ELearningRegistrationApi/GetTrainingResult?id={certificationId}");
            }
            catch (Exception exc)
            {
            }

            return resp;
        }

        public async Task<IResponseData<ELearningTrainingModel>> LaunchElerningTrainig(int certificationId)
        {
            IResponseData<ELearningTrainingModel> resp = null;

            try
            {
                resp = await PostAsync<ELearningTrainingModel>($"/api/ELearningRegistrationApi/LaunchTraining?id={certificationId}");
            }
            catch (Exception exc)
            {
            }

            return resp;
        }
        public void ClearElearningStatus()
        {
            IsElearningStarted = false;
            StartedCertificateId = 0;
        }
    }
}

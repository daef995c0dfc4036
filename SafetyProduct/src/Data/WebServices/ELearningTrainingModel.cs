/*
 * Settable e-learning data: a link, issuer and certifier names, and a status id. Its flags are
 * nullable, so null means no value was supplied.
 */
namespace SafetyProduct.Data.WebServices
{
    public class ELearningTrainingModel
    {
        public string Link { get; set; }

        public bool? IsCourseLocked { get; set; }

        public bool? InProcess { get; set; }

        public bool? IsShowLaunchLink { get; set; }

        public int? CertificationStatusId { get; set; }

        public string IssuedBy { get; set; }

        public string CertifiedBy { get; set; }
    }
}

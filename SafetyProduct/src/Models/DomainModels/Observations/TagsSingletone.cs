/*
 * Process-wide holder for the tag list. The private constructor and static field allow only one
 * instance, so every caller of GetInstance sees the same TagsModelsList.
 */
using System.Collections.Generic;
using SafetyProduct.Data.WebServices.Response_Objects;

namespace SafetyProduct.Models.DomainModels.Observations
{
    public class TagsSingletone
    {
        private static readonly TagsSingletone Instance = new TagsSingletone();

        private TagsSingletone()
        {
        }

        public static TagsSingletone GetInstance() => Instance;

        /// <summary>
        /// Stays null until some caller assigns it.
        /// </summary>
        public List<TagsModel> TagsModelsList { get; set; }
    }
}

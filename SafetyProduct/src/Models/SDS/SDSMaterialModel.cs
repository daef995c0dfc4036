/*
 * One material from a safety data sheet search, with sheet, manufacturer, group, CAS and review
 * details. Its JSON keys are mapped with mixed casing, so each attribute must match the payload
 * exactly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Newtonsoft.Json;

namespace SafetyProduct.Models.SDS
{
    public class SDSMaterialModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("sheetCode")]
        public string SheetCode { get; set; }

        [JsonProperty("Manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        [JsonProperty("ReviewDate")]
        public DateTimeOffset? ReviewDate { get; set; }

        /// <summary>
        /// A list of group names, kept beside the single GroupName.
        /// </summary>
        [JsonProperty("Groups")]
        public List<string> Groups { get; set; }

        [JsonProperty("SheetId")]
        public int SheetId { get; set; }

        [JsonProperty("CasNumbers")]
        public string CasNumbers { get; set; }

        /// <summary>
        /// Has no JSON mapping; a view binds it to pick this material.
        /// </summary>
        public ICommand SelectOneSDSCommand { get; set; }
    }
}

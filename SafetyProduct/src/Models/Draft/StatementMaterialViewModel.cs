/*
 * Describes one hazardous material entry of a draft statement: what was released, how much and in
 * what unit, its length, width and depth, and whether it reached land, air or water.
 */
using System.Windows.Input;
using Newtonsoft.Json;

namespace SafetyProduct.Models.Draft
{
    public class StatementMaterialViewModel
    {
        public int Id { get; set; }
        public string HazMatText { get; set; }
        public string HazMatAmountReleasedOption { get; set; }
        public bool? HazMatAmountReleasedEstimate { get; set; }
        public bool? HazMatAmountReleasedProvide { get; set; }
        public int? HazMatAmountReleased { get; set; }
        public int? HazMatAmountReleasedUnitId { get; set; }
        public string HazMatAmountReleasedUnit { get; set; }
        public decimal? HazMatLength { get; set; }
        public decimal? HazMatWidth { get; set; }
        public decimal? HazMatDepth { get; set; }
        public bool? IsHazMatEnterLand { get; set; }
        public bool? IsHazMatEnterAir { get; set; }
        public bool? IsHazMatEnterWater { get; set; }
        public int? HazMatAmountEnterWater { get; set; }
        public int? HazMatAmountEnterWaterUnitId { get; set; }
        public string HazMatWater { get; set; }

        /// <summary>
        /// The commands are attached at runtime and marked JsonIgnore, so serializing a draft keeps
        /// only the data fields and reading it back leaves them unset.
        /// </summary>
        [JsonIgnore]
        public ICommand EditCommand { get; set; }

        [JsonIgnore]
        public ICommand DeleteCommand { get; set; }
    }
}

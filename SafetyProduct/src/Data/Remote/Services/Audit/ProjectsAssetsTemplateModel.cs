/*
 * Settable project entry with an id, a name, a closed flag and its asset templates.
 */
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.Remote.Services.Audit
{
    public class ProjectsAssetsTemplateModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsClosed { get; set; }

        public List<AssetModel> AssetTemplates { get; set; }

        /// <summary>
        /// Returning Name makes any control that shows items by their string form display the
        /// project name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

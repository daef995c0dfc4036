/*
 * A checkbox option with an id, an active flag, an optional is-other flag and a list of name
 * titles.
 */
using System.Collections.Generic;
using SafetyProduct.Models;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class InfinityCheckboxModel
    {
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool? IsOther { get; set; }

        public List<NameModel> Titles { get; set; }
    }
}

/*
 * Incident unit data item holding a name; ToString returns that name so lists and pickers display
 * it.
 */
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Legacy.Data.Model
{
    public class IncidentUnitModel : DataItem
    {
        public string Name { get; set; }


        #region IDataItem

        public override string ToString()
        {
            return Name;
        }

        public override long ID { get; set;}

        #endregion
    }
}

/*
 * Asset template record that SQLite stores keyed by ID. Two instances are equal exactly when their
 * IDs match, and a null argument gives false. ToString returns Label for display.
 */
using System;

using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Legacy.Data.WebServices.Response_Objects
{
    public class AssetTemplateResponse : ResponseObject, IEquatable<AssetTemplateResponse>
    {
        [PrimaryKey]
        public override long ID { get; set; }

        public int AssetId { get; set; }

        public int ProjectId { get; set; }

        public string Label { get; set; }

        public bool Equals(AssetTemplateResponse other)
        {
            if (other == null)
            {
                return false;
            }
            return this.ID == other.ID;
        }

        public override string ToString()
        {
            return Label;
        }
    }
}

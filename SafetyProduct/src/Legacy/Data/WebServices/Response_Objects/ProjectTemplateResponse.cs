/*
 * Project template record that SQLite stores keyed by ID. Equals compares only the IDs and returns
 * false for null. ToString returns Name, so the name is shown in lists.
 */
using System;

using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Legacy.Data.WebServices.Response_Objects
{
    public class ProjectTemplateResponse : ResponseObject, IEquatable<ProjectTemplateResponse>
    {
        [PrimaryKey]
        public override long ID { get; set; }

        public string Name { get; set; }

        public bool IsClosed { get; set; }

        public bool Equals(ProjectTemplateResponse other)
        {
            if (other == null)
            {
                return false;
            }
            return this.ID == other.ID;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

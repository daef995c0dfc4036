/*
 * One person's assignment: the user id, task text, and two optional signatures, each a file record
 * with its own timestamp.
 */
using System;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class PersonnelAssignment
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string AssignedTask { get; set; }

        public FileApiModel Signature { get; set; }

        public DateTimeOffset? SignatureTimeStamp { get; set; }

        public FileApiModel OutSignature { get; set; }

        public DateTimeOffset? OutSignatureTimeStamp { get; set; }
    }
}

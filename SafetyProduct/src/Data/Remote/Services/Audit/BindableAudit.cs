/*
 * Bindable view of an audit form. It copies the form's id, name and business units once and leaves
 * only the favourite flag settable, with change notification.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.Remote.Services.Audit
{
    public class BindableAudit : BindableBase
    {
        private bool _isFavorite;

        public BindableAudit(AuditForm auditForm)
        {
            ID = auditForm.ID;
            Name = auditForm.Name;
            _isFavorite = auditForm.IsFavorite;
            // A null list becomes an empty one, so callers can enumerate AssignedBusinessUnits
            // without checking for null.
            AssignedBusinessUnits = auditForm.AssignedBusinessUnits ?? new List<int>();
        }

        public long ID { get; }

        public string Name { get; }

        public List<int> AssignedBusinessUnits { get; }

        public bool IsFavorite
        {
            get => _isFavorite;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set => SetProperty(ref _isFavorite, value);
        }
    }
}

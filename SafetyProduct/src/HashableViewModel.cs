/*
 * Gives each view model a random GUID identity for Equals and GetHashCode, stable while properties
 * change, so it can key a dictionary.
 */
using System;
using Prism.Mvvm;

namespace SafetyProduct
{
    public abstract class HashableViewModel : BindableBase
    {
        private readonly Guid _guid = Guid.NewGuid();

        public override int GetHashCode() => _guid.GetHashCode();

        public override bool Equals(object obj) => _guid.Equals((obj as HashableViewModel)?._guid);
    }
}

using System;
using System.Collections.Generic;

namespace SafetyProduct.Utilities
{
    /// <summary>
    /// Equality comes from a lambda. It is unsuitable for hashed lookups that need spread-out
    /// buckets.
    /// </summary>
    public class LambdaEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        public LambdaEqualityComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        /// <summary>
        /// The same reference is equal, including two nulls. A null paired with a non-null never
        /// reaches the lambda.
        /// </summary>
        public bool Equals(T x, T y) => ReferenceEquals(x, y) || (x != null && y != null && _equals(x, y));

        // The lambda may match on any field, so every item shares one hash bucket.
        public int GetHashCode(T obj) => 0;
    }
}

/*
 * Checks that ToApiDateTimeOffset renders a DateTime as a second-precision ISO 8601 string ending
 * in Z.
 */
using System;
using SafetyProduct.Helpers.Extentions;
using Xunit;

namespace SafetyProduct.Tests
{
    public class SyncRulesTests
    {
        [Fact]
        public void LastRequestedDateIsSentInTheApiFormat()
        {
            var date = new DateTime(2026, 3, 7, 14, 5, 9);
            Assert.Equal("2026-03-07T14:05:09Z", date.ToApiDateTimeOffset());
        }
    }
}

/*
 * Where damage fell: on a company asset, or on something else.
 */
namespace SafetyProduct.Enums
{
    public enum WhatWasDamaged
    {
        CompanyAsset,
        Other
    }
}

namespace SafetyProduct.Enums
{
    /// <summary>
    /// Three-way answer; IDontKnow (value 2) is kept distinct from No.
    /// </summary>
    public enum YesNoDecisionEnumeration
    {
        Yes,
        No,
        IDontKnow
    }
}

namespace SafetyProduct.Views.Draft
{
    public partial class MySubmittedReportsPage
    {
        #region Fields & EntryPoint

        #endregion // Fields & EntryPoint

        #region Constructors

        #endregion // Constructors

        #region UI

        #endregion // UI
    }
}

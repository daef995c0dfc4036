/*
 * A contract for installing an action to run when the user navigates back.
 */
using System;

namespace SafetyProduct.Contracts.Dependencies
{
    public interface IBackButton
    {
        void SetBackButtonAction(Action backAction);
    }
}

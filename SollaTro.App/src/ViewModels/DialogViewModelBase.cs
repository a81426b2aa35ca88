/*
 * Dialog view models report their result through RequestClose; closing with no subscriber does
 * nothing.
 */
using System;

namespace SollaTro.App.ViewModels
{
    public abstract class DialogViewModelBase<TResult> : ViewModelBase
    {
        public event Action<TResult>? RequestClose;

        protected void Close(TResult result)
        {
            RequestClose?.Invoke(result);
        }
    }
}

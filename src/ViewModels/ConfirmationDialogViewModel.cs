/*
 * Dialog view model for a confirmation prompt. OnDialogOpened copies the "message" parameter into
 * Message, and CloseDialogCommand maps a button's string parameter to a ButtonResult raised
 * through RequestClose to the dialog host.
 */
using Prism.Commands;
using Prism.Services.Dialogs;

using System;
using Tortuga.Anchor.Modeling;
namespace NorsaTra.FloorGenerator.Plugin.ViewModels
{
    internal class ConfirmationDialogViewModel : ModelBase, IDialogAware
    {
        private DelegateCommand<string> _closeDialogCommand;

        public DelegateCommand<string> CloseDialogCommand
        {
            // Created on first access and reused afterwards.
            get => _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand<string>(CloseDialog));
        }

        public string Message
        {
            get => Get<string>();
            set => Set(value);
        }

        public string Title
        {
            // Reads "Confirmation" until a title is set.
            get => GetDefault<string>("Confirmation");
            set => Set(value);
        }

        public event Action<IDialogResult> RequestClose;

        protected virtual void CloseDialog(string parameter)
        {
            var result = ButtonResult.None;

            // Case-insensitive: "True" gives OK, "FALSE" gives Cancel, and null or any other text
            // gives None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {

        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("message");
        }
    }
}

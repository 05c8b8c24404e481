using System.Collections.Generic;
using Obrotro.Console.Common;
using Obrotro.Console.CommonControls.DialogHost;

namespace Obrotro.Console.CommonControls.Services
{
    /// <summary>
    /// Shows the directory account picker. Each method returns the accounts chosen, or null when
    /// the picker was dismissed.
    /// </summary>
    public interface IActiveDirectoryUIService
    {
        IList<ADAccountModel> ShowComputerPicker(IDialogHost dialogHost, bool allowMultiple);

        IList<ADAccountModel> ShowUserPicker(IDialogHost dialogHost, bool allowMultiple);

        IList<ADAccountModel> ShowUserAndGroupPicker(IDialogHost dialogHost, bool allowMultiple);

        IList<ADAccountModel> ShowGroupPicker(IDialogHost dialogHost, bool allowMultiple);
    }
}

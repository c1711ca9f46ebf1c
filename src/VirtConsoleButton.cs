/*
 * Button that marks the panel user as active on every click.
 */
using System.Windows.Controls;

namespace VirtualPanelLib
{
    public class VirtConsoleButton : Button
    {
        protected override void OnClick()
        {
            VirtualPanel.UserActive = true;
            base.OnClick();
        }
    }
}

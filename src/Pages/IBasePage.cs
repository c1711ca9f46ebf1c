/*
 * Declares an internal contract: implementers provide parameterless Show and Hide methods.
 */
namespace VirtualPanelLib.Pages
{
  internal interface IBasePage
  {
    void Show();
    void Hide();
  }
}

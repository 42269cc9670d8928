/*
 * Window abstraction; callers read IsOk after ShowDialog to decide whether to act.
 */
namespace NorsaTra.FloorGenerator.Plugin
{
    public interface IWindow
    {
        bool IsOk { get; set; }
        void Hide();
        void Show();
        bool? ShowDialog();
    }
}

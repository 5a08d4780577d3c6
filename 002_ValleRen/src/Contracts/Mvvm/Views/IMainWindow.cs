/*
 * An empty interface with no members for the window to implement.
 */
namespace ValleRen.Contracts.Mvvm.Views
{
    public interface IMainWindow
    {
    }
}

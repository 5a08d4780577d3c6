/*
 * An empty interface, so implementing it requires no members at all.
 */
namespace ValleRen.Contracts.Mvvm.ViewModels
{
    public interface IMainViewModel
    {
    }
}

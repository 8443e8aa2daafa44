/*
 * Empty view model for a detailed driving book page.
 */
namespace FleetApp.Core.ViewModels
{
    public class DrivingBookDetailedViewModel : BaseViewModel
    {
        public DrivingBookDetailedViewModel()
        {
        }
    }
}

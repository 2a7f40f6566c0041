/*
 * An empty view model that ViewModelLocator registers and hands out.
 */
using GalaSoft.MvvmLight;

namespace Examples.Bootstrapper.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
		}
    }
}

/*
 * Points the common service locator at the default SimpleIoc container and registers this
 * namespace's empty MainViewModel, not the installer's. Main resolves it through the locator on
 * each read.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace Examples.Bootstrapper.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
		}
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
        public static void Cleanup()
        {
            
        }
    }
}

using System.Windows.Input;
using TrainMemory.Core.Services;
using Xamarin.Forms;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// Purchase opens the store page of the paid (Pro) edition.
    /// </summary>
    public class PurchaseViewModel : NotifiedModel
    {
        public ICommand PurchaseCommand { get; } = new Command(() =>
        {
            var appProvider = DependencyService.Get<IAppProvider>();
            appProvider.GoToAppInStore(appProvider.GetAppProId());
        });
    }
}

using System.ComponentModel;
using System.Runtime.CompilerServices;
using TrainMemory.Core.Services;
using Xamarin.Forms;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// Base of the view models: change notification and the banner's ad unit, which every page's
    /// AdMobView binds.
    /// </summary>
    public class NotifiedModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string AdUnitId => DependencyService.Get<IAppProvider>().GetBlockAdUnitId();

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

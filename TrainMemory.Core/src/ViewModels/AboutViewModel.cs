using System.Windows.Input;
using TrainMemory.Core.Services;
using Xamarin.Forms;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// Add comment opens the app's own store page, where the player leaves a comment.
    /// </summary>
    public class AboutViewModel : NotifiedModel
    {
        public ICommand AddCommentCommand { get; } = new Command(() =>
        {
            var appProvider = DependencyService.Get<IAppProvider>();
            appProvider.GoToAppInStore(appProvider.GetAppId());
        });
    }
}

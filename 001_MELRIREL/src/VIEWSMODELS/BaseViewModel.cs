using MELRIREL.ENTITE;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Base class for view models implementing property change notification.
    /// </summary>
    public class BaseViewModel:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters can omit the argument. Nothing is raised when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // La méthode CallerMemberName remplit automatiquement le nom
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}

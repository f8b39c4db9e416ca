namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Account recovery popup: the phone number and password typed in. Both start empty, since
    /// the page reads their length.
    /// </summary>
    public class RecuperationPortableViewModel : BaseViewModel
    {
        private bool _isvisible;
        private bool _isRunning;

        public string Valeur { get; set; } = string.Empty;
        public string MotDePasse { get; set; } = string.Empty;

        public bool isVisible
        {
            get { return _isvisible; }
            set { _isvisible = value; OnPropertyChanged(); }
        }

        public bool isRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; OnPropertyChanged(); }
        }
    }
}

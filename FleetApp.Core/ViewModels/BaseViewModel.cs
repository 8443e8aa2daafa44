using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace FleetApp.Core.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        private string _pageTitle;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A resource key; the pages translate it.
        /// </summary>
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                _pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Runs the operation; an error is not caught here, so it reaches the page's TryTask,
        /// which shows it.
        /// </summary>
        protected async Task<T> TryTask<T>(Func<Task<T>> operation)
        {
            return await operation();
        }

        protected async Task TryTask(Func<Task> operation)
        {
            await operation();
        }

        public virtual void Dispose()
        {
        }
    }
}

/*
 * Backs a delete-confirmation view: the view model holds the selected Track and two commands,
 * deletes that track through TrackRepository using settings resolved from the IoC container, and
 * closes by broadcasting a HideContent transition over MessagingCenter. The view itself only
 * refreshes its label text from the localization service.
 */
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Ioc;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.ViewModel.Dialogs
{
    public partial class ShowDeleteDialogViewModel
    {
        internal Track trackToDelete;
        internal Track selectedTrack;
        internal ICommand deleteCommandValue;
        internal ICommand closeDialogCommandValue;

        /// <summary>
        /// deleteTrack reads this property, so it must be set before the delete runs.
        /// </summary>
        public Track Track
        {
            get { return selectedTrack; }
            set { selectedTrack = value; }
        }

        public ICommand DeleteCommand
        {
            get { return deleteCommandValue; }
            set { deleteCommandValue = value; }
        }

        public ICommand CloseDialogCommand
        {
            get { return closeDialogCommandValue; }
            set { closeDialogCommandValue = value; }
        }

        internal void deleteTrack()
        {
            // Removes the route behind the Track property; the settings store is resolved at call
            // time.
            TrackRepository.deleteTrack(Track, Resolver.Resolve<ISettings>());
        }

        internal void closeForecastDialog()
        {
            // The method holds no reference to the view, so hiding depends on whatever receives
            // this message.
            MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.HideContent, UITransition.empty);
        }
    }

    public partial class ShowDeleteDialog : ContentView
    {
        public ShowDeleteDialog()
        {
            InitializeComponent();
        }

        public void InvalidateTextResources()
        {
            // The label is looked up by name on each call, so the markup must keep this name.
            Label computeForecastLabel = this.FindByName<Label>("computeForecastLabel");
            computeForecastLabel.Text = Resolver.Resolve<ILocalize>().GetString("DeleteTrack");
        }
    }
}

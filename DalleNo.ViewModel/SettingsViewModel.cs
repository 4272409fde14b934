/*
 * Backs a settings and saved-tracks menu with a bindable page model. It reads the stored language,
 * unit, premium and track choices once at construction, writes each later choice back through
 * SettingsRepository, and announces it to the rest of the app with MessagingCenter. SettingsPage
 * builds its ICommands over small holder classes that forward to its internal methods, and it
 * subscribes to purchase and track-saved messages. Every public property and method of
 * SettingsPage calls FailInit until the constructor finishes. Most setters raise no
 * PropertyChanged, so the methods that change several values raise the notifications themselves.
 * Track rename and delete pass through popups whose callbacks reach the static helpers at the end,
 * which reload Tracks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleNo.ViewModel
{
    public static partial class SettingsViewModel
    {
        [Microsoft.FSharp.Core.AllowNullLiteral]
        public partial class LocalizableTemperatureUnit
        {
            /// <summary>
            /// Pairs a temperature unit with the localizer that names it, so that a view showing
            /// items by ToString gets a translated label. The two tempUnit predicates compare this
            /// field with the page's selection, and the SelectedLocalizableTemperatureUnit setter
            /// copies it into SelectedTemperatureUnit.
            /// </summary>
            internal global::DalleNo.SharedKernel.TemperatureUnit tempUnit;
            /// <summary>
            /// Queried on every ToString call instead of caching a string, so the label comes from
            /// whatever language the localizer serves at the moment the text is read.
            /// </summary>
            internal global::DalleNo.SharedKernel.Generic.ILocalize localizer;

            /// <summary>
            /// Stores both arguments without checks; a null localizer fails only later, when
            /// ToString calls GetString.
            /// </summary>
            public LocalizableTemperatureUnit(global::DalleNo.SharedKernel.Generic.ILocalize localizer, global::DalleNo.SharedKernel.TemperatureUnit tempUnit)
            {
                this.localizer = localizer;
                this.tempUnit = tempUnit;
            }

            /// <summary>
            /// Chooses a resource key from the unit's union tag and returns the localizer's text
            /// for it. For example, a unit whose Tag is 2 returns GetString("Kelvin").
            /// </summary>
            public override string ToString()
            {
                if (tempUnit.Tag == 0)
                {
                    return this.localizer.GetString("Celsius");
                }
                if (tempUnit.Tag == 1)
                {
                    return this.localizer.GetString("Fahrenheit");
                }
                if (tempUnit.Tag == 2)
                {
                    return this.localizer.GetString("Kelvin");
                }
                // Any tag other than 0, 1 or 2 falls back to the Celsius label instead of
                // throwing.
                return this.localizer.GetString("Celsius");
            }
        }

        /// <summary>
        /// PropertyChanged is an F# event behind an explicit INotifyPropertyChanged implementation,
        /// and raisePropertyChanged passes this page as the sender. Setters that only store a value
        /// raise nothing, so the caller that changes them must raise the matching names.
        /// </summary>
        public class SettingsPage : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Holds the same store as settingsStore, because the constructor assigns both from one
            /// argument. Track loading and AppState construction read from this field.
            /// </summary>
            internal global::DalleNo.SharedKernel.Generic.ISettings settings;
            /// <summary>
            /// Holds a reference back to this page and is set on the first constructor line.
            /// Members reached through self.contents go through CheckThis, which throws if the
            /// reference is null, so this assignment must stay ahead of every use.
            /// </summary>
            internal Microsoft.FSharp.Core.FSharpRef<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage> self;
            /// <summary>
            /// Triggered by raisePropertyChanged; handlers attach through the explicit interface
            /// event, which adds them to Publish.
            /// </summary>
            internal global::Microsoft.FSharp.Control.FSharpEvent<System.ComponentModel.PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged;
            internal global::DalleNo.SharedKernel.Generic.ILocalize localizer;
            internal IUserExperienceLogger uxLogger;
            /// <summary>
            /// Read directly by the constructor and by the predicates, so changing it through the
            /// property also changes which temperature entry they match.
            /// </summary>
            internal global::DalleNo.SharedKernel.Language selectedLanguage;
            /// <summary>
            /// Shares its instance with availableTempUnitsValue, because the constructor assigns
            /// both at once. Replacing an entry by index therefore shows up in
            /// AvailableTemperatureUnits.
            /// </summary>
            internal global::System.Collections.ObjectModel.ObservableCollection<global::DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit> availableTempUnits;
            internal global::DalleNo.SharedKernel.TemperatureUnit selectedTemperatureUnit;
            internal global::DalleNo.SharedKernel.SpeedUnit selectedSpeedUnit;
            internal global::DalleNo.SharedKernel.WindSpeedUnit selectedWindSpeedUnit;
            /// <summary>
            /// Always meant to be one of the availableTempUnits entries. It is written by the
            /// constructor, by the SelectedLocalizableTemperatureUnit setter, and directly by
            /// InvalideTextResources.
            /// </summary>
            internal global::DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit selectedLocalizableTempUnit;
            /// <summary>
            /// False until showMenu opens the menu. Its setter also reports the current screen to
            /// the screen logger.
            /// </summary>
            internal bool isMenuOpen;
            /// <summary>
            /// An immutable F# list that is replaced as a whole by GetTracks and
            /// InvalideTextResources, never edited in place.
            /// </summary>
            internal global::Microsoft.FSharp.Collections.FSharpList<DalleNo.SharedKernel.Track> trackList;
            /// <summary>
            /// Returned by the read-only Settings property.
            /// </summary>
            internal global::DalleNo.SharedKernel.Generic.ISettings settingsStore;
            /// <summary>
            /// Each command field is filled once in the constructor. The public setters can replace
            /// a command, but they raise no PropertyChanged, so a view that is already bound keeps
            /// the old command.
            /// </summary>
            internal global::System.Windows.Input.ICommand openMenuCommandValue;
            internal global::System.Windows.Input.ICommand showInstructionCommandValue;
            internal global::System.Windows.Input.ICommand subscribeCommandValue;
            internal global::System.Windows.Input.ICommand restoreProductsCommandValue;
            internal global::System.Windows.Input.ICommand showSettingsCommandValue;
            internal global::System.Windows.Input.ICommand showSavedTracksCommandValue;
            internal global::System.Windows.Input.ICommand editSavedTrackNameCommandValue;
            internal global::System.Windows.Input.ICommand deleteSavedTrackCommandValue;
            internal global::System.Windows.Input.ICommand openPrivacyPolicyCommandValue;
            /// <summary>
            /// An F# option whose None case is null. It stays empty until getShowInstructionDialog
            /// first creates a dialog.
            /// </summary>
            internal global::Microsoft.FSharp.Core.FSharpOption<global::DalleNo.ViewModel.Dialogs.ShowInstructionDialog> instructionDialogValue;
            /// <summary>
            /// Starts as the inverse of AppState.Premium, and the purchase handler clears it.
            /// </summary>
            internal bool showTurnOffAddButtonValue;
            /// <summary>
            /// ShowSettings and ShowSavedTracks are kept opposite by every method that sets them,
            /// so only one tab is visible.
            /// </summary>
            internal bool showSettingsValue;
            internal bool showSavedTracksValue;
            /// <summary>
            /// Each tab colour is either the highlight hex colour or Transparent, and the
            /// highlighted tab is the one whose Show flag is true.
            /// </summary>
            internal global::Xamarin.Forms.Color settingsTabColorValue;
            internal global::Xamarin.Forms.Color savedTracksTabColorValue;
            /// <summary>
            /// Built once by initializeAppState. The unit setters and the purchase handler then
            /// mutate this same instance.
            /// </summary>
            internal global::DalleNo.ViewModel.AppState appStateValue;
            internal global::System.Collections.Generic.List<DalleNo.SharedKernel.Language> availableLanguagesValue;
            internal global::System.Collections.ObjectModel.ObservableCollection<DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit> availableTempUnitsValue;
            internal global::System.Collections.Generic.List<DalleNo.SharedKernel.SpeedUnit> availableSpeedUnitsValue;
            internal global::System.Collections.Generic.List<DalleNo.SharedKernel.WindSpeedUnit> availableWindSpeedUnitsValue;
            /// <summary>
            /// Stays 0 while the constructor runs and becomes 1 on its last line. Any property read
            /// before that reaches FailInit and throws.
            /// </summary>
            internal int isInitialized;

            /// <summary>
            /// Loads state in dependency order: first the language, then that language's defaults,
            /// then the units, then AppState, which copies the units. After that it builds the
            /// choice lists, loads the tracks, creates the commands and subscribes to messages.
            /// </summary>
            public SettingsPage(global::DalleNo.SharedKernel.Generic.ISettings settings, IUserExperienceLogger uxLogger)
            {
                // Must run before anything that goes through self.contents.
                self = new Microsoft.FSharp.Core.FSharpRef<SettingsPage>(this);
                propertyChanged = new global::Microsoft.FSharp.Control.FSharpEvent<System.ComponentModel.PropertyChangedEventHandler, PropertyChangedEventArgs>();
                // Both fields point to the same settings object.
                this.settings = settingsStore = settings;
                // The localizer comes from the XLabs container instead of a constructor argument,
                // so one must be registered before a page is built.
                localizer = XLabs.Ioc.Resolver.Resolve<global::DalleNo.SharedKernel.Generic.ILocalize>();
                this.uxLogger = uxLogger;
                // The language is read first because the defaults for the units below depend on
                // it.
                selectedLanguage = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getLanguage(settings, "");
                // These defaults for the stored language are handed to each of the three unit
                // getters that follow.
                var defaults = global::DalleNo.ViewModel.SettingsRepository.defaultSettingsFor.Invoke(selectedLanguage);
                selectedSpeedUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getSpeedUnit(settings, defaults);
                selectedTemperatureUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getTemperatureUnit(settings, defaults);
                selectedWindSpeedUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getWindSpeedUnit(settings, defaults);
                // initializeAppState reads selectedSpeedUnit, selectedTemperatureUnit and
                // selectedWindSpeedUnit, so it must come after the three getters above. It touches
                // only fields, because properties would still reach FailInit here.
                appStateValue = initializeAppState();
                // Builds exactly three entries in the order Celsius, Fahrenheit, Kelvin.
                // InvalideTextResources replaces indexes 0, 1 and 2 assuming this order.
                availableTempUnits = availableTempUnitsValue = new ObservableCollection<LocalizableTemperatureUnit>(new[] { DalleNo.SharedKernel.TemperatureUnit.Celsius, DalleNo.SharedKernel.TemperatureUnit.Fahrenheit, DalleNo.SharedKernel.TemperatureUnit.Kelvin }.Select(unit => new LocalizableTemperatureUnit(localizer, unit)));
                // Picks the entry whose unit equals the stored selection. SeqModule.Find throws
                // KeyNotFoundException when nothing matches, so construction fails if the stored
                // unit is not one of the three listed.
                selectedLocalizableTempUnit = Microsoft.FSharp.Collections.SeqModule.Find(new TempUnitMatchPredicate { @this = this }, availableTempUnits);
                availableLanguagesValue = new List<DalleNo.SharedKernel.Language> { DalleNo.SharedKernel.Language.EnglishUK, DalleNo.SharedKernel.Language.EnglishUSA, DalleNo.SharedKernel.Language.Polish, DalleNo.SharedKernel.Language.Spanish, DalleNo.SharedKernel.Language.Deutsch };
                availableSpeedUnitsValue = new List<DalleNo.SharedKernel.SpeedUnit> { DalleNo.SharedKernel.SpeedUnit.Kilometer, DalleNo.SharedKernel.SpeedUnit.Mile };
                availableWindSpeedUnitsValue = new List<DalleNo.SharedKernel.WindSpeedUnit> { DalleNo.SharedKernel.WindSpeedUnit.MeterPerSecond, DalleNo.SharedKernel.WindSpeedUnit.KilometerPerHour, DalleNo.SharedKernel.WindSpeedUnit.MilePerHour };
                // Converts the repository's track sequence to an F# list once. Later refreshes go
                // through GetTracks.
                trackList = Microsoft.FSharp.Collections.SeqModule.ToList(DalleNo.ViewModel.TrackRepository.getTracks(settings));
                // Depends on appStateValue, so it must stay after initializeAppState.
                showTurnOffAddButtonValue = !appStateValue.Premium;
                // The menu opens on the settings tab until showMenu picks one.
                showSettingsValue = true;
                // This highlight colour is the same one that showSettingsCommand,
                // showSavedTracksCommand and showMenu give to the active tab.
                settingsTabColorValue = Xamarin.Forms.Color.FromHex("#ea8543");
                savedTracksTabColorValue = Xamarin.Forms.Color.Transparent;
                // Each holder keeps this page and forwards Invoke to one internal method. No
                // canExecute delegate is given, so the Xamarin Command reports that it can always
                // execute.
                openMenuCommandValue = new Command(new ShowMenuAction { @this = this }.Invoke);
                showInstructionCommandValue = new Command(new ShowInstructionAction { @this = this }.Invoke);
                subscribeCommandValue = new Command(new SubscribeAction { @this = this }.Invoke);
                restoreProductsCommandValue = new Command(new RestoreAction { @this = this }.Invoke);
                showSettingsCommandValue = new Command(new ShowSettingsAction { @this = this }.Invoke);
                showSavedTracksCommandValue = new Command(new ShowSavedTracksAction { @this = this }.Invoke);
                // Command<object> passes the binding's command parameter through.
                // editSavedTrackNameCommand and deleteTrackCommand unbox it to a Track.
                editSavedTrackNameCommandValue = new Command<object>(new EditTrackNameAction { @this = this }.Invoke);
                deleteSavedTrackCommandValue = new Command<object>(new DeleteTrackAction { @this = this }.Invoke);
                // Opens a fixed web address through Device.OpenUri and needs no page reference.
                openPrivacyPolicyCommandValue = new Command(new OpenPrivacyPolicyAction().Invoke);
                // Receives "Purchased" messages whose sender is a SubscriptionPurchasedMessage,
                // and this page is registered as the subscriber.
                MessagingCenter.Subscribe<DalleNo.Subscriptions.SubscriptionPurchasedMessage>(this, "Purchased", new SubscriptionPurchasedHandler { @this = this }.Invoke);
                // Any "TrackSaved" message whose sender is typed as object makes the page reload
                // its tracks from storage.
                MessagingCenter.Subscribe<object>(this, "TrackSaved", new RefreshTracksHandler { @this = this }.Invoke);
                // Setting this last unlocks every guarded member; moving it earlier would let
                // partly built state be read.
                isInitialized = 1;
            }

            /// <summary>
            /// The setter reports the change to the current-screen logger, logging the settings
            /// screen when the menu opens and the map view when it closes, and then raises
            /// IsMenuOpen.
            /// </summary>
            public bool IsMenuOpen
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.isMenuOpen;
                }

                set
                {
                    SettingsPage page = this;
                    if (page.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    page.isMenuOpen = value;
                    if (page.isMenuOpen)
                    {
                        // The screen logger is resolved from the container on each change, not
                        // held by the page.
                        XLabs.Ioc.Resolver.Resolve<ICurrentScreenLogger>().SettingsScreen();
                    }
                    else
                    {
                        XLabs.Ioc.Resolver.Resolve<ICurrentScreenLogger>().MapViewScreen();
                    }
                    page.raisePropertyChanged("IsMenuOpen");
                }
            }

            /// <summary>
            /// The setter stores the unit, saves it, copies it into AppState and then sends
            /// "TemperatureChanged". It raises no PropertyChanged, so
            /// SelectedLocalizableTemperatureUnit does not update from this setter alone.
            /// </summary>
            public global::DalleNo.SharedKernel.TemperatureUnit SelectedTemperatureUnit
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.selectedTemperatureUnit;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.selectedTemperatureUnit = value;
                    global::DalleNo.ViewModel.SettingsRepository.saveTemperatureUnit.Invoke(value);
                    // AppState is updated before the message is sent, so a receiver that reads
                    // this page's AppState already sees the new unit.
                    this.AppState.TempUnit = value;
                    Xamarin.Forms.MessagingCenter.Send<object>(new object(), "TemperatureChanged");
                }
            }

            /// <summary>
            /// Binds to the picker's entry objects instead of raw units. Setting it routes through
            /// SelectedTemperatureUnit, so the save and the broadcast happen in one place.
            /// </summary>
            public global::DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit SelectedLocalizableTemperatureUnit
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.selectedLocalizableTempUnit;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    // A null value is ignored: the previous selection stays and no event is
                    // raised.
                    if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit>(value, (global::DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit)null))
                    {
                        this.selectedLocalizableTempUnit = value;
                        // Uses the property, not the field, so the unit is saved and
                        // "TemperatureChanged" is sent.
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.self.contents).SelectedTemperatureUnit = value.tempUnit;
                        this.raisePropertyChanged("SelectedLocalizableTemperatureUnit");
                    }
                }
            }

            /// <summary>
            /// Follows the same field, save, AppState, broadcast order as the temperature setter
            /// and also raises no PropertyChanged; its message is "SpeedUnitChanged".
            /// </summary>
            public global::DalleNo.SharedKernel.SpeedUnit SelectedSpeedUnit
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.selectedSpeedUnit;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.selectedSpeedUnit = value;
                    global::DalleNo.ViewModel.SettingsRepository.saveSpeedUnit.Invoke(value);
                    this.AppState.SpeedUnit = value;
                    Xamarin.Forms.MessagingCenter.Send<object>(new object(), "SpeedUnitChanged");
                }
            }

            /// <summary>
            /// Follows the same order as the speed setter, with the message "WindSpeedUnitChanged".
            /// </summary>
            public global::DalleNo.SharedKernel.WindSpeedUnit SelectedWindSpeedUnit
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.selectedWindSpeedUnit;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.selectedWindSpeedUnit = value;
                    global::DalleNo.ViewModel.SettingsRepository.saveWindSpeedUnit.Invoke(value);
                    this.AppState.WindSpeedUnit = value;
                    Xamarin.Forms.MessagingCenter.Send<object>(new object(), "WindSpeedUnitChanged");
                }
            }

            /// <summary>
            /// The setter acts only when the new language differs from the current one. It then
            /// saves the language, resets the three stored units to that language's defaults, logs
            /// the old and new language, and sends "LanguageChanged".
            /// </summary>
            public global::DalleNo.SharedKernel.Language SelectedLanguage
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.selectedLanguage;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    // Uses F# generic equality, so assigning the current language again saves,
                    // logs and broadcasts nothing.
                    if (!this.selectedLanguage.Equals(value, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        // Keeps the previous language so the log entry can report both values.
                        global::DalleNo.SharedKernel.Language language = this.selectedLanguage;
                        this.selectedLanguage = value;
                        global::DalleNo.ViewModel.SettingsRepository.saveLanguage.Invoke(value);
                        global::DalleNo.SharedKernel.DefaultSettings defaultSettings = global::DalleNo.ViewModel.SettingsRepository.defaultSettingsFor.Invoke(value);
                        // Only the stored units are overwritten with the new language's defaults.
                        // The selected unit fields and AppState are not touched here.
                        global::DalleNo.ViewModel.SettingsRepository.saveSpeedUnit.Invoke(global::DalleNo.SharedKernel.SpeedUnit.From(defaultSettings.Speed));
                        global::DalleNo.ViewModel.SettingsRepository.saveTemperatureUnit.Invoke(global::DalleNo.SharedKernel.TemperatureUnit.From(defaultSettings.Temperature));
                        global::DalleNo.ViewModel.SettingsRepository.saveWindSpeedUnit.Invoke(global::DalleNo.SharedKernel.WindSpeedUnit.From(defaultSettings.Wind));
                        this.uxLogger.LanguageChanged(language.ToString(), value.ToString());
                        Xamarin.Forms.MessagingCenter.Send<object>(new object(), "LanguageChanged");
                    }
                }
            }

            /// <summary>
            /// Raises the four tab-related names together. Their setters raise nothing, so any code
            /// that sets them must call this or raise them itself.
            /// </summary>
            public void UpdateMenu()
            {
                global::DalleNo.ViewModel.SettingsViewModel.SettingsPage page = this;
                if (page.isInitialized < 1)
                {
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                page.raisePropertyChanged("ShowSettings");
                page.raisePropertyChanged("ShowSavedTracks");
                page.raisePropertyChanged("SettingsTabColor");
                page.raisePropertyChanged("SavedTracksTabColor");
            }

            /// <summary>
            /// Reloads the tracks from this page's settings store into Tracks, then raises
            /// "Tracks", which the Tracks setter does not do.
            /// </summary>
            public void GetTracks()
            {
                if (this.isInitialized < 1)
                {
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.self.contents).Tracks = Microsoft.FSharp.Collections.SeqModule.ToList<DalleNo.SharedKernel.Track>(DalleNo.ViewModel.TrackRepository.getTracks(this.settings));
                this.raisePropertyChanged("Tracks");
            }

            /// <summary>
            /// Refreshes the displayed text after a language change by pushing fresh values through
            /// bindings. The tracks list and the temperature entries are replaced, and the selected
            /// entry is matched again.
            /// </summary>
            public void InvalideTextResources()
            {
                SettingsPage page = this;
                if (page.isInitialized < 1)
                {
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                // Keeps the current list so it can be restored after the empty list is published.
                Microsoft.FSharp.Collections.FSharpList<DalleNo.SharedKernel.Track> tracks = page.Tracks;
                // Publishing an empty list and then a new list with the same tracks means bound
                // views see the list change twice, so they redraw every item with current text.
                page.Tracks = Microsoft.FSharp.Collections.FSharpList<DalleNo.SharedKernel.Track>.Empty;
                page.raisePropertyChanged("Tracks");
                // Mapping with the identity function builds a new list instance holding the same
                // track values.
                page.Tracks = Microsoft.FSharp.Collections.ListModule.Map<DalleNo.SharedKernel.Track, DalleNo.SharedKernel.Track>(new SettingsViewModel.IdentityTrackFunc(), Microsoft.FSharp.Collections.SeqModule.ToList<DalleNo.SharedKernel.Track>(tracks));
                page.raisePropertyChanged("Tracks");
                // Each replacement builds a new entry with the current localizer, and the
                // collection raises a replace notification for that index.
                availableTempUnits[0] =
                    new SettingsViewModel.LocalizableTemperatureUnit(localizer, DalleNo.SharedKernel.TemperatureUnit.Celsius);
                availableTempUnits[1] =
                    new SettingsViewModel.LocalizableTemperatureUnit(localizer, DalleNo.SharedKernel.TemperatureUnit.Fahrenheit);
                availableTempUnits[2] =
                    new SettingsViewModel.LocalizableTemperatureUnit(localizer, DalleNo.SharedKernel.TemperatureUnit.Kelvin);
                // The available units collection must already hold at least three entries. The
                // indexed assignments replace entries and never add them, so a shorter collection
                // throws ArgumentOutOfRangeException.
                // Find throws KeyNotFoundException if no entry matches selectedTemperatureUnit.
                // The field is written directly so that nothing is saved or broadcast while the
                // labels are refreshed.
                this.selectedLocalizableTempUnit = Microsoft.FSharp.Collections.SeqModule.Find<SettingsViewModel.LocalizableTemperatureUnit>(new SettingsViewModel.SelectedTempUnitFinder(this), availableTempUnits);
                // AvailableTemperatureUnits returns the same collection that was changed above, so
                // this notification covers the replaced entries.
                page.raisePropertyChanged("AvailableTemperatureUnits");
                page.raisePropertyChanged("SelectedLocalizableTemperatureUnit");
            }

            /// <summary>
            /// The setter stores the list without raising "Tracks"; GetTracks and
            /// InvalideTextResources raise it themselves.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpList<DalleNo.SharedKernel.Track> Tracks
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.trackList;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.trackList = value;
                }
            }

            /// <summary>
            /// Returns the settings store passed to the constructor.
            /// </summary>
            public global::DalleNo.SharedKernel.Generic.ISettings Settings
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.settingsStore;
                }
            }

            /// <summary>
            /// Bound by the view to open the menu, and runs showMenu.
            /// </summary>
            public global::System.Windows.Input.ICommand OpenMenuCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.openMenuCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.openMenuCommandValue = value;
                }
            }

            /// <summary>
            /// Bound by the view to close the menu and show the instruction dialog through
            /// showInstructionAction.
            /// </summary>
            public global::System.Windows.Input.ICommand ShowInstructionCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showInstructionCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showInstructionCommandValue = value;
                }
            }

            /// <summary>
            /// Runs subscribeCommand, which opens the subscription popup.
            /// </summary>
            public global::System.Windows.Input.ICommand SubscribeCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.subscribeCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.subscribeCommandValue = value;
                }
            }

            /// <summary>
            /// Runs restoreCommand, which shows a spinner and asks billing to restore purchases.
            /// </summary>
            public global::System.Windows.Input.ICommand RestoreProductsCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.restoreProductsCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.restoreProductsCommandValue = value;
                }
            }

            /// <summary>
            /// Switches the menu to the settings tab.
            /// </summary>
            public global::System.Windows.Input.ICommand ShowSettingsCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showSettingsCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showSettingsCommandValue = value;
                }
            }

            /// <summary>
            /// Switches the menu to the saved-tracks tab.
            /// </summary>
            public global::System.Windows.Input.ICommand ShowSavedTracksCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showSavedTracksCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showSavedTracksCommandValue = value;
                }
            }

            /// <summary>
            /// Takes the track to rename as its command parameter.
            /// </summary>
            public global::System.Windows.Input.ICommand EditSavedTrackNameCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.editSavedTrackNameCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.editSavedTrackNameCommandValue = value;
                }
            }

            /// <summary>
            /// Takes the track to delete as its command parameter and asks for confirmation first.
            /// </summary>
            public global::System.Windows.Input.ICommand DeleteSavedTrackCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.deleteSavedTrackCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.deleteSavedTrackCommandValue = value;
                }
            }

            /// <summary>
            /// Opens the privacy policy in the device's browser.
            /// </summary>
            public global::System.Windows.Input.ICommand OpenPrivacyPolicyCommand
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.openPrivacyPolicyCommandValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.openPrivacyPolicyCommandValue = value;
                }
            }

            /// <summary>
            /// Holds the lazily created instruction dialog. Null, the F# None case, means no dialog
            /// has been made yet.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::DalleNo.ViewModel.Dialogs.ShowInstructionDialog> ShowInstructionDialog
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.instructionDialogValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.instructionDialogValue = value;
                }
            }

            /// <summary>
            /// Cleared by the purchase handler, which raises the change notification itself.
            /// </summary>
            public bool ShowTurnOffAddButton
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showTurnOffAddButtonValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showTurnOffAddButtonValue = value;
                }
            }

            /// <summary>
            /// Set together with ShowSavedTracks, always to the opposite value, by
            /// showSettingsCommand, showSavedTracksCommand and showMenu.
            /// </summary>
            public bool ShowSettings
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showSettingsValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showSettingsValue = value;
                }
            }

            public bool ShowSavedTracks
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.showSavedTracksValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.showSavedTracksValue = value;
                }
            }

            /// <summary>
            /// Both tab colours are set only alongside the Show flags; the visible tab gets the
            /// highlight colour and the other gets Transparent.
            /// </summary>
            public global::Xamarin.Forms.Color SettingsTabColor
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.settingsTabColorValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.settingsTabColorValue = value;
                }
            }

            public global::Xamarin.Forms.Color SavedTracksTabColor
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.savedTracksTabColorValue;
                }

                set
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.savedTracksTabColorValue = value;
                }
            }

            /// <summary>
            /// Read-only, but the instance it returns is mutated in place by the unit setters and
            /// the purchase handler.
            /// </summary>
            public global::DalleNo.ViewModel.AppState AppState
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.appStateValue;
                }
            }

            /// <summary>
            /// Returns the page's own list, so a caller that changes it changes the choices every
            /// binding sees.
            /// </summary>
            public global::System.Collections.Generic.List<DalleNo.SharedKernel.Language> AvailableLanguages
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.availableLanguagesValue;
                }
            }

            /// <summary>
            /// Observable, unlike the other choice lists, because InvalideTextResources replaces
            /// its entries at run time.
            /// </summary>
            public global::System.Collections.ObjectModel.ObservableCollection<DalleNo.ViewModel.SettingsViewModel.LocalizableTemperatureUnit> AvailableTemperatureUnits
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.availableTempUnitsValue;
                }
            }

            public global::System.Collections.Generic.List<DalleNo.SharedKernel.SpeedUnit> AvailableSpeedUnits
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.availableSpeedUnitsValue;
                }
            }

            public global::System.Collections.Generic.List<DalleNo.SharedKernel.WindSpeedUnit> AvailableWindSpeedUnits
            {
                get
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    return this.availableWindSpeedUnitsValue;
                }
            }

            /// <summary>
            /// Guarded like the other members, so a view cannot subscribe before the constructor
            /// finishes.
            /// </summary>
            event System.ComponentModel.PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
            {
                add
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.propertyChanged.Publish.AddHandler(value);
                }

                remove
                {
                    if (this.isInitialized < 1)
                    {
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }
                    this.propertyChanged.Publish.RemoveHandler(value);
                }
            }

            /// <summary>
            /// Sends the current page from self.contents as the sender, with the given property
            /// name.
            /// </summary>
            internal void raisePropertyChanged(string s)
            {
                this.propertyChanged.Trigger(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.self.contents), new PropertyChangedEventArgs(s));
            }

            /// <summary>
            /// Builds the shared AppState. The speed, track mode and name come from
            /// SettingsRepository.settings, while the three units are copied from this page's
            /// already-read fields.
            /// </summary>
            internal global::DalleNo.ViewModel.AppState initializeAppState()
            {
                AppState appState = new global::DalleNo.ViewModel.AppState(this.settings);
                // The stored current speed is copied into AppState next to the speed unit.
                double speed = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getSpeed(global::DalleNo.ViewModel.SettingsRepository.settings);
                appState.SpeedUnit = this.selectedSpeedUnit;
                appState.CurrentSpeed = speed;
                DalleNo.SharedKernel.TrackMode trackMode = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getTrackMode(global::DalleNo.ViewModel.SettingsRepository.settings);
                appState.TrackMode = trackMode;
                // Maps the stored track mode by tag: 0 calls ToStep, 1 calls ToBike and 3 calls
                // ToPlane. Tag 2 and any other tag fall through to ToCar.
                if (trackMode.Tag == 0)
                {
                    appState.ToStep();
                }
                else if (trackMode.Tag == 1)
                {
                    appState.ToBike();
                }
                else if (trackMode.Tag == 3)
                {
                    appState.ToPlane();
                }
                else
                {
                    appState.ToCar();
                }
                // The name getter receives a localizer from the container.
                appState.Name = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getName(global::DalleNo.ViewModel.SettingsRepository.settings, XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>());
                appState.TempUnit = this.selectedTemperatureUnit;
                appState.WindSpeedUnit = this.selectedWindSpeedUnit;
                return appState;
            }

            /// <summary>
            /// Selects the settings tab: it sets the flags and colours through the silent setters,
            /// then raises all four names so the view updates.
            /// </summary>
            internal void showSettingsCommand()
            {
                SettingsViewModel.SettingsPage page = this;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSettings = true;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSavedTracks = false;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SettingsTabColor = Xamarin.Forms.Color.FromHex("#ea8543");
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SavedTracksTabColor = Xamarin.Forms.Color.Transparent;
                page.raisePropertyChanged("ShowSettings");
                page.raisePropertyChanged("ShowSavedTracks");
                page.raisePropertyChanged("SettingsTabColor");
                page.raisePropertyChanged("SavedTracksTabColor");
            }

            /// <summary>
            /// Selects the saved-tracks tab, the mirror image of showSettingsCommand.
            /// </summary>
            internal void showSavedTracksCommand()
            {
                SettingsViewModel.SettingsPage page = this;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSettings = false;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSavedTracks = true;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SavedTracksTabColor = Xamarin.Forms.Color.FromHex("#ea8543");
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SettingsTabColor = Xamarin.Forms.Color.Transparent;
                page.raisePropertyChanged("ShowSettings");
                page.raisePropertyChanged("ShowSavedTracks");
                page.raisePropertyChanged("SettingsTabColor");
                page.raisePropertyChanged("SavedTracksTabColor");
            }

            /// <summary>
            /// Returns the cached dialog when there is one; otherwise it creates a dialog, stores
            /// it as Some and returns it, so repeated calls share one instance.
            /// </summary>
            internal global::DalleNo.ViewModel.Dialogs.ShowInstructionDialog getShowInstructionDialog()
            {
                Microsoft.FSharp.Core.FSharpOption<DalleNo.ViewModel.Dialogs.ShowInstructionDialog> fSharpOption = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.self.contents).ShowInstructionDialog;
                DalleNo.ViewModel.Dialogs.ShowInstructionDialog result;
                if (fSharpOption != null)
                {
                    result = fSharpOption.Value;
                }
                else
                {
                    DalleNo.ViewModel.Dialogs.ShowInstructionDialog showInstructionDialog = new DalleNo.ViewModel.Dialogs.ShowInstructionDialog();
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.self.contents).ShowInstructionDialog = Microsoft.FSharp.Core.FSharpOption<DalleNo.ViewModel.Dialogs.ShowInstructionDialog>.Some(showInstructionDialog);
                    result = showInstructionDialog;
                }
                return result;
            }

            /// <summary>
            /// Closes the menu through IsMenuOpen, which logs the map view screen and raises the
            /// change; the notification here is then raised a second time.
            /// </summary>
            internal void hideMenu()
            {
                SettingsPage page = this;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).IsMenuOpen = false;
                page.raisePropertyChanged("IsMenuOpen");
            }

            /// <summary>
            /// The menu is closed before the instruction content is shown, and the display is
            /// logged afterwards.
            /// </summary>
            internal void showInstructionAction()
            {
                SettingsPage page = this;
                page.hideMenu();
                DalleNo.ViewModel.UITransition.showDalleNoContent.Invoke(page.getShowInstructionDialog());
                page.uxLogger.InstructionDisplayed();
            }

            /// <summary>
            /// Logs that the subscription view opened, then pushes an animated SubscribeDialog
            /// popup. The task is awaited through F# async, and StartImmediate begins it on the
            /// calling thread.
            /// </summary>
            internal void subscribeCommand()
            {
                this.uxLogger.SubscriptionViewOpened();
                Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> task = Microsoft.FSharp.Control.FSharpAsync.AwaitTask(Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new DalleNo.ViewModel.Dialogs.SubscribeDialog(), true));
                Microsoft.FSharp.Control.FSharpAsync.StartImmediate(task, null);
            }

            /// <summary>
            /// Shows a spinner with the localized restoring text and then asks in-app billing to
            /// restore purchases. Nothing in this method hides the spinner.
            /// </summary>
            internal void restoreCommand()
            {
                DalleNo.Subscriptions.IInAppBilling iInAppBilling = XLabs.Ioc.Resolver.Resolve<DalleNo.Subscriptions.IInAppBilling>();
                XLabs.Ioc.Resolver.Resolve<ISpinnerService>().ShowSpinner(XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>().GetString("RestoringTransactions"));
                iInAppBilling.Restore();
            }

            /// <summary>
            /// Renames the stored track whose name equals oldName, using this page's settings
            /// store.
            /// </summary>
            internal void renameMeteogram(string oldName, string newName)
            {
                DalleNo.ViewModel.TrackRepository.renameTrackByName(oldName, newName, settings);
            }

            /// <summary>
            /// Reads the current name from the command parameter, then opens an entry popup filled
            /// with that name. The entered text goes to EditTrackNameCallback, which renames the
            /// track and refreshes the list.
            /// </summary>
            internal void editSavedTrackNameCommand(object track)
            {
                // UnboxGeneric throws if the parameter is not a Track.
                DalleNo.SharedKernel.Track savedTrack = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<DalleNo.SharedKernel.Track>(track);
                string oldName;
                if (savedTrack is DalleNo.SharedKernel.Track.RoadTrack)
                {
                    DalleNo.SharedKernel.Track.RoadTrack roadTrack = (DalleNo.SharedKernel.Track.RoadTrack)savedTrack;
                    oldName = roadTrack.Item.name;
                }
                else
                {
                    DalleNo.SharedKernel.Track.PointTrack pointTrack = (DalleNo.SharedKernel.Track.PointTrack)savedTrack;
                    oldName = pointTrack.Item.name;
                }
                DalleNo.SharedKernel.Generic.ILocalize iLocalize = XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>();
                IEntryPopupLoader iEntryPopupLoader = XLabs.Ioc.Resolver.Resolve<IEntryPopupLoader>();
                string header = iLocalize.GetString("EditSavedTrackNameCommandHeaderText");
                // The callback captures the old name, so the rename targets the track as it was
                // named when the popup opened.
                System.Action<string> callback = new System.Action<string>(new SettingsViewModel.EditTrackNameCallback(this, oldName, iLocalize).Invoke);
                iEntryPopupLoader.ShowPopupFilled(header, oldName, callback);
            }

            /// <summary>
            /// Asks for confirmation before deleting. Ok runs ConfirmDeleteAction, which deletes
            /// and reloads, and Cancel only logs the cancellation.
            /// </summary>
            internal void deleteTrackCommand(object track)
            {
                DalleNo.SharedKernel.Track trackToDelete = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<DalleNo.SharedKernel.Track>(track);
                DalleNo.SharedKernel.Generic.ILocalize iLocalize = XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>();
                IEntryPopupLoader iEntryPopupLoader = XLabs.Ioc.Resolver.Resolve<IEntryPopupLoader>();
                string deleteText = iLocalize.GetString("DeleteTrack");
                // Formats the localized text with four spaces on each side. For example, a
                // localized string "Delete?" becomes "    Delete?    ".
                string message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>(new SettingsViewModel.IdentityStringFunc(), new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("    %s    ")).Invoke(deleteText);
                System.Action onOk = new System.Action(new SettingsViewModel.ConfirmDeleteAction(this, trackToDelete).Invoke);
                System.Action onCancel = new System.Action(new SettingsViewModel.CancelDeleteAction(this).Invoke);
                iEntryPopupLoader.ShowOkCancelWithCancelCont(message, onOk, onCancel);
            }

            /// <summary>
            /// Opens the menu on the saved-tracks tab when any track exists, and on the settings
            /// tab otherwise. With three tracks, ShowSavedTracks is true, ShowSettings is false,
            /// and only the saved-tracks tab gets the highlight colour. With none, the reverse
            /// holds.
            /// </summary>
            internal void showMenu()
            {
                SettingsViewModel.SettingsPage page = this;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSavedTracks = (Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).Tracks.Length > 0);
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).ShowSettings = (Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).Tracks.Length <= 0);
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SavedTracksTabColor = ((Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).Tracks.Length > 0) ? Xamarin.Forms.Color.FromHex("#ea8543") : Xamarin.Forms.Color.Transparent);
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).SettingsTabColor = ((Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).Tracks.Length > 0) ? Xamarin.Forms.Color.Transparent : Xamarin.Forms.Color.FromHex("#ea8543"));
                // The flag and colour setters above raise nothing, so UpdateMenu publishes them
                // before the menu opens.
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).UpdateMenu();
                // Opening through the property logs the settings screen and raises IsMenuOpen; the
                // line below raises it once more.
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).IsMenuOpen = true;
                page.raisePropertyChanged("IsMenuOpen");
            }
        }

        /// <summary>
        /// Matches an entry whose unit equals the page's selectedTemperatureUnit field at the
        /// moment Find calls it. The constructor uses it to pick the initial entry.
        /// </summary>
        internal class TempUnitMatchPredicate : Microsoft.FSharp.Core.FSharpFunc<SettingsViewModel.LocalizableTemperatureUnit, bool>
        {
            public SettingsViewModel.SettingsPage @this;

            public override bool Invoke(SettingsViewModel.LocalizableTemperatureUnit x)
            {
                DalleNo.SharedKernel.TemperatureUnit tempUnit = x.tempUnit;
                DalleNo.SharedKernel.TemperatureUnit selectedTemperatureUnit = this.@this.selectedTemperatureUnit;
                return tempUnit.Equals(selectedTemperatureUnit, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Runs when a "Purchased" message arrives. It hides the turn-off button and raises that
        /// change, stores the premium flag as the string "true", and marks the shared AppState as
        /// premium.
        /// </summary>
        internal sealed class SubscriptionPurchasedHandler
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke(DalleNo.Subscriptions.SubscriptionPurchasedMessage obj)
            {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.@this.self.contents).ShowTurnOffAddButton = false;
                this.@this.raisePropertyChanged("ShowTurnOffAddButton");
                global::DalleNo.ViewModel.SettingsRepository.savePremium.Invoke("true");
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.@this.self.contents).AppState.Premium = true;
            }
        }

        /// <summary>
        /// Reloads the page's tracks whenever a "TrackSaved" message arrives.
        /// </summary>
        internal sealed class RefreshTracksHandler
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke(object obj)
            {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(this.@this.self.contents).GetTracks();
            }
        }

        /// <summary>
        /// Backs OpenMenuCommand by forwarding to showMenu.
        /// </summary>
        internal sealed class ShowMenuAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.showMenu();
            }
        }

        /// <summary>
        /// Backs ShowInstructionCommand by forwarding to showInstructionAction.
        /// </summary>
        internal sealed class ShowInstructionAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.showInstructionAction();
            }
        }

        /// <summary>
        /// Backs SubscribeCommand by forwarding to subscribeCommand.
        /// </summary>
        internal sealed class SubscribeAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.subscribeCommand();
            }
        }

        /// <summary>
        /// Backs RestoreProductsCommand by forwarding to restoreCommand.
        /// </summary>
        internal sealed class RestoreAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.restoreCommand();
            }
        }

        /// <summary>
        /// Backs ShowSettingsCommand by forwarding to showSettingsCommand.
        /// </summary>
        internal sealed class ShowSettingsAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.showSettingsCommand();
            }
        }

        /// <summary>
        /// Backs ShowSavedTracksCommand by forwarding to showSavedTracksCommand.
        /// </summary>
        internal sealed class ShowSavedTracksAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke()
            {
                this.@this.showSavedTracksCommand();
            }
        }

        /// <summary>
        /// Backs EditSavedTrackNameCommand and passes the command parameter through unchanged.
        /// </summary>
        internal sealed class EditTrackNameAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke(object obj)
            {
                this.@this.editSavedTrackNameCommand(obj);
            }
        }

        /// <summary>
        /// Backs DeleteSavedTrackCommand and passes the command parameter through unchanged.
        /// </summary>
        internal sealed class DeleteTrackAction
        {
            public SettingsViewModel.SettingsPage @this;

            internal void Invoke(object obj)
            {
                this.@this.deleteTrackCommand(obj);
            }
        }

        /// <summary>
        /// Backs OpenPrivacyPolicyCommand. It holds no page because opening the address needs no
        /// state.
        /// </summary>
        internal sealed class OpenPrivacyPolicyAction
        {
            internal void Invoke()
            {
                Device.OpenUri(new System.Uri("https://privacy.example/policy.html"));
            }
        }

        /// <summary>
        /// Returns each track unchanged, so ListModule.Map builds a new list with the same
        /// elements.
        /// </summary>
        internal class IdentityTrackFunc : Microsoft.FSharp.Core.FSharpFunc<DalleNo.SharedKernel.Track, DalleNo.SharedKernel.Track>
        {
            public override DalleNo.SharedKernel.Track Invoke(DalleNo.SharedKernel.Track x)
            {
                return x;
            }
        }

        internal partial class SelectedTempUnitFinder : Microsoft.FSharp.Core.FSharpFunc<SettingsViewModel.LocalizableTemperatureUnit, bool>
        {
            /// <summary>
            /// The page whose selectedTemperatureUnit field is compared. InvalideTextResources uses
            /// this finder to match the selection against the rebuilt entries.
            /// </summary>
            public SettingsViewModel.SettingsPage @this;

            internal SelectedTempUnitFinder(SettingsViewModel.SettingsPage @this)
            {
                this.@this = @this;
            }

            public override bool Invoke(SettingsViewModel.LocalizableTemperatureUnit x)
            {
                DalleNo.SharedKernel.TemperatureUnit tempUnit = x.tempUnit;
                DalleNo.SharedKernel.TemperatureUnit selectedTemperatureUnit = this.@this.selectedTemperatureUnit;
                return tempUnit.Equals(selectedTemperatureUnit, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        internal sealed partial class EditTrackNameCallback
        {
            /// <summary>
            /// Captures the page, the track's name when the popup opened, and the localizer used
            /// for the success alert.
            /// </summary>
            public SettingsViewModel.SettingsPage @this;

            public string oldName;

            public DalleNo.SharedKernel.Generic.ILocalize localize;

            internal EditTrackNameCallback(SettingsViewModel.SettingsPage @this, string oldName, DalleNo.SharedKernel.Generic.ILocalize localize)
            {
                this.@this = @this;
                this.oldName = oldName;
                this.localize = localize;
            }

            /// <summary>
            /// Receives the text entered in the popup as the new name.
            /// </summary>
            internal void Invoke(string obj)
            {
                SettingsViewModel.ConfirmRenameAndRefresh(this.@this, this.oldName, this.localize, obj);
            }
        }

        /// <summary>
        /// Passes the formatted string through unchanged as the continuation for the print-format
        /// call.
        /// </summary>
        internal class IdentityStringFunc : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            public override string Invoke(string x)
            {
                return global::Microsoft.FSharp.Core.Operators.Identity<string>(x);
            }
        }

        internal sealed partial class ConfirmDeleteAction
        {
            /// <summary>
            /// Captures the track chosen before the confirmation popup, so Ok deletes that track
            /// even if the list is reloaded in between.
            /// </summary>
            public SettingsViewModel.SettingsPage @this;

            public DalleNo.SharedKernel.Track trackToDelete;

            internal ConfirmDeleteAction(SettingsViewModel.SettingsPage @this, DalleNo.SharedKernel.Track trackToDelete)
            {
                this.@this = @this;
                this.trackToDelete = trackToDelete;
            }

            /// <summary>
            /// Passes null for the F# unit argument.
            /// </summary>
            internal void Invoke()
            {
                SettingsViewModel.DeleteTrackAndRefresh(this.@this, this.trackToDelete, null);
            }
        }

        internal sealed partial class CancelDeleteAction
        {
            /// <summary>
            /// Only logs the cancellation, leaving the tracks and the list unchanged.
            /// </summary>
            public SettingsViewModel.SettingsPage @this;

            internal CancelDeleteAction(SettingsViewModel.SettingsPage @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                this.@this.uxLogger.TrackDeletionCanceled();
            }
        }

        /// <summary>
        /// Renames the track, reloads Tracks from storage so the view shows the new name, and then
        /// shows a localized success alert. The alert follows whenever renameMeteogram returns
        /// without throwing.
        /// </summary>
        internal static void ConfirmRenameAndRefresh(SettingsViewModel.SettingsPage @this, string oldName, global::DalleNo.SharedKernel.Generic.ILocalize localize, string name)
        {
            SettingsViewModel.SettingsPage page = @this;
            page.renameMeteogram(oldName, name);
            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).GetTracks();
            XLabs.Ioc.Resolver.Resolve<global::DalleNo.ViewModel.IEntryPopupLoader>().DisplayAlert(localize.GetString("Information"), localize.GetString("EditTrackNameSuccessText"));
        }

        /// <summary>
        /// Deletes the track from the ISettings resolved from the container at call time, logs the
        /// deletion, and then reloads Tracks through GetTracks, which reads the page's own settings
        /// field.
        /// </summary>
        internal static void DeleteTrackAndRefresh(SettingsViewModel.SettingsPage @this, global::DalleNo.SharedKernel.Track track, Microsoft.FSharp.Core.Unit unitValue)
        {
            SettingsViewModel.SettingsPage page = @this;
            DalleNo.ViewModel.TrackRepository.deleteTrack(track, XLabs.Ioc.Resolver.Resolve<global::DalleNo.SharedKernel.Generic.ISettings>());
            page.uxLogger.TrackDeleted();
            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::DalleNo.ViewModel.SettingsViewModel.SettingsPage>(page.self.contents).GetTracks();
        }
    }
}

/*
 * Runs the settings window: a table of child profiles backed by ProfileTableDataSource, a combo
 * that picks which profile starts automatically, a security-question combo fed by
 * SecurityQuestionDataSource, and a dynamic DNS panel. AwakeFromNib wires up the table, fills both
 * combos and loads the tooltip resource for the first tab. Adding or removing a profile reloads
 * the table and rebuilds the start-account combo. Choosing the start settings tab also rebuilds
 * that combo if the profile list is still marked dirty. doneAction writes the start choice into
 * the profile manager, saves it, passes on the dynamic DNS flag and closes the window.
 */
using System;
using System.Collections.Generic;
using teldavik.dns.Profile;
using Foundation;
using AppKit;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;

namespace SydaDor.Views
{
	public partial class SettingsController : NSWindowController, INSTabViewDelegate
	{
		/// <summary>
		/// Holds the most recently constructed controller. getInstance returns it, and returns null
		/// before any constructor has run.
		/// </summary>
		protected static SettingsController _settingsController;
		protected ProfileTableDataSource DataSource;
		protected ConfigurationModel _configurationModel;
		protected ProfileModel _profileModel;
		/// <summary>
		/// Add and remove set this to true, and refreshLoginAccountComboDataSource sets it back to
		/// false. It therefore stays true only when that refresh was skipped because the combo
		/// outlet was missing.
		/// </summary>
		protected bool _profileListDirty = false;
		protected AppController _appController = null;
		/// <summary>
		/// Holds the plain-language resource text that the easy-language button opens. setupTooltip
		/// replaces it whenever a tab is selected.
		/// </summary>
		protected string ressourceForEasyLanguage = "";

		#region Constructors

		// Called when created from unmanaged code
		public SettingsController(IntPtr handle) : base(handle)
		{
			_settingsController = this;
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SettingsController(NSCoder coder) : base(coder)
		{
			_settingsController = this;
		}
		// Call to load from the XIB/NIB file
		public SettingsController() : base("Settings")
		{
			_settingsController = this;
		}
		public static SettingsController getInstance(){
			return _settingsController;
		}

		[Export("tabView:didSelectTabViewItem:")]
		public void DidSelect(NSTabView tabView, NSTabViewItem item){
			// The tab identifier becomes the suffix of the resource key, so identifier 2 gives the
			// key tooltip.Settings.2.
			setupTooltip(item.Identifier.ToString());
			// Rebuilds the start-account combo only when this tab is chosen and the profile list
			// has changed since the last rebuild.
			if (item.Label == "Start Einstellungen" && _profileListDirty) {
				refreshLoginAccountComboDataSource();
			}
		}

		protected void refreshSecurityQuestionComboDataSource ()
		{
			if (securityQuestion != null) {
				securityQuestion.UsesDataSource = true;
				securityQuestion.DataSource = new SecurityQuestionDataSource ();
				securityQuestion.SelectItem(_appController.profileManager.questionIndex);
				if(ownQuestion!=null){
					// Question index 0 stands for the parent's own question, so the free-text
					// field is shown only for that index.
					ownQuestion.Hidden = ( _appController.profileManager.questionIndex != 0 );
				}
			}
		}
		protected void refreshLoginAccountComboDataSource ()
		{
			if(loginAccountCombo != null)
			{
				ProfileManager profileManager = ProfileManager.getInstance();
				loginAccountCombo.UsesDataSource = true;
				// A new data source is built on every call so the combo lists the current
				// profiles.
				loginAccountCombo.DataSource = new Login.ProfilesDataSource(profileManager);
				// In child mode the combo is enabled and shows the saved start profile. In parent
				// mode it is disabled, reset to the first row, and the parent radio button is
				// switched on.
				if (btnStartAsChild.State == NSCellStateValue.On) {
					loginAccountCombo.Enabled = true;
					loginAccountCombo.SelectItem (profileManager.StartAsChildIndex);
					btnStartAsChild.State = NSCellStateValue.On;
				} else {
					loginAccountCombo.Enabled = false;
					loginAccountCombo.SelectItem (0);
					btnStartAsParent.State = NSCellStateValue.On;
				}
				_profileListDirty = false;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			_profileListDirty = false;
			// Sets the tab key order so that focus moves from the profile list to the add button.
			if (scrollViewProfiles != null && btnAddChild != null) {
				scrollViewProfiles.NextKeyView = btnAddChild;
			}
			// The data source must exist before reloadData runs, because reloadData calls
			// InformRowSelected on it.
			DataSource = new ProfileTableDataSource(this);
			ProfileTableView.DataSource = DataSource;
			ProfileTableView.Delegate = new ProfileTableDelegate(DataSource);
			// Selects row 0 and passes that row to the data source.
			reloadData(false, true, 0);
			ProfileManager profileManager = ProfileManager.getInstance();
			// Assigned through the property rather than the field so that key-value observers see
			// the change.
			ConfigurationModel = new ConfigurationModel(profileManager);
			refreshLoginAccountComboDataSource();
			refreshSecurityQuestionComboDataSource();
			securityQuestion.ItemHeight = 25;
			// The panel's visibility starts from the profile manager's saved UseDynDns value.
			ShowDynDns( profileManager.UseDynDns );
			setupTooltip("0");
		}

		protected void setupTooltip(string id){
			if (easyLanguage != null) {
				// The key is built from the tab identifier, for example tooltip.Settings.0. Only
				// the easy-language text changes per tab; the tooltip itself is always
				// tooltip.standard.
				ressourceForEasyLanguage = AppController.getInstance ().getRessString ("tooltip.Settings." + id);
				easyLanguage.ToolTip = AppController.getInstance ().getRessString ("tooltip.standard");
			}
		}

		public void reloadData( bool retainSelection = true, bool forEditing = false, int rowToSelect = -1 )
		{
			nint selectedRow = 0;
			if ( retainSelection ) {
				// The index is read before ReloadData so the same row index can be selected again
				// afterwards. It is -1 when no row was selected.
				selectedRow = ProfileTableView.SelectedRow;
			}
			ProfileTableView.ReloadData ();
			// When both retainSelection and forEditing are false, row 0 is selected because
			// selectedRow keeps its starting value.
			if ( forEditing ) {
				ProfileTableView.SelectRow (rowToSelect, false);
				DataSource.InformRowSelected (rowToSelect);
			} else {
				ProfileTableView.SelectRow (selectedRow, false);
			}
		}

		// shared access to the document
		[Export("ConfigurationModel")]
		public ConfigurationModel ConfigurationModel
		{
			get {
				return _configurationModel;
			}
			set {
				// WillChangeValue and DidChangeValue bracket the assignment so that key-value
				// observers are notified.
				WillChangeValue("ConfigurationModel");
				_configurationModel = value;
				DidChangeValue("ConfigurationModel");
			}
		}

		[Export("ProfileModel")]
		public ProfileModel ProfileModel
		{
			get {
				return _profileModel;
			}
			set {
				WillChangeValue("ProfileModel");
				_profileModel = value;
				DidChangeValue("ProfileModel");
			}
		}

		#endregion
		protected void ShowDynDns(bool enabled) {
			DynDnsView.Hidden = !enabled;
		}

		//strongly typed window accessor
		public new NSWindow Window
		{
			get {
				return base.Window;
			}
		}

		public AppController appController {
			set{ _appController = value; }
		}

		partial void addAction (NSObject sender)
		{
			ProfileManager profileManager = ProfileManager.getInstance ();
			// The count is taken before adding. With 2 existing profiles, row 2 is selected
			// afterwards.
			int newRow = profileManager.ProfileCount;
			profileManager.addProfile (
				AppResources.default_name_children_account, 
				"",
				Profile.AgeDefinition.Undefined,
				"");
			reloadData (false, true, newRow);
			_profileListDirty = true;
			refreshLoginAccountComboDataSource();
		}

		partial void autoLoginAction (Foundation.NSObject sender)
		{
			// Keeps the combo enabled only while the child start option is on.
			loginAccountCombo.Enabled = (btnStartAsChild.State == NSCellStateValue.On);
			if (btnAutostart.State == NSCellStateValue.Off) {
				MacOSSpecific.ShowNoAutostartWarning (Window, AppResources.teldavik_dns, AppResources.autostart_warning_mac_only);
			}
		}

		partial void doneAction (Foundation.NSObject sender)
		{
			// Making the button first responder ends any text edit in progress, so its value is
			// committed before anything is saved.
			Window.MakeFirstResponder (doneBtn);
			ProfileManager profileManager = ProfileManager.getInstance ();
			if (btnStartAsChild.State == NSCellStateValue.On) {
				// SelectedIndex is -1 when nothing is selected, and in that case profile 0 is
				// stored instead.
				if (loginAccountCombo.SelectedIndex >= 0) {
					profileManager.StartAsChildIndex = (short) loginAccountCombo.SelectedIndex;
				} else {
					profileManager.StartAsChildIndex = 0;
				}
			} else {
				// A parent start stores index -1 together with StartAsChild set to false.
				profileManager.StartAsChild = false;
				profileManager.StartAsChildIndex = -1;
			}
			profileManager.save_serialized("_default_");
			// Passes the UseDynDns value held by the profile manager, read after saving.
			_appController.triggerDynDnsChange (profileManager.UseDynDns);
			Window.Close ();

		}
		partial void easyLanguageAction (Foundation.NSObject sender)
		{
			_appController.openEasyLanguageDialog ( ressourceForEasyLanguage );
		}

		partial void linkDatapolicy (Foundation.NSObject sender)
		{
			try{
				// Opens the link through the system. Any exception is caught and ignored, so a
				// failure leaves the window unchanged.
				System.Diagnostics.Process.Start(AppResources.link_dataprivacy);
			}catch(Exception){
			}
		}

		partial void linkFaq (Foundation.NSObject sender)
		{
			try{
				System.Diagnostics.Process.Start(AppResources.link_faq);
			}catch(Exception){
			}
		}

		partial void linkUsage (Foundation.NSObject sender)
		{
			try{
				System.Diagnostics.Process.Start(AppResources.link_license);
			}catch(Exception){
			}
		}

		partial void removeAction (Foundation.NSObject sender)
		{
			ProfileManager pm = ProfileManager.getInstance ();
			nint selectedRow = ProfileTableView.SelectedRow;
			// The row is captured before the sheet opens. A value of -1 means no row is selected,
			// and then no alert is shown.
			int row = (int) selectedRow;
			if (row >= 0) {
				NSAlert alert = new NSAlert ();
				alert.MessageText = AppResources.remove_child_message;
				alert.AlertStyle = NSAlertStyle.Critical;
				alert.InformativeText = AppResources.remove_child_info;
				alert.AddButton (AppResources.button_yes);
				alert.AddButton (AppResources.button_cancel);
				// The sheet does not block. The callback runs later, once the user has answered.
				alert.BeginSheetForResponse (Window, (result) => {
					// 1000 is returned for the first added button, so only the Yes button removes
					// the profile.
					if (result == 1000) {
						// The table and the combo are refreshed only when removeProfile reports
						// success. Row 0 is then selected.
						if ( pm.removeProfile(row) ) {
							reloadData (false, true, 0);
							_profileListDirty = true;
							refreshLoginAccountComboDataSource();
						} 
					}
				});
			}
		}

		partial void selectQuestion (Foundation.NSObject sender)
		{
			nint idx = securityQuestion.SelectedIndex;
			// Index 0 is the own-question entry, so the free-text field appears only for it. The
			// chosen index goes straight into the profile manager.
			ownQuestion.Hidden = (idx != 0);
			_appController.profileManager.questionIndex = (int)idx;
		}

		partial void selectStartChild (Foundation.NSObject sender)
		{
		}

		partial void useDynDNSAction (Foundation.NSObject sender)
		{
			// Only shows or hides the panel. The stored dynamic DNS flag is not changed here.
			if (useDynDNS.State == NSCellStateValue.On) {
				ShowDynDns (true);
			} else {
				ShowDynDns (false);
			}
		}
	}

	/// <summary>
	/// Combo box data source over the profile manager's list of security questions. The list is
	/// taken once, when the data source is constructed.
	/// </summary>
	public class SecurityQuestionDataSource : NSComboBoxDataSource
	{
		private readonly List<string> _source;

		public SecurityQuestionDataSource()
		{
			_source = ProfileManager.getInstance ().SecurityQuestions;
		 }

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside the list.
		/// </summary>
		public string getEntryByIndex(int i){
			return _source [i];
		}
		public override string CompletedString(NSComboBox comboBox, string uncompletedString)
		{
			// Returns the first entry that starts with the typed text, ignoring case, or null when
			// no entry matches.
			return _source.Find(n => n.StartsWith(uncompletedString, StringComparison.InvariantCultureIgnoreCase));
		}

		public override nint IndexOfItem(NSComboBox comboBox, string value)
		{
			// Returns -1 when no entry matches, with case ignored.
			return _source.FindIndex(n => n.Equals(value, StringComparison.InvariantCultureIgnoreCase));
		}

		public override nint ItemCount(NSComboBox comboBox)
		{
			return _source.Count;
		}

		public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
		{
			// A negative index gives null instead of throwing.
			if (index >= 0)
				return NSObject.FromObject(_source[(int) index]);

			return null;
		}
	}
}

/*
 * Feeds the profile table from the ProfileManager's profile list and turns a selected row into a
 * ProfileModel for the settings controller to edit.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using teldavik.dns;
using teldavik.dns.Profile;
using teldavik.dns.Utils;
using SydaDor.DataModel;
using SydaDor.Views;

namespace SydaDor.Profiles
{
	public class ProfileTableDataSource : NSTableViewDataSource
	{
		public List<Profile> Profiles;
		private SettingsController _settingsController;

		public ProfileTableDataSource (SettingsController settingsController)
		{
			this._settingsController = settingsController;

			this.Profiles = ProfileManager.getInstance ().ProfilesList;
		}

		public void InformRowSelected(nint row)
		{
			// row must be a valid index into Profiles, otherwise the list indexer throws.
			var profile = this.Profiles [(int)row];
			_settingsController.ProfileModel = new ProfileModel(profile);
		}

		public override nint GetRowCount (NSTableView tableView)
		{
			return this.Profiles.Count;
		}
	}
}

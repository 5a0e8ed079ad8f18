/*
 * Builds and reuses the cell views of the profile table, each showing a user icon and the
 * profile's login. It also forwards row selection to the data source so the settings pane can edit
 * that profile. Type-to-select searches the logins in the data source's list.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using teldavik.dns;
using teldavik.dns.Profile;
using teldavik.dns.Utils;

namespace SydaDor.Profiles
{
	public class ProfileTableDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "ProfileCell";

		private ProfileTableDataSource DataSource;

		public ProfileTableDelegate (ProfileTableDataSource datasource) {
			this.DataSource = datasource;
		}

		/// <summary>
		/// Called only for newly created cells; it adds the text field to the cell and makes it a
		/// plain label that cannot be edited or selected.
		/// </summary>
		private void ConfigureTextField (NSTableCellView view, nint row)
		{
			view.TextField.AutoresizingMask = NSViewResizingMask.WidthSizable;
			view.AddSubview (view.TextField);
			view.TextField.BackgroundColor = NSColor.Clear;
			view.TextField.Bordered = false;
			view.TextField.Selectable = false;
			view.TextField.Editable = false;
			view.TextField.EditingEnded += (object sender, EventArgs e) => {
				switch (view.Identifier)
				{
					case "Login":
						this.DataSource.Profiles[(int)view.TextField.Tag].login = view.TextField.StringValue;
						break;
				}
			};

			view.TextField.Tag = row;
		}

		[Export ("tableView:viewForTableColumn:row:")]
		public NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			var identifier = "pro_col_1";
			// Every column uses one reuse identifier. When no reusable view exists, a cell is
			// built with a 16x16 icon at the left and a 400-wide text field starting at x 20.
			var cellView = (NSTableCellView)tableView.MakeView (identifier, this);
			if (cellView == null) {
				cellView = new NSTableCellView ();
				cellView.Identifier = identifier;
				cellView.ImageView = new NSImageView (new CGRect (0, 0, 16, 16));
				cellView.AddSubview (cellView.ImageView);
				cellView.TextField = new NSTextField (new CGRect (20, 0, 400, 16));
				ConfigureTextField (cellView, row);
			}
			cellView.ImageView.Image = NSImage.ImageNamed ("user.png");
			cellView.TextField.StringValue = this.DataSource.Profiles [(int)row].login;
			// The tag is reset on every call because a reused cell may still carry the row it
			// showed before.
			cellView.TextField.Tag = row;
			return cellView;
		}

		public override bool ShouldSelectRow (NSTableView tableView, nint row)
		{
			// The selection is reported before it takes place and is never refused.
			DataSource.InformRowSelected (row);
			return true;
		}

		public override nint GetNextTypeSelectMatch (NSTableView tableView, nint startRow, nint endRow, String searchString)
		{
			nint i = 0;
			// Scans the whole list, ignoring startRow and endRow, and returns the first login that
			// contains the search text, case-sensitively. With logins anna and ben, "en" gives 1;
			// when nothing matches, the result is -1 (no row).
			foreach (var profil in this.DataSource.Profiles)
			{
				if (profil.login.Contains(searchString))
				{
					return i;
				}
				i++;
			}

			return -1;
		}

		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			// Lets the user drag columns into any order.
			return true;
		}
	}
}

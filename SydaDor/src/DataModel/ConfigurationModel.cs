/*
 * Exposes the ProfileManager's global settings to Cocoa bindings: admin password, security
 * question and answer, IPv6 use, autostart, child-profile startup and dynamic DNS login, password,
 * domain and interval. Every property reads straight from the manager and writes to it between
 * WillChangeValue and DidChangeValue, so no state is kept here. Autostart reads the system
 * login-item state instead of the manager. The index properties translate between popup positions
 * and the stored values.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using teldavik.dns;
using SydaDor.Views;
using teldavik.dns.Utils;

namespace SydaDor.DataModel
{
	[Register ("ConfigurationModel")]
	public class ConfigurationModel : NSObject
	{
		private ProfileManager _profileManager;

		/// <summary>
		/// Every read and write goes to this manager, so it must be non-null before any binding
		/// touches the model.
		/// </summary>
		public ConfigurationModel(ProfileManager profileManager)
		{
			this._profileManager = profileManager;
		}

		[Export("AdminPassword")]
		public string AdminPassword
		{
			get 
			{ 
				return this._profileManager.adminPassword;
			}
			set 
			{
				this.WillChangeValue ("AdminPassword");
				this._profileManager.adminPassword = value;
				this.DidChangeValue ("AdminPassword");
			}
		}

		[Export("QuestionIndex")]
		public Int16 questionIndex
		{
			get
			{
				return (Int16)this._profileManager.questionIndex;
			}
			set
			{
				this.WillChangeValue ("QuestionIndex");
				this._profileManager.questionIndex = value;
				this.DidChangeValue ("QuestionIndex");
			}
		}

		[Export("OwnQuestion")]
		public String ownQuestion
		{
			get
			{
				return this._profileManager.ownQuestion;
			}
			set
			{
				this.WillChangeValue ("OwnQuestion");
				this._profileManager.ownQuestion = value;
				this.DidChangeValue ("OwnQuestion");
			}
		}

		[Export("Answer")]
		public String answer
		{
			get
			{
				return this._profileManager.answer;
			}
			set
			{
				this.WillChangeValue ("Answer");
				this._profileManager.answer = value;
				this.DidChangeValue ("Answer");
			}
		}

		[Export("useIPV6")]
		public bool useIPV6
		{
			get
			{
				return this._profileManager.useIPv6;
			}
			set
			{
				this.WillChangeValue ("useIPV6");
				this._profileManager.useIPv6 = value;
				this.DidChangeValue ("useIPV6");
			}
		}

		[Export("Autostart")]
		public bool Autostart {
			get {
				// The getter asks the system for the login item rather than reading the manager's
				// Autostart flag.
				return MacOSSpecific.HasStartAtLogin (NSBundle.MainBundle);
			}
			set {
				this.WillChangeValue ("Autostart");
				// Registration is for the current user only; the manager's flag is updated only
				// when StartAtLogin returns true.
				if (MacOSSpecific.StartAtLogin (NSBundle.MainBundle, value, MacOSSpecific.TContextMode.cmCurrentUser))
				{
					this._profileManager.Autostart = value;
				}
				this.DidChangeValue ("Autostart");
			}
		}

		[Export("StartAsChild")]
		public Int16 StartAsChild
		{
			get
			{
				// The Boolean flag is exposed as 0 or 1 for a binding that expects a number; on
				// write only 1 means true, so 2 or -1 clear the flag.
				return (Int16)(this._profileManager.StartAsChild ? 1 : 0);
			}
			set
			{
				this.WillChangeValue ("StartAsChild");
				this._profileManager.StartAsChild = value == 1;
				this.DidChangeValue ("StartAsChild");
			}
		}

		[Export("StartAsChildIndex")]
		public Int16 StartAsChildIndex
		{
			get
			{
				// Same flag and the same 0/1 mapping as StartAsChild, under a second key so
				// another control can bind to it.
				return (Int16)(this._profileManager.StartAsChild ? 1 : 0);
			}
			set
			{
				this.WillChangeValue ("StartAsChildIndex");
				this._profileManager.StartAsChild = value == 1;
				this.DidChangeValue ("StartAsChildIndex");
			}
		}

		[Export("UseDynDns")]
		public Boolean UseDynDns
		{
			get 
			{ 
				return this._profileManager.UseDynDns;
			}
			set 
			{
				this.WillChangeValue ("UseDynDns");
				this._profileManager.UseDynDns = value;
				this.DidChangeValue ("UseDynDns");
			}
		}

		[Export("DynDnsLogin")]
		public String DynDnsLogin
		{
			get 
			{ 
				return this._profileManager.DynDnsLogin;
			}
			set 
			{
				this.WillChangeValue ("DynDnsLogin");
				this._profileManager.DynDnsLogin = value;
				this.DidChangeValue ("DynDnsLogin");
			}
		}

		[Export("DynDnsPassword")]
		public String DynDnsPassword
		{
			get 
			{ 
				return this._profileManager.DynDnsPassword;
			}
			set 
			{
				this.WillChangeValue ("DynDnsPassword");
				this._profileManager.DynDnsPassword = value;
				this.DidChangeValue ("DynDnsPassword");
			}
		}

		[Export("DynDnsDomain")]
		public String DynDnsDomain
		{
			get 
			{ 
				return this._profileManager.DynDnsDomain;
			}
			set 
			{
				this.WillChangeValue ("DynDnsDomain");
				this._profileManager.DynDnsDomain = value;
				this.DidChangeValue ("DynDnsDomain");
			}
		}

		[Export("DynDnsInterval")]
		public Int32 DynDnsInterval
		{
			get
			{
				return this._profileManager.DynDnsInterval;
			}
			set
			{
				this.WillChangeValue ("DynDnsInterval");
				// Stored exactly as given; DynDnsIntervalIndex converts popup positions to these
				// values.
				this._profileManager.DynDnsInterval = value;
				this.DidChangeValue ("DynDnsInterval");
			}
		}

		[Export("DynDnsIntervalIndex")]
		public Int32 DynDnsIntervalIndex {
			get 
			{ 
				// Maps stored intervals to popup positions: 60→0, 120→1, 300→2, 720→3, 1440→4,
				// 5→5, 15→6. Any other stored value, such as 30, reads as position 1.
				switch (this.DynDnsInterval) {
				case 60:
					return 0;
				case 120:
					return 1;
				case 300:
					return 2;
				case 720:
					return 3;
				case 1440:
					return 4;
				case 5:
					return 5;
				case 15:
					return 6;
				}
				return 1;
			}
			set 
			{
				this.WillChangeValue ("DynDnsIntervalIndex");
				// Writes go through the DynDnsInterval property, so its change notifications fire
				// nested inside these. An unknown index such as 9 stores 120.
				switch (value) {
				case 0:
					this.DynDnsInterval = 60;
					break;
				case 1:
					this.DynDnsInterval = 120;
					break;
				case 2:
					this.DynDnsInterval = 300;
					break;
				case 3:
					this.DynDnsInterval = 720;
					break;
				case 4:
					this.DynDnsInterval = 1440;
					break;
				case 5:
					this.DynDnsInterval = 5;
					break;
				case 6:
					this.DynDnsInterval = 15;
					break;
				default:
					this.DynDnsInterval = 120;
					break;
				}
				this.DidChangeValue ("DynDnsIntervalIndex");
			}
		}
	}
}

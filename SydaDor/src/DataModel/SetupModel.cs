/*
 * Collects the answers of the first-run setup in local fields until createInitialProfilFromSetup
 * hands them to the ProfileManager in one call. The bound properties only store their value,
 * except Autostart, which also changes the login item at once. Age and AgeIndex share one field,
 * in the same way as the profile model.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using teldavik.dns;
using teldavik.dns.Utils;

namespace SydaDor.DataModel
{
	[Register ("SetupModel")]
	public class SetupModel : NSObject
	{
		protected ProfileManager _profileManager;
		protected string _adminPassword;
		protected string _adminPasswordConfirm;
		protected Boolean _autostart;
		protected Boolean _startIntoChildProfile;
		protected Profile.AgeDefinition _age;
		protected int _questionIndex;
		protected string _ownQuestion;
		protected string _answer;

		/// <summary>
		/// Defaults before the user chooses are no autostart, start into the child profile and age
		/// FromYear12. The password, own question and answer stay null and the question index stays 0
		/// until they are bound.
		/// </summary>
		public SetupModel(ProfileManager profileManager)
		{
			this._profileManager = profileManager;
			this._autostart = false;
			this._startIntoChildProfile = true;
			this._age = Profile.AgeDefinition.FromYear12;
		}

		/// <summary>
		/// Must run after the bindings have filled the fields; only AdminPassword is passed on, not
		/// AdminPasswordConfirm.
		/// </summary>
		public void createInitialProfilFromSetup(teldavik.dns.Config.DnsConfigManager dnsConfigManager)
		{
			this._profileManager.createInitialProfilFromSetup (dnsConfigManager, this._adminPassword, this._age, this._autostart, this._startIntoChildProfile, this._questionIndex, this._ownQuestion, this._answer, "");
		}

		[Export("AdminPassword")]
		public string AdminPassword
		{
			get 
			{ 
				return this._adminPassword;
			}
			set 
			{
				this.WillChangeValue ("AdminPassword");
				this._adminPassword = value;
				this.DidChangeValue ("AdminPassword");
			}
		}

		[Export("AdminPasswordConfirm")]
		public string AdminPasswordConfirm
		{
			get 
			{ 
				return this._adminPasswordConfirm;
			}
			set 
			{
				this.WillChangeValue ("AdminPasswordConfirm");
				this._adminPasswordConfirm = value;
				this.DidChangeValue ("AdminPasswordConfirm");
			}
		}

		[Export("Autostart")]
		public bool Autostart
		{
			get 
			{ 
				return this._autostart;
			}
			set 
			{
				this.WillChangeValue ("Autostart");
				this._autostart = value;
				// The login item is changed for all users as soon as the value changes, before
				// setup finishes. The result of StartAtLogin is ignored, so _autostart keeps the
				// requested value either way.
				MacOSSpecific.StartAtLogin (NSBundle.MainBundle, value, MacOSSpecific.TContextMode.cmAllUsers);
				this.DidChangeValue ("Autostart");
			}
		}

		[Export("StartAsChild")]
		public bool StartAsChild
		{
			get 
			{ 
				return this._startIntoChildProfile;
			}
			set 
			{
				this.WillChangeValue ("StartAsChild");
				this._startIntoChildProfile = value;
				this.DidChangeValue ("StartAsChild");
			}
		}

		[Export("Age")]
		public string age
		{
			get 
			{ 
				return this._age.ToString();
			}
			set 
			{
				this.WillChangeValue ("Age");
				// Enum.Parse throws on text that is not an AgeDefinition name or number, and _age
				// then keeps its old value.
				this._age = (Profile.AgeDefinition) Enum.Parse (typeof (Profile.AgeDefinition), value);
				this.DidChangeValue ("Age");
			}
		}

		[Export("QuestionIndex")]
		public int questionIndex
		{
			get
			{
				return this._questionIndex;
			}
			set
			{
				this.WillChangeValue ("QuestionIndex");
				this._questionIndex = value;
				this.DidChangeValue ("QuestionIndex");
			}
		}

		[Export("OwnQuestion")]
		public String ownQuestion
		{
			get
			{
				return this._ownQuestion;
			}
			set
			{
				this.WillChangeValue ("OwnQuestion");
				this._ownQuestion = value;
				this.DidChangeValue ("OwnQuestion");
			}
		}

		[Export("Answer")]
		public String answer
		{
			get
			{
				return this._answer;
			}
			set
			{
				this.WillChangeValue ("Answer");
				this._answer = value;
				this.DidChangeValue ("Answer");
			}
		}

		[Export("AgeIndex")]
		public Int32 ageIndex
		{
			get 
			{ 
				// Positions are FromYear0 0, FromYear6 1, FromYear12 2, FromYear16 3, so the default
				// FromYear12 shows as 2.
				switch (this._age) {
				case Profile.AgeDefinition.FromYear0:
					return 0;
				case Profile.AgeDefinition.FromYear6:
					return 1;
				case Profile.AgeDefinition.FromYear12:
					return 2;
				case Profile.AgeDefinition.FromYear16:
					return 3;
				}
				return 1;
			}
			set 
			{
				this.WillChangeValue ("AgeIndex");
				// An index outside 0 to 3 falls back to FromYear6.
				switch (value) {
				case 0:
					this._age = Profile.AgeDefinition.FromYear0;
					break;
				case 1:
					this._age = Profile.AgeDefinition.FromYear6;
					break;
				case 2:
					this._age = Profile.AgeDefinition.FromYear12;
					break;
				case 3:
					this._age = Profile.AgeDefinition.FromYear16;
					break;
				default:
					this._age = Profile.AgeDefinition.FromYear6;
					break;
				}
				this.DidChangeValue ("AgeIndex");
			}
		}
	}
}

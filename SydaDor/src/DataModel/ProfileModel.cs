/*
 * Wraps one Profile so Cocoa key-value bindings can edit its login, domain account, password and
 * age directly. Each setter writes into the wrapped profile between WillChangeValue and
 * DidChangeValue on its exported key, and nothing is buffered here. Age and AgeIndex are two views
 * of the same age field.
 */
using System;
using teldavik.dns.Profile;
using Foundation;
using AppKit;
using teldavik.dns;
using SydaDor.Views;

namespace SydaDor.DataModel
{
	[Register ("ProfileModel")]
	public class ProfileModel : NSObject
	{
		private Profile _innerProfile = null;

		public ProfileModel(Profile profile)
		{
			this._innerProfile = profile;
		}

		[Export("Login")]
		public string login
		{
			get 
			{ 
				return this._innerProfile.login;
			}
			set 
			{
				this.WillChangeValue ("Login");
				this._innerProfile.login = value;
				this.DidChangeValue ("Login");
				// After a login change, the settings controller is asked to reload, but only when
				// an instance exists; the null-conditional skips the call otherwise.
				SettingsController.getInstance()?.reloadData(true,false,-1);
			}
		}

		[Export("DomainAccount")]
		public string DomainAccount
		{
			get 
			{ 
				return this._innerProfile.domainAccount;
			}
			set 
			{
				this.WillChangeValue ("DomainAccount");
				this._innerProfile.domainAccount = value;
				this.DidChangeValue ("DomainAccount");
			}
		}

		[Export("Password")]
		public string password
		{
			get 
			{ 
				return this._innerProfile.password;
			}
			set 
			{
				this.WillChangeValue ("Password");
				this._innerProfile.password = value;
				this.DidChangeValue ("Password");
			}
		}

		[Export("Age")]
		public string age
		{
			get 
			{ 
				return this._innerProfile.age.ToString();
			}
			set 
			{
				this.WillChangeValue ("Age");

				// Enum.Parse accepts only a member name or number of AgeDefinition, such as
				// "FromYear12"; any other text throws and the stored age stays as it was.
				this._innerProfile.age = (Profile.AgeDefinition)Enum.Parse (typeof(Profile.AgeDefinition), value);
				this.DidChangeValue ("Age");
			}
		}

		[Export("AgeIndex")]
		public Int32 ageIndex
		{
			get 
			{ 
				// Maps the age to a popup position: FromYear0 0, FromYear6 1, FromYear12 2,
				// FromYear16 3; any other value reads as 1.
				switch (this._innerProfile.age) {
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
				// Inverse of the getter; an index outside 0 to 3, such as 7, stores FromYear6.
				switch (value) {
				case 0:
					this._innerProfile.age = Profile.AgeDefinition.FromYear0;
					break;
				case 1:
					this._innerProfile.age = Profile.AgeDefinition.FromYear6;
					break;
				case 2:
					this._innerProfile.age = Profile.AgeDefinition.FromYear12;
					break;
				case 3:
					this._innerProfile.age = Profile.AgeDefinition.FromYear16;
					break;
				default:
					this._innerProfile.age = Profile.AgeDefinition.FromYear6;
					break;
				}
				this.DidChangeValue ("AgeIndex");
			}
		}
	}


}

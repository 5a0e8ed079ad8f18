/*
 * Resets the admin password once the parent answers the security question. On load it shows the
 * stored question and support token, both read from the app controller's profile manager, so
 * appController must be assigned before the window loads. done accepts the typed answer if it
 * equals the stored answer or passes verifyTotp, then stores the new password and saves it.
 * Otherwise it shakes the window and speaks a failure message, and nothing is changed.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;
using CoreGraphics;
using CoreAnimation;

namespace SydaDor.Views.PasswordRecover
{
	public partial class PasswordRecoverController : NSWindowController
	{
		protected SecurityQuestionDataSource _ds;
		protected AppController _appController;
		protected string ressourceForEasyLanguage = "";

		#region Constructors

		// Called when created from unmanaged code
		public PasswordRecoverController(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PasswordRecoverController(NSCoder coder) : base(coder)
		{
		}
		// Call to load from the XIB/NIB file
		public PasswordRecoverController() : base("PasswordRecover")
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			_ds = new SecurityQuestionDataSource ();
			// Question index 0 means the parent's own question text is shown. Any other index is
			// looked up in the shared question list.
			if (_appController.profileManager.questionIndex == 0) {
				securityQuestion.StringValue = _appController.profileManager.ownQuestion;
			} else {
				securityQuestion.StringValue = _ds.getEntryByIndex( _appController.profileManager.questionIndex);
			}
			supportToken.AccessibilityEnabled = true;
			supportToken.Title = "Support Token : " + _appController.profileManager.securityToken;
			answer.AccessibilityEnabled = true;
			// Screen readers announce the question as part of the answer field's description.
			answer.AccessibilityValueDescription = "Beantworten Sie hier die Frage: " + securityQuestion.StringValue;
			setupTooltip ();
		}

		protected void setupTooltip(){
			if (easyLanguage != null) {
				ressourceForEasyLanguage = AppController.getInstance ().getRessString ("tooltip.PasswordRecover");
				easyLanguage.ToolTip = AppController.getInstance ().getRessString ("tooltip.standard");
			}
		}

		//strongly typed window accessor
		public new SydaDor.Views.PasswordRecover.PasswordRecover Window
		{
			get {
				return (SydaDor.Views.PasswordRecover.PasswordRecover)base.Window;
			}
		}

		public void Shake(NSWindow window)
		{
			// Registers the key-frame animation for frameOrigin. Setting the origin through the
			// animator to its current value then plays the animation and leaves the window where
			// it was.
			window.Animations=NSDictionary.FromObjectAndKey(
				ShakeAnimation(window.Frame),new NSString( "frameOrigin"));
			((NSWindow)window.Animator).SetFrameOrigin(window.Frame.Location);
			AppController.getInstance().SpeakText("Das hat leider nicht funktioniert, das Passwort wurde nicht geändert !");
		}
			
		private static CAKeyFrameAnimation ShakeAnimation(CGRect frame)
		{
			const int numberOfShakes=3;
			const float durationOfShake = 0.5f;
			const float vigourOfShake = 0.02f;
			CAKeyFrameAnimation shakeAnimation=new CAKeyFrameAnimation();

			CGPath shakePath=new CGPath();
			shakePath.MoveToPoint(frame.GetMinX(), frame.GetMinY());


			// Each pass moves left and then right by 2% of the width. For a window 400 points wide
			// that is 8 points to each side, three times over, and CloseSubpath then returns to
			// the start, all within 0.5 seconds.
			for (int i = 0; i < numberOfShakes; i++)
			{
				shakePath.AddLineToPoint(frame.GetMinX() - frame.Size.Width * vigourOfShake, frame.GetMinY());
				shakePath.AddLineToPoint(frame.GetMinX() + frame.Size.Width * vigourOfShake, frame.GetMinY());
			}
			shakePath.CloseSubpath();

			shakeAnimation.Path=shakePath;
			shakeAnimation.Duration=durationOfShake;
			return shakeAnimation;
		}

		public AppController appController {
			set{ _appController = value; }
		}	
		
		partial void cancel (Foundation.NSObject sender)
		{
			Window.Close ();
		}

		partial void done (Foundation.NSObject sender)
		{
			string recoveryAnswer = _appController.profileManager.answer;
			string givenAnswer = answer.StringValue;
			// This is an ordinary string comparison, so case and spacing must match exactly. A
			// mismatch still passes if verifyTotp accepts the text.
			if (recoveryAnswer != givenAnswer) {
				if (!_appController.profileManager.verifyTotp (givenAnswer)) {
					Shake (Window);
					return;
				}
			}
			// Reached only after a matching answer or a verified code. The new password is saved
			// under the key _default_, and then the window closes.
			_appController.profileManager.adminPassword = password.StringValue;
			_appController.profileManager.save_serialized("_default_");
			Window.Close ();
		}

		partial void easyLanguageAction (Foundation.NSObject sender)
		{
			_appController.openEasyLanguageDialog ( ressourceForEasyLanguage );
		}
	}
}

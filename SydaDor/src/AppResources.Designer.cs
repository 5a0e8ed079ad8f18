namespace SydaDor {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SydaDor.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen
        ///   Threads für alle Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string age_0 {
            get {
                return ResourceManager.GetString("age_0", resourceCulture);
            }
        }
        
        internal static string age_12 {
            get {
                return ResourceManager.GetString("age_12", resourceCulture);
            }
        }
        
        internal static string age_16 {
            get {
                return ResourceManager.GetString("age_16", resourceCulture);
            }
        }
        
        internal static string age_6 {
            get {
                return ResourceManager.GetString("age_6", resourceCulture);
            }
        }
        
        internal static string autostart_warning_mac_only {
            get {
                return ResourceManager.GetString("autostart_warning_mac_only", resourceCulture);
            }
        }
        
        internal static string button_cancel {
            get {
                return ResourceManager.GetString("button_cancel", resourceCulture);
            }
        }
        
        internal static string button_deinstall {
            get {
                return ResourceManager.GetString("button_deinstall", resourceCulture);
            }
        }
        
        internal static string button_no {
            get {
                return ResourceManager.GetString("button_no", resourceCulture);
            }
        }
        
        internal static string button_ok {
            get {
                return ResourceManager.GetString("button_ok", resourceCulture);
            }
        }
        
        internal static string button_protect {
            get {
                return ResourceManager.GetString("button_protect", resourceCulture);
            }
        }
        
        internal static string button_restart {
            get {
                return ResourceManager.GetString("button_restart", resourceCulture);
            }
        }
        
        internal static string button_yes {
            get {
                return ResourceManager.GetString("button_yes", resourceCulture);
            }
        }
        
        internal static string dataprivacy_info {
            get {
                return ResourceManager.GetString("dataprivacy_info", resourceCulture);
            }
        }
        
        internal static string dataprivacy_message {
            get {
                return ResourceManager.GetString("dataprivacy_message", resourceCulture);
            }
        }
        
        internal static string default_name_children_account {
            get {
                return ResourceManager.GetString("default_name_children_account", resourceCulture);
            }
        }
        
        internal static string default_new_child {
            get {
                return ResourceManager.GetString("default_new_child", resourceCulture);
            }
        }
        
        internal static string deinstall_application {
            get {
                return ResourceManager.GetString("deinstall_application", resourceCulture);
            }
        }
        
        internal static string deinstall_InformativeText {
            get {
                return ResourceManager.GetString("deinstall_InformativeText", resourceCulture);
            }
        }
        
        internal static string teldavik_dns {
            get {
                return ResourceManager.GetString("teldavik_dns", resourceCulture);
            }
        }
        
        internal static string license_info {
            get {
                return ResourceManager.GetString("license_info", resourceCulture);
            }
        }
        
        internal static string license_message {
            get {
                return ResourceManager.GetString("license_message", resourceCulture);
            }
        }
        
        internal static string link_access_easyread {
            get {
                return ResourceManager.GetString("link_access_easyread", resourceCulture);
            }
        }
        
        internal static string link_access_infodnsmac {
            get {
                return ResourceManager.GetString("link_access_infodnsmac", resourceCulture);
            }
        }
        
        internal static string link_dataprivacy {
            get {
                return ResourceManager.GetString("link_dataprivacy", resourceCulture);
            }
        }
        
        internal static string link_faq {
            get {
                return ResourceManager.GetString("link_faq", resourceCulture);
            }
        }
        
        internal static string link_license {
            get {
                return ResourceManager.GetString("link_license", resourceCulture);
            }
        }
        
        internal static string logged_in_as {
            get {
                return ResourceManager.GetString("logged_in_as", resourceCulture);
            }
        }
        
        internal static string logged_in_as_parent {
            get {
                return ResourceManager.GetString("logged_in_as_parent", resourceCulture);
            }
        }
        
        internal static string passw_confirm {
            get {
                return ResourceManager.GetString("passw_confirm", resourceCulture);
            }
        }
        
        internal static string passw_message {
            get {
                return ResourceManager.GetString("passw_message", resourceCulture);
            }
        }
        
        internal static string passw_to_short {
            get {
                return ResourceManager.GetString("passw_to_short", resourceCulture);
            }
        }
        
        internal static string password_pin_label {
            get {
                return ResourceManager.GetString("password_pin_label", resourceCulture);
            }
        }
        
        internal static string protect_info {
            get {
                return ResourceManager.GetString("protect_info", resourceCulture);
            }
        }
        
        internal static string protect_message {
            get {
                return ResourceManager.GetString("protect_message", resourceCulture);
            }
        }
        
        internal static string remove_child_info {
            get {
                return ResourceManager.GetString("remove_child_info", resourceCulture);
            }
        }
        
        internal static string remove_child_message {
            get {
                return ResourceManager.GetString("remove_child_message", resourceCulture);
            }
        }
        
        internal static string restart_info {
            get {
                return ResourceManager.GetString("restart_info", resourceCulture);
            }
        }
        
        internal static string restart_message {
            get {
                return ResourceManager.GetString("restart_message", resourceCulture);
            }
        }
        
        internal static string sec_question_1 {
            get {
                return ResourceManager.GetString("sec_question_1", resourceCulture);
            }
        }
        
        internal static string sec_question_2 {
            get {
                return ResourceManager.GetString("sec_question_2", resourceCulture);
            }
        }
        
        internal static string sec_question_3 {
            get {
                return ResourceManager.GetString("sec_question_3", resourceCulture);
            }
        }
        
        internal static string sec_question_4 {
            get {
                return ResourceManager.GetString("sec_question_4", resourceCulture);
            }
        }
        
        internal static string sec_question_5 {
            get {
                return ResourceManager.GetString("sec_question_5", resourceCulture);
            }
        }
        
        internal static string sec_question_own {
            get {
                return ResourceManager.GetString("sec_question_own", resourceCulture);
            }
        }
        
        internal static string tooltip_Accessibility {
            get {
                return ResourceManager.GetString("tooltip.Accessibility", resourceCulture);
            }
        }
        
        internal static string tooltip_AdminLogin {
            get {
                return ResourceManager.GetString("tooltip.AdminLogin", resourceCulture);
            }
        }
        
        internal static string tooltip_Login {
            get {
                return ResourceManager.GetString("tooltip.Login", resourceCulture);
            }
        }
        
        internal static string tooltip_PasswordRecover {
            get {
                return ResourceManager.GetString("tooltip.PasswordRecover", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_0 {
            get {
                return ResourceManager.GetString("tooltip.Settings.0", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_1 {
            get {
                return ResourceManager.GetString("tooltip.Settings.1", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_2 {
            get {
                return ResourceManager.GetString("tooltip.Settings.2", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_3 {
            get {
                return ResourceManager.GetString("tooltip.Settings.3", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_4 {
            get {
                return ResourceManager.GetString("tooltip.Settings.4", resourceCulture);
            }
        }
        
        internal static string tooltip_Settings_5 {
            get {
                return ResourceManager.GetString("tooltip.Settings.5", resourceCulture);
            }
        }
        
        internal static string tooltip_Setup {
            get {
                return ResourceManager.GetString("tooltip.Setup", resourceCulture);
            }
        }
        
        internal static string tooltip_standard {
            get {
                return ResourceManager.GetString("tooltip.standard", resourceCulture);
            }
        }
    }
}

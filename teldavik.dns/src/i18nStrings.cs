/*
 * The localized texts the app hands to ProfileManager: the default child name, the security
 * questions and the labels of the age groups.
 */
namespace teldavik.dns
{
    public class i18nStrings
    {
        public string default_new_child;
        public string sec_question_1;
        public string sec_question_2;
        public string sec_question_3;
        public string sec_question_4;
        public string sec_question_5;
        public string sec_question_own;
        public string year0;
        public string year6;
        public string year12;
        public string year16;
    }
}

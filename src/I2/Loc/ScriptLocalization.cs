/*
 * Gives code a static way to read translated terms from the localization manager. Get forwards a
 * term and optional right-to-left settings to GetTermTranslation. Each named property wraps Get
 * with a fixed term key, so every read looks the term up again in the language current at that
 * moment, and nothing is cached. Property names come from the keys: spaces and a trailing question
 * mark become underscores, and a leading underscore is added when a key starts with a digit.
 */
namespace I2.Loc
{
    /// <summary>
    /// This class holds properties mapping the terms in the translation list. Access terms through ScriptLocalization.Get()
    /// </summary>
    public static class ScriptLocalization
    {
        /// <summary>
        /// Right-to-left fixing follows LocalizationManager.IsRight2Left at call time, so the same
        /// call can return differently fixed text after a language switch.
        /// </summary>
        public static string Get( string Term )
        {
            return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left);
        }

        /// <summary>
        /// Lets the caller force right-to-left fixing on or off regardless of the current language.
        /// </summary>
        public static string Get( string Term, bool FixForRTL )
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL);
        }

        /// <summary>
        /// maxLineLengthForRTL is passed through unchanged. What zero or negative values mean is
        /// decided by GetTermTranslation.
        /// </summary>
        public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
        }

        /// <summary>
        /// ignoreNumbers is passed with its own sense. LocalizedString.ToString passes the negation
        /// of its convert-numbers flag into this same position.
        /// </summary>
        public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers )
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers);
        }

        /// <summary>
        /// Day and Days are separate keys, so the singular and plural are translated independently
        /// and neither is built from the other.
        /// </summary>
        public static string Day { get { return Get("Day"); } }
        public static string Days { get { return Get("Days"); } }
        /// <summary>
        /// The lookup uses the key string, not the property name: Login_Streak reads the key "Login
        /// Streak".
        /// </summary>
        public static string Login_Streak { get { return Get("Login Streak"); } }
        public static string Gold_earned { get { return Get("Gold earned"); } }
        public static string Your_score { get { return Get("Your score"); } }
        /// <summary>
        /// A trailing question mark in the key becomes a trailing underscore in the name; for
        /// example, "What does this Item cost?" becomes What_does_this_Item_cost_. The key keeps
        /// its question mark.
        /// </summary>
        public static string What_does_this_Item_cost_ { get { return Get("What does this Item cost?"); } }
        public static string What_is_this_Champions_role_ { get { return Get("What is this Champions role?"); } }
        public static string When_was_this_Champion_released_ { get { return Get("When was this Champion released?"); } }
        public static string Which_Champions_Passive_is_this_ { get { return Get("Which Champions Passive is this?"); } }
        public static string Which_Champions_Spell_is_this_ { get { return Get("Which Champions Spell is this?"); } }
        public static string Which_Champions_Title_is_this_ { get { return Get("Which Champions Title is this?"); } }
        public static string Which_Item_is_this_ { get { return Get("Which Item is this?"); } }
        public static string Who_are_we_talking_about_ { get { return Get("Who are we talking about?"); } }
        public static string Who_is_this_Champion_ { get { return Get("Who is this Champion?"); } }
        public static string Who_is_this_Champions_Friend_ { get { return Get("Who is this Champions Friend?"); } }
        public static string Who_is_this_Champions_Rival_ { get { return Get("Who is this Champions Rival?"); } }
        /// <summary>
        /// Duel and round labels are plain single-phrase keys whose names differ from the keys only
        /// by underscores for spaces.
        /// </summary>
        public static string Find_Duel { get { return Get("Find Duel"); } }
        public static string Play_Duel { get { return Get("Play Duel"); } }
        public static string Round { get { return Get("Round"); } }
        public static string Play { get { return Get("Play"); } }
        public static string Rematch { get { return Get("Rematch"); } }
        public static string Waiting { get { return Get("Waiting"); } }
        /// <summary>
        /// Local_Score and World_score keep the keys' differing capitalization, so each property
        /// must stay paired with its exact key.
        /// </summary>
        public static string Local_Score { get { return Get("Local Score"); } }
        public static string World_score { get { return Get("World score"); } }
        /// <summary>
        /// Login and registration prompts, including the short-name and short-password messages,
        /// are independent terms; nothing here checks lengths or matches passwords.
        /// </summary>
        public static string Change_Password { get { return Get("Change Password"); } }
        public static string Set_Password { get { return Get("Set Password"); } }
        public static string Login { get { return Get("Login"); } }
        public static string Name_too_short { get { return Get("Name too short"); } }
        public static string Password_too_short { get { return Get("Password too short"); } }
        public static string Passwords_not_matching { get { return Get("Passwords not matching"); } }
        public static string Register { get { return Get("Register"); } }
        /// <summary>
        /// "Load Cloud Save?" and "Load Cloud Save Question" are different keys. Load_Cloud_Save_
        /// and Load_Cloud_Save_Question therefore return different translations even though their
        /// names are close.
        /// </summary>
        public static string Use_Cloud_Save { get { return Get("Use Cloud Save"); } }
        public static string Cloud_Save_Question { get { return Get("Cloud Save Question"); } }
        public static string Load_Cloud_Save_ { get { return Get("Load Cloud Save?"); } }
        public static string Load_Cloud_Save_Question { get { return Get("Load Cloud Save Question"); } }
        public static string No { get { return Get("No"); } }
        public static string Yes { get { return Get("Yes"); } }
        /// <summary>
        /// The multi variant is its own key, so its wording is translated separately rather than
        /// derived from the single form.
        /// </summary>
        public static string You_have_earned_xp { get { return Get("You have earned xp"); } }
        public static string You_have_earned_xp_multi { get { return Get("You have earned xp multi"); } }
        public static string Quit { get { return Get("Quit"); } }
        public static string Quit_Question { get { return Get("Quit Question"); } }
        /// <summary>
        /// Dialog messages mostly come as a pair of keys, one ending in "text" and one ending in
        /// "title". Each half is read by its own property.
        /// </summary>
        public static string Account_locked_text { get { return Get("Account locked text"); } }
        public static string Account_locked_title { get { return Get("Account locked title"); } }
        public static string Wrong_credentials_text { get { return Get("Wrong credentials text"); } }
        public static string Wrong_credentials_title { get { return Get("Wrong credentials title"); } }
        public static string Tomorrow { get { return Get("Tomorrow"); } }
        public static string Okay { get { return Get("Okay"); } }
        public static string Connection_error_text { get { return Get("Connection error text"); } }
        public static string Connection_error_title { get { return Get("Connection error title"); } }
        public static string Wins { get { return Get("Wins"); } }
        public static string Score { get { return Get("Score"); } }
        public static string Maximum_matches_text { get { return Get("Maximum matches text"); } }
        public static string Maximum_matches_title { get { return Get("Maximum matches title"); } }
        /// <summary>
        /// C# identifiers cannot begin with a digit, so the key "3 day notification text" becomes
        /// the property _3_day_notification_text.
        /// </summary>
        public static string _3_day_notification_text { get { return Get("3 day notification text"); } }
        public static string _3_day_notification_title { get { return Get("3 day notification title"); } }
        public static string _7_day_notification_text { get { return Get("7 day notification text"); } }
        public static string _7_day_notification_title { get { return Get("7 day notification title"); } }
        public static string Login_bonus_notification_text { get { return Get("Login bonus notification text"); } }
        public static string Login_bonus_notification_title { get { return Get("Login bonus notification title"); } }
        public static string Cancel_challenge_text { get { return Get("Cancel challenge text"); } }
        public static string Cancel_challenge_title { get { return Get("Cancel challenge title"); } }
        public static string Matching { get { return Get("Matching"); } }
        public static string Ad_error { get { return Get("Ad error"); } }
        public static string Are_you_sure { get { return Get("Are you sure"); } }
        public static string Cancel_username_registration { get { return Get("Cancel username registration"); } }
        public static string Username_taken { get { return Get("Username taken"); } }
        public static string Warning { get { return Get("Warning"); } }
        public static string Delete_savegame_warning { get { return Get("Delete savegame warning"); } }
        public static string Wrong_old_pass_text { get { return Get("Wrong old pass text"); } }
        public static string Wrong_old_pass_title { get { return Get("Wrong old pass title"); } }
        public static string Invalid_challenge_text { get { return Get("Invalid challenge text"); } }
        public static string Invalid_challenge_title { get { return Get("Invalid challenge title"); } }
        public static string Not_synchronized_text { get { return Get("Not synchronized text"); } }
        public static string Not_synchronized_title { get { return Get("Not synchronized title"); } }
        public static string Google_play_error_text { get { return Get("Google play error text"); } }
        public static string Google_play_error_title { get { return Get("Google play error title"); } }
        public static string Challenge_running_text { get { return Get("Challenge running text"); } }
        public static string Challenge_running_title { get { return Get("Challenge running title"); } }
        public static string Master { get { return Get("Master"); } }
        public static string Level_up { get { return Get("Level up"); } }
        /// <summary>
        /// Month properties are not in calendar order, so code that turns a month number into a
        /// term has to choose the property explicitly.
        /// </summary>
        public static string Month_april { get { return Get("Month april"); } }
        public static string Month_august { get { return Get("Month august"); } }
        public static string Month_december { get { return Get("Month december"); } }
        public static string Month_february { get { return Get("Month february"); } }
        public static string Month_january { get { return Get("Month january"); } }
        public static string Month_july { get { return Get("Month july"); } }
        public static string Month_june { get { return Get("Month june"); } }
        public static string Month_march { get { return Get("Month march"); } }
        public static string Month_november { get { return Get("Month november"); } }
        public static string Month_october { get { return Get("Month october"); } }
        public static string Month_september { get { return Get("Month september"); } }
        public static string Month_may { get { return Get("Month may"); } }
        /// <summary>
        /// This pair ends in "description" rather than "text", so the usual text/title naming does
        /// not hold here.
        /// </summary>
        public static string Error_updating_data_description { get { return Get("Error updating data description"); } }
        public static string Error_updating_data_title { get { return Get("Error updating data title"); } }
        public static string Reloading_data_text { get { return Get("Reloading data text"); } }
        public static string Reloading_data_title { get { return Get("Reloading data title"); } }
        public static string Downloading_data_text { get { return Get("Downloading data text"); } }
        public static string Downloading_data_title { get { return Get("Downloading data title"); } }
        public static string Error_handling_friend_request_text { get { return Get("Error handling friend request text"); } }
        public static string Error_handling_friend_request_title { get { return Get("Error handling friend request title"); } }
        /// <summary>
        /// Each friend-request outcome has its own key, letting the caller pick the message from
        /// the result it received.
        /// </summary>
        public static string Friend_already_friend { get { return Get("Friend already friend"); } }
        public static string Friend_declined { get { return Get("Friend declined"); } }
        public static string Friend_not_found { get { return Get("Friend not found"); } }
        public static string Friend_pending { get { return Get("Friend pending"); } }
        public static string Friend_success { get { return Get("Friend success"); } }
        /// <summary>
        /// "Maximum issued text" has no matching title property in this class.
        /// </summary>
        public static string Maximum_issued_text { get { return Get("Maximum issued text"); } }
        /// <summary>
        /// Achievement keys already use underscores, so each property name equals its key exactly.
        /// </summary>
        public static string achievement_addicted_text { get { return Get("achievement_addicted_text"); } }
        public static string achievement_addicted_title { get { return Get("achievement_addicted_title"); } }
        public static string achievement_impressive_text { get { return Get("achievement_impressive_text"); } }
        public static string achievement_impressive_title { get { return Get("achievement_impressive_title"); } }
        public static string achievement_masterful_text { get { return Get("achievement_masterful_text"); } }
        public static string achievement_masterful_title { get { return Get("achievement_masterful_title"); } }
        public static string achievement_returning_text { get { return Get("achievement_returning_text"); } }
        public static string achievement_returning_title { get { return Get("achievement_returning_title"); } }
        public static string achievement_skillful_text { get { return Get("achievement_skillful_text"); } }
        public static string achievement_skillful_title { get { return Get("achievement_skillful_title"); } }
        /// <summary>
        /// Rate keys likewise match their property names one to one.
        /// </summary>
        public static string Rate_message { get { return Get("Rate_message"); } }
        public static string Rate_later { get { return Get("Rate_later"); } }
        public static string Rate_no { get { return Get("Rate_no"); } }
        public static string Rate_title { get { return Get("Rate_title"); } }
        public static string Rate_yes { get { return Get("Rate_yes"); } }
        public static string Error_wrong_build_version_text { get { return Get("Error wrong build version text"); } }
        public static string Error_wrong_build_version_title { get { return Get("Error wrong build version title"); } }
        public static string Stuck_SP { get { return Get("Stuck SP"); } }
        /// <summary>
        /// From here on, title and text properties appear in varying order, and some pairs are
        /// interleaved. Each property still reads only its own key.
        /// </summary>
        public static string achievement_timetoflaggoodbye_text { get { return Get("achievement_timetoflaggoodbye_text"); } }
        public static string achievement_timetoflaggoodbye_title { get { return Get("achievement_timetoflaggoodbye_title"); } }
        public static string achievement_pentaflag_title { get { return Get("achievement_pentaflag_title"); } }
        public static string achievement_pentaflag_text { get { return Get("achievement_pentaflag_text"); } }
        public static string achievement_novice_title { get { return Get("achievement_novice_title"); } }
        public static string achievement_novice_text { get { return Get("achievement_novice_text"); } }
        public static string achievement_noflagger_title { get { return Get("achievement_noflagger_title"); } }
        public static string achievement_noflagger_text { get { return Get("achievement_noflagger_text"); } }
        public static string achievement_newflagger_title { get { return Get("achievement_newflagger_title"); } }
        public static string achievement_newflagger_text { get { return Get("achievement_newflagger_text"); } }
        public static string achievement_master_title { get { return Get("achievement_master_title"); } }
        public static string achievement_master_text { get { return Get("achievement_master_text"); } }
        public static string achievement_journeyman_title { get { return Get("achievement_journeyman_title"); } }
        public static string achievement_journeyman_text { get { return Get("achievement_journeyman_text"); } }
        public static string achievement_grandmaster_title { get { return Get("achievement_grandmaster_title"); } }
        public static string achievement_grandmaster_text { get { return Get("achievement_grandmaster_text"); } }
        public static string achievement_flagtastic_title { get { return Get("achievement_flagtastic_title"); } }
        public static string achievement_flagtastic_text { get { return Get("achievement_flagtastic_text"); } }
        public static string achievement_flagpas_title { get { return Get("achievement_flagpas_title"); } }
        public static string achievement_flagpas_text { get { return Get("achievement_flagpas_text"); } }
        public static string achievement_flagoliscious_title { get { return Get("achievement_flagoliscious_title"); } }
        public static string achievement_flagoliscious_text { get { return Get("achievement_flagoliscious_text"); } }
        public static string achievement_flaggasmic_title { get { return Get("achievement_flaggasmic_title"); } }
        public static string achievement_flagged_text { get { return Get("achievement_flagged_text"); } }
        public static string achievement_flaggasmic_text { get { return Get("achievement_flaggasmic_text"); } }
        public static string achievement_flagged_title { get { return Get("achievement_flagged_title"); } }
        public static string achievement_expert_title { get { return Get("achievement_expert_title"); } }
        public static string achievement_expert_text { get { return Get("achievement_expert_text"); } }
        public static string achievement_apprentice_title { get { return Get("achievement_apprentice_title"); } }
        public static string achievement_apprentice_text { get { return Get("achievement_apprentice_text"); } }
        /// <summary>
        /// Rank names such as "Apprentice" are separate keys from the achievement keys like
        /// achievement_apprentice_title, even where the words overlap.
        /// </summary>
        public static string Apprentice { get { return Get("Apprentice"); } }
        public static string Expert { get { return Get("Expert"); } }
        public static string Flagster { get { return Get("Flagster"); } }
        public static string Grandmaster { get { return Get("Grandmaster"); } }
        public static string Journeyman { get { return Get("Journeyman"); } }
        public static string Novice { get { return Get("Novice"); } }
        /// <summary>
        /// Flag category labels, each mapped to a key with the space replaced in the name.
        /// </summary>
        public static string Flag_Country { get { return Get("Flag Country"); } }
        public static string Flag_Military { get { return Get("Flag Military"); } }
        public static string Flag_Historic { get { return Get("Flag Historic"); } }
        public static string Flag_Provincial { get { return Get("Flag Provincial"); } }
        /// <summary>
        /// These camel-case keys equal their property names. The consent question and the decline
        /// question for each service are separate terms.
        /// </summary>
        public static string gdprConsentDeclineQuestionFirebase { get { return Get("gdprConsentDeclineQuestionFirebase"); } }
        public static string gdprConsentDeclineQuestionGamesparks { get { return Get("gdprConsentDeclineQuestionGamesparks"); } }
        public static string gdprConsentDeclineQuestionPlayGamesSync { get { return Get("gdprConsentDeclineQuestionPlayGamesSync"); } }
        public static string gdprConsentQuestionFirebase { get { return Get("gdprConsentQuestionFirebase"); } }
        public static string gdprConsentQuestionGamesparks { get { return Get("gdprConsentQuestionGamesparks"); } }
        public static string gdprConsentQuestionPlayGamesSync { get { return Get("gdprConsentQuestionPlayGamesSync"); } }
        /// <summary>
        /// Single key for the age gate prompt; its name and key are identical.
        /// </summary>
        public static string ageGateAgeQuestion { get { return Get("ageGateAgeQuestion"); } }
    }
}

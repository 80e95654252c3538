/*
 * Defines named event tokens for the app and session lifecycle, picture progress, subscription
 * offers, push notifications, tutorial screens and More-tab setting toggles.
 */
using UnityEngine;
using UnityEngine.Purchasing.Security;


public enum EventToken
{
    /// <summary>
    /// Members take implicit integer values from zero in declaration order, so inserting or
    /// reordering entries shifts the number of every later token.
    /// </summary>
    session_start_custom,
    app_start,
    app_inBackground,
    /// <summary>
    /// Session-count milestones exist only for counts 1, 2, 3, 5 and 10.
    /// </summary>
    start_session_1,
    start_session_2,
    start_session_3,
    start_session_5,
    start_session_10,
    session_2ndDay,
    session_nearest2Days,
    /// <summary>
    /// Picture-completion milestones likewise cover only the 1st, 2nd, 3rd, 5th and 10th.
    /// </summary>
    picture_completed_1st,
    picture_completed_2nd,
    picture_completed_3rd,
    picture_completed_5th,
    picture_completed_10th,
    sub_week_trial_device,
    sub_trial,
    sub_purchased,
    sub_launch_week_trial,
    sub_result,
    sub_launch_3option_displayed,
    sub_launch_3option_action,
    sub_3option_displayed,
    sub_3option_action,
    picture_opened,
    picture_completed,
    push_permission_displayed,
    push_permission_action,
    local_push_received,
    local_push_opened,
    push_opened,
    tutorial_screenWelcome_displayed,
    tutorial_screenWelcome_action,
    tutorial_play1Screen_displayed,
    tutorial_play1Animation_displayed,
    tutorial_play1Screen_action,
    tutorial_play4Screen_displayed,
    tutorial_play4Screen_action,
    tutorial_completeScreen_displayed,
    tutorial_completeScreen_action,
    tutorial_libraryScreen_displayed,
    tutorial_libraryScreen_action,
    moreTab_opened,
    moreTab_action,
    moreTab_completedPics_off,
    moreTab_completedPics_on,
    moreTab_sounds_off,
    moreTab_sounds_on,
    moreTab_music_off,
    moreTab_music_on,
    share_picture,
    picture_first_click
}

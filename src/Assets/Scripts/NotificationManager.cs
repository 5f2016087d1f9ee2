/*
 * Static entry points for local notifications, with two notification types and two gem timing
 * constants whose names give them in minutes; Logout routes to cancelAllNotifications.
 */
using System;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    static DateTime gemNotificationTime;

    public const float GemMinutesCancel = 30;
    public const float GemMinutesDelay  = 30;

    public enum NType
    {
        Gem,

        ComeBack
    };

    public static void SetGemNotification()
    {
    }

    static void cancelAllNotifications()
    {
    }

    static void AddGemNotification(DateTime time)
    {
    }

    static void startNotifications()
    {
    }

    static void ShowAll()
    {
    }

    public static void Logout()
    {
        cancelAllNotifications();
    }
}

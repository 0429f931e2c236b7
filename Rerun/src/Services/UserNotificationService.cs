/*
 * Shows modal message boxes with only an OK button, with either an information icon or a question
 * icon, through one shared helper. Any failure from MessageBox.Show becomes a
 * NotificationException. The public methods catch it and throw a new NotificationException with
 * the same message.
 */
using System;
using System.Windows.Forms;
using Rerun.Exceptions;

namespace Rerun.Services
{
    public class UserNotificationService
    {
        public static void ShowSimpleNotification(string message, string caption) 
        {
            try
            {
                ShowNotification(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (NotificationException ex)
            {
                throw new NotificationException(ex.Message);
            }
        }
        
        public static void ShowSimpleQuestion(string message, string caption)
        {
            try
            {
                // The question icon comes with only an OK button, so no answer is read back from
                // the user.
                ShowNotification(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Question);
            }
            catch (NotificationException ex)
            {
                throw new NotificationException(ex.Message);
            }
        }

        private static void ShowNotification(string message, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            try
            {
                // Blocks the calling thread until the user closes the box.
                MessageBox.Show(message, caption, messageBoxButtons, messageBoxIcon);
            }
            catch (Exception ex)
            {
                throw new NotificationException(String.Format("There was a problem trying to show a user notification: {0}", ex.Message));
            }
        }
    }
}

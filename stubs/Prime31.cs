// Stand-in for Prime31's Etcetera Android plugin: the device's alert dialog, toast, mail composer, album picker and
// gallery save (a real file copy). The host answers what is showing as a user would, through EtceteraAndroidManager.
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
    public class EtceteraAlert
    {
        public string Title;
        public string Message;
        public string PositiveButton;
        public string NegativeButton;
    }

    public class EtceteraEmail
    {
        public string ToAddress;
        public string Subject;
        public string Text;
        public bool IsHTML;
        public string AttachmentFilePath;
    }

    public static class EtceteraAndroid
    {
        public static EtceteraAlert ShowingAlert { get; internal set; }
        public static string LastToast { get; private set; }
        public static EtceteraEmail LastEmail { get; private set; }
        public static bool AlbumChooserIsShowing { get; internal set; }
        public static string AlbumChooserPictureName { get; private set; }
        /// <summary>The theme the device draws its dialogs in; 0 until the game sets one.</summary>
        public static int AlertDialogTheme { get; set; }

        /// <summary>
        /// An empty body here, whereas the plugin starts the device's text-to-speech engine;
        /// nothing is set up.
        /// </summary>
        public static void initTTS()
        {
        }

        public static void setAlertDialogTheme(int pTheme)
        {
            AlertDialogTheme = pTheme;
        }

        public static void showAlert(string pTitle, string pMessage, string pPositiveButton)
        {
            showAlert(pTitle, pMessage, pPositiveButton, null);
        }

        /// <summary>
        /// Unlike the plugin, which puts up a native Android dialog, this only records the alert in
        /// ShowingAlert and replaces any alert still held there.
        /// </summary>
        public static void showAlert(string pTitle, string pMessage, string pPositiveButton, string pNegativeButton)
        {
            EtceteraAlert tAlert = new EtceteraAlert();
            tAlert.Title = pTitle;
            tAlert.Message = pMessage;
            tAlert.PositiveButton = pPositiveButton;
            tAlert.NegativeButton = pNegativeButton;
            ShowingAlert = tAlert;
        }

        /// <summary>
        /// Only the text is kept and pUseShortDuration is ignored, where the plugin shows a toast
        /// on screen for a short or long time.
        /// </summary>
        public static void showToast(string pText, bool pUseShortDuration)
        {
            LastToast = pText;
        }

        /// <summary>
        /// Records the mail in LastEmail instead of opening the device's mail app.
        /// </summary>
        public static void showEmailComposer(string pToAddress, string pSubject, string pText, bool pIsHTML, string pAttachmentFilePath)
        {
            EtceteraEmail tEmail = new EtceteraEmail();
            tEmail.ToAddress = pToAddress;
            tEmail.Subject = pSubject;
            tEmail.Text = pText;
            tEmail.IsHTML = pIsHTML;
            tEmail.AttachmentFilePath = pAttachmentFilePath;
            LastEmail = tEmail;
        }

        /// <summary>
        /// The plugin opens the device's photo picker; here only the flag and name are set.
        /// </summary>
        public static void promptForPictureFromAlbum(string pName)
        {
            AlbumChooserPictureName = pName;
            AlbumChooserIsShowing = true;
        }

        /// <summary>Copies the image into the "Gallery" folder under persistentDataPath as title + extension.</summary>
        public static bool saveImageToGallery(string pPath, string pTitle)
        {
            // The plugin adds the image to the device's photo gallery; here a missing file gives
            // false and an earlier copy with the same title is overwritten.
            if (string.IsNullOrEmpty(pPath) || !File.Exists(pPath))
            {
                return false;
            }
            string tFolder = Path.Combine(Application.persistentDataPath, "Gallery");
            Directory.CreateDirectory(tFolder);
            File.Copy(pPath, Path.Combine(tFolder, pTitle + Path.GetExtension(pPath)), true);
            return true;
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action alertCancelledEvent;
        public static event Action<string> albumChooserSucceededEvent;
        public static event Action albumChooserCancelledEvent;

        /// <summary>Host side: the user taps a button of the showing alert.</summary>
        public static void ClickAlertButton(string pButtonTitle)
        {
            EtceteraAlert tAlert = ShowingAlertOrThrow();
            if (pButtonTitle == null || (pButtonTitle != tAlert.PositiveButton && pButtonTitle != tAlert.NegativeButton))
            {
                throw new ArgumentException("The alert shows no button \"" + pButtonTitle + "\"");
            }
            EtceteraAndroid.ShowingAlert = null;
            alertButtonClickedEvent?.Invoke(pButtonTitle);
        }

        /// <summary>Host side: the user dismisses the showing alert.</summary>
        public static void CancelAlert()
        {
            ShowingAlertOrThrow();
            EtceteraAndroid.ShowingAlert = null;
            alertCancelledEvent?.Invoke();
        }

        /// <summary>Host side: the user picks an image file; it is copied to persistentDataPath under the requested name.</summary>
        public static void ChooseAlbumImage(string pPath)
        {
            ChooserOrThrow();
            string tTarget = Path.Combine(Application.persistentDataPath, EtceteraAndroid.AlbumChooserPictureName + Path.GetExtension(pPath));
            Directory.CreateDirectory(Application.persistentDataPath);
            File.Copy(pPath, tTarget, true);
            EtceteraAndroid.AlbumChooserIsShowing = false;
            albumChooserSucceededEvent?.Invoke(tTarget);
        }

        /// <summary>Host side: the user closes the album picker.</summary>
        public static void CancelAlbumChooser()
        {
            ChooserOrThrow();
            EtceteraAndroid.AlbumChooserIsShowing = false;
            albumChooserCancelledEvent?.Invoke();
        }

        private static EtceteraAlert ShowingAlertOrThrow()
        {
            if (EtceteraAndroid.ShowingAlert == null)
            {
                throw new InvalidOperationException("No alert is showing");
            }
            return EtceteraAndroid.ShowingAlert;
        }

        private static void ChooserOrThrow()
        {
            if (!EtceteraAndroid.AlbumChooserIsShowing)
            {
                throw new InvalidOperationException("The album chooser is not showing");
            }
        }
    }
}

/*
 * Lets the player send a bug report by email. Opening the menu captures a screenshot and pauses
 * time, and two toggles choose whether the screenshot and a save file go with the report. Sending
 * builds an HTML mail from the player's text, the runtime log and hardware details. The send runs
 * synchronously on the main thread, inside a coroutine that shows a disclaimer panel around it. On
 * success the menu closes at once; on failure an error panel stays up for 400 frames before the
 * menu closes.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System;
using System.IO;
using UnityEngine.UI;

public class bugReporter : MonoBehaviour
{
    /// <summary>
    /// Copied from the menu's active state at the end of each toggle, so other code can tell
    /// whether the menu is open.
    /// </summary>
    public static bool reporting = false;
    
    public GameObject oops;
    public GameObject disclaimer;
    public GameObject bugMenu;
    public GameObject mrker1;
    public GameObject mrker2;
    public InputField txt;

    /// <summary>
    /// Set when sending throws, so sendingReport leaves closing the menu to timeOut.
    /// </summary>
    bool oopsed;

    private bool showScreen = true;
    private bool giveFile = true;

    private string from = "debugging@reports.example";
    private string password = "SMTP_PASSWORD_PLACEHOLDER";
    public string smtp;
    private string to = "bugs@reports.example";
    private string email = string.Empty;
    private string filepath = string.Empty;

    public void toggleBugReporter()
    {
        StartCoroutine(toggleMenu());
    }

    /// <summary>
    /// The screenshot is taken only when opening. CaptureScreenshot writes the image at the end of
    /// the frame, so the one-frame yield before showing the menu keeps the menu out of the image.
    /// </summary>
    IEnumerator toggleMenu()
    {
        if (!bugMenu.activeSelf)
        {
            filepath = Application.persistentDataPath + "/debugscreenshot.png";
            ScreenCapture.CaptureScreenshot(filepath);
            Time.timeScale = 0;
            builderUI.self.toggleSpeed();
        }
        yield return null;
        bugMenu.SetActive(!bugMenu.activeSelf);
        // The markers are re-synced on each toggle, so they match the flags even after the menu
        // was hidden.
        mrker1.SetActive(showScreen);
        mrker2.SetActive(giveFile);
        reporting = bugMenu.activeSelf;
    }

    public void toggleScreen()
    {
        showScreen = !showScreen;
        mrker1.SetActive(showScreen);
    }

    public void toggleSavefile()
    {
        giveFile = !giveFile;
        mrker2.SetActive(giveFile);
    }

    public void sendReport()
    {
        StartCoroutine(sendingReport());
    }

    IEnumerator sendingReport()
    {
        oopsed = false;
        disclaimer.SetActive(true);
        // Yield so the disclaimer is drawn before SendEmail blocks the frame.
        yield return null;
        SendEmail();
        yield return null;
        disclaimer.SetActive(false);
        yield return null;
        // The menu is still open here, so this toggle closes it.
        if (!oopsed)
        {
            toggleBugReporter();
        }
    }

    void SendEmail()
    {
        try {
            // Disposing the message, image and client closes the screenshot and save files they
            // hold open, whether or not the send succeeds.
            using MailMessage mail = new MailMessage();
            using LinkedResource image = new LinkedResource(filepath);
            image.ContentId = Guid.NewGuid().ToString();

            mail.From = new MailAddress(from);
            mail.To.Add(to);
            mail.Subject = "Bug report at " + DateTime.UtcNow;
            // Placeholders: {0} is the inline image's content id, {1} the player's text, {2} the
            // runtime log and {3} the hardware summary.
            mail.Body = string.Format("Bug report:<br/>{1}<br/><br/>Player Log:<br/>{2}<br/><br/><hr>{3}<br/><hr><img src=\"cid:{0}\" />", image.ContentId, txt.text, runTimeLog.self.txt.text, GetHardwareInfo());
            mail.IsBodyHtml = true;
            if (showScreen)
            {
                Attachment inline_image = new Attachment(filepath, "image/png");
                inline_image.ContentDisposition.Inline = true;
                // The body's img tag names this part by its content id.
                inline_image.ContentId = image.ContentId;
                mail.Attachments.Add(inline_image);
            }
            if (giveFile)
            {
                // Saves the game, then writes it under the name "Bug Report". The attachment reads
                // the file with that name and the "[MSSAVE]" prefix from the persistent data
                // folder.
                dataController.saveGameData();
                dataController.saveGameDataToFile("Bug Report");
                Attachment savefile = new Attachment(Path.Combine(Application.persistentDataPath, "[MSSAVE]Bug Report"));
                savefile.ContentDisposition.Inline = true;
                mail.Attachments.Add(savefile);
            }
            using SmtpClient client = new SmtpClient(smtp);
            // Port 587 with EnableSsl makes SmtpClient upgrade the connection with STARTTLS.
            client.Port = 587;
            client.EnableSsl = true;
            client.Credentials = new NetworkCredential(from, password);
            // Applies to the whole process and replaces any earlier callback; a certificate passes
            // only when it has no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (object obj, X509Certificate cert, X509Chain chain, SslPolicyErrors sslerrors) => { return sslerrors == SslPolicyErrors.None; };
            client.Send(mail);
        } catch (Exception e)
        {
            runTimeLog.self.log(e.Message);
            oops.SetActive(true);
            oopsed = true;
            StartCoroutine(timeOut());
        }
    }

    /// <summary>
    /// Waits 400 frames (about 6.7 seconds at 60 fps), then hides both panels and closes the
    /// still-open menu.
    /// </summary>
    IEnumerator timeOut()
    {
        for (int i=0; i<400; i++)
        {
            yield return null;
        }
        oops.SetActive(false);
        disclaimer.SetActive(false);
        toggleBugReporter();
    }

    string GetHardwareInfo()
    {
        //Returns data about the user's hardware and system.
        return "Graphics Device Name: " + SystemInfo.graphicsDeviceName + "<br/>" +
                              "Graphics Device Type: " + SystemInfo.graphicsDeviceType.ToString() + "<br/>" +
                              "Graphics Device Version: " + SystemInfo.graphicsDeviceVersion + "<br/>" +
                              "Graphics Memory Size: " + MBtoGB(SystemInfo.graphicsMemorySize) + "<br/>" +
                              "Graphics Shader Level: " + ShaderLevel(SystemInfo.graphicsShaderLevel) + "<br/>" +
                              "Maximum Texture Size: " + SystemInfo.maxTextureSize + "px<br/>"+
                              "Operating System: " + SystemInfo.operatingSystem + "<br/>"+
                              "Processor Type: " + SystemInfo.processorType + "<br/>"+
                              "Processor Count: " + SystemInfo.processorCount + "<br/>"+
                              "Processor Frequency: " + SystemInfo.processorFrequency + "<br/>"+
                              "System Memory Size: " + MBtoGB(SystemInfo.systemMemorySize) + "<br/>"+
                              "Screen Size: " + Screen.width.ToString() + "x" + Screen.height.ToString();
    }

    string MBtoGB(int mb)
    {
        // Rounds up, so 3000 MB gives 2.93 and prints "3GB", and 512 MB prints "1GB".
        return Mathf.Ceil(mb/1024f) + "GB";
    }

    /// <summary>
    /// Any level not listed, such as 35 or 45, returns an empty string, which leaves that hardware
    /// line with no value.
    /// </summary>
    string ShaderLevel(int level)
    {
        switch (level)
        {
            case 20:
                return "Shader Model 2.x";
            case 30:
                return "Shader Model 3.0";
            case 40:
                return "Shader Model 4.0 ( DX10.0 )";
            case 41:
                return "Shader Model 4.1 ( DX10.1 )";
            case 50:
                return "Shader Model 5.0 ( DX11.0 )";
        }
        return string.Empty;
    }
}

/*
 * Collects player feedback in a menu that pauses the game, then emails it with a screenshot and a
 * report of where the player is. Opening the menu sets timeScale to 0. SendMail starts a coroutine
 * that captures the screen, saves it as a PNG under persistentDataPath, attaches that file and
 * sends it over SMTP on port 587 with SSL. The body joins the typed text with the chunk names
 * around the player, the last clicked day and the next checkpoint. Whether sending succeeds or
 * throws, the menu closes, the field is cleared and time resumes. The button is shown only when
 * SelneVan.IsActive() returns true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackButton : MonoBehaviour
{
    [Header("Mail From Data")]
    public string mailFrom;
    public string mailPass;

    [Header("Mail To Data")]
    public string mailTo;
    public string mailSubject;

    public GameObject chunksParent;
    public GameObject feedbackMenu;
    public InputField feedbackField;

    private void Start()
    {
        // Hidden unless SelneVan.IsActive().
        gameObject.SetActive(SelneVan.IsActive());
    }

    public void PressFeedbackButton()
    {
        OpenFeedbackMenu();
    }

    public void PressCloseButton()
    {
        CloseFeedbackMenu();
    }

    public void SendMail()
    {
        Debug.Log("START MAIL");
        StartCoroutine(_SendMail());
    }

    public IEnumerator _SendMail()
    {
        // WaitForEndOfFrame does not depend on timeScale, so the coroutine still resumes while the
        // open menu has paused time, and GrabScreen runs after the frame has rendered.
        yield return new WaitForEndOfFrame();

        Texture2D texture = ShareScreen.instance.GrabScreen();
        byte[] data = texture.EncodeToPNG();
        // The name carries a timestamp to the second, so two sends within the same second share a
        // name and the second write replaces the first file.
        string imageName = "Leapday_FeedbackButton_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
        string destination = System.IO.Path.Combine(Application.persistentDataPath, imageName);
        System.IO.File.WriteAllBytes(destination, data);

        System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();

        string finalSubject = mailSubject + " " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string finalBody    = feedbackField.text + GetBody();

        mail.From = new System.Net.Mail.MailAddress(mailFrom);
        mail.To.Add(mailTo);
        mail.Subject = finalSubject;
        mail.Body = finalBody;

        System.Net.Mail.Attachment attachment;
        attachment = new System.Net.Mail.Attachment(destination);
        mail.Attachments.Add(attachment);

        System.Net.Mail.SmtpClient smtpServer = new System.Net.Mail.SmtpClient("smtp.gmail.com");
        smtpServer.Port = 587;
        smtpServer.Credentials = new System.Net.NetworkCredential(mailFrom, mailPass);
        smtpServer.EnableSsl = true;

        // A failure is only logged. Control still reaches CloseFeedbackMenu, so the typed text is
        // discarded either way.
        try
        {
            Debug.Log("SEND MAIL");
            smtpServer.Send(mail);
        }
        catch (System.Exception ex)
        {
            Debug.Log("MAIL ERROR: " + ex.GetBaseException());
        }

        CloseFeedbackMenu();
    }

    private void OpenFeedbackMenu()
    {
        feedbackMenu.SetActive(true);
        // Gameplay driven by scaled time stays frozen while the menu is up; CloseFeedbackMenu
        // restores a scale of 1.
        Time.timeScale = 0;
    }

    private void CloseFeedbackMenu()
    {
        feedbackMenu.SetActive(false);
        feedbackField.text = string.Empty;
        Time.timeScale = 1;
    }

    private string GetBody()
    {
        ChunkName chunkNames = GetCurrentChunkName();
        // The body is laid out as the chunk block, the day, a dashed separator, then the next
        // checkpoint that Level finds for the chunks parent.
        return chunkNames.GetStrings() + "\nLevel Day: " + GetLevelDay() + "\n------------------------------\nNext Checkpoint: " + Level.instance.GetNextCheckpoint(chunksParent.transform);
    }

    private string GetLevelDay()
    {
        return Globals.lastClickedDay.ToString("dd-MM-yyyy");
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private ChunkName GetCurrentChunkName()
    {
        // Walks the chunks from last to first and returns the first one whose local y, shifted by
        // -8000, lies below the player's local y. Example: offsets 0, 500 and 1000 give thresholds
        // -8000, -7500 and -7000. A player at -7200 fails index 2 and matches index 1. If nothing
        // matches, index 0 is used.
        float initialHeight = -8000f;
        TileMap[] chunks = chunksParent.GetComponentsInChildren<TileMap>();

        for (int index = chunks.Length - 1; index >= 0;  index--)
        {
            float chunkY = initialHeight + chunks[index].transform.localPosition.y;

            if(Player.instance.transform.localPosition.y > chunkY)
            {
                return GetChunkNameByIndex(index, chunks);
            }
        }

        return GetChunkNameByIndex(0, chunks);
    }

    private ChunkName GetChunkNameByIndex(int currentIndex, TileMap[] _chunks)
    {
        // The first and last entries get placeholder text in place of the neighbour they lack.
        if(currentIndex == 0)
        {
            return new ChunkName(_chunks[currentIndex].name, "No Previous Chunk", _chunks[currentIndex +1].name);
        }

        if(currentIndex == _chunks.Length-1)
        {
            return new ChunkName(_chunks[currentIndex].name, _chunks[currentIndex -1].name, "No Next Chunk");
        }

        return new ChunkName(_chunks[currentIndex].name, _chunks[currentIndex - 1].name, _chunks[currentIndex + 1].name);
    }

    /// <summary>
    /// Holds three chunk names; GetStrings formats them with double-asterisk labels and tab
    /// alignment.
    /// </summary>
    public struct ChunkName
    {
        string current;
        string previous;
        string next;

        public ChunkName(string _current, string _previous, string _next)
        {
            current     = _current;
            previous    = _previous;
            next        = _next;
        }

        public string GetStrings()
        {
            return "\n\n**Current Chunk:**\t" + current + "\n**Previous Chunk:**\t" + previous + "\n**Next Chunk:**\t\t" + next;
        }
    }
}

/*
 * Runs the bug reporter through the menus of a new game. With a MailServer writing under the data
 * folder, the test checks that exactly one mail arrives. That mail must carry the typed text, the
 * line logged at start, and two attachments identical to files of the same names on disk. With no
 * server listening, the reporter instead shows the Oops window and logs the failure, and both
 * windows close on their own.
 */
using System;
using System.IO;
using System.Linq;
using MimeKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The bug reporter in a new game, sending to the local mail server on this machine (SMTP_HOST).
/// </summary>
public class BugReportTests
{
	string dataPath;

	void StartGame()
	{
		Environment.SetEnvironmentVariable("SMTP_HOST", "localhost");
		Play.NewGame();
		dataPath = Application.persistentDataPath;
		// This line must later appear in the mail body, proving the run-time log is sent.
		runTimeLog.self.log("Meteor struck the hull");
	}

	void SendReport(string text)
	{
		Engine.Click(Engine.Find("Menu"));
		Engine.Frame();
		Engine.Click(Engine.Find("ReportBug"));
		Engine.Frame();
		Engine.Frame();
		Engine.Find("BugText").GetComponent<InputField>().text = text;
		Engine.Click(Engine.Find("SendReport"));
		// Ten frames give the send time to finish before the mail or the popup is checked.
		for (int i = 0; i < 10; i++) Engine.Frame();
	}

	[Fact]
	public void ReportArrivesWithTextLogLineScreenshotAndSave()
	{
		StartGame();
		using (MailServer server = new MailServer(Path.Combine(dataPath, "mail")))
		{
			SendReport("The crew walks through walls");

			MimeMessage mail = MimeMessage.Load(new MemoryStream(Assert.Single(server.Received)));
			Assert.Contains("The crew walks through walls", mail.HtmlBody);
			Assert.Contains("Meteor struck the hull", mail.HtmlBody);
			MimePart[] files = mail.BodyParts.OfType<MimePart>().Where(p => p.FileName != null).ToArray();
			Assert.Equal(new[] { "debugscreenshot.png", "[MSSAVE]Bug Report" }, files.Select(p => p.FileName));
			for (int i = 0; i < files.Length; i++)
			{
				MemoryStream sent = new MemoryStream();
				files[i].Content.DecodeTo(sent);
				// Each attachment's decoded bytes must equal the file of that name in the data
				// folder, so the screenshot and save go out as written to disk.
				Assert.Equal(File.ReadAllBytes(Path.Combine(dataPath, files[i].FileName)), sent.ToArray());
			}
			Assert.Null(Engine.Find("BugMenu"));
		}
	}

	[Fact]
	public void NoServerShowsOopsThenClosesMenu()
	{
		StartGame();
		SendReport("The crew walks through walls");

		Assert.NotNull(Engine.Find("Oops"));
		Assert.Equal("Failure sending mail.", runTimeLog.self.txt.text);
		// The Oops popup is left to close by itself over these frames; nothing clicks it.
		for (int i = 0; i < 400; i++) Engine.Frame();
		Assert.Null(Engine.Find("Oops"));
		Assert.Null(Engine.Find("BugMenu"));
	}
}

/*
 * These xUnit tests drive the TextLCD component and its skin against a SharedDictionaryServer,
 * which publishes an LCD under LCD. They check attaching, reading the entries and writes, and
 * which text changes are reported. ShowWrittenText makes the server echo display/set into display
 * along with the writer's sender. That echo lets the tests tell the component's own text apart
 * from text that another client writes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MeldaRel.Networking;
using Xunit;

namespace MeldaRel.SharedPhidgets.Tests
{
	public class TextLCDTests : ServerTest
	{
		/// <summary>
		/// TextChange handlers fill this list under a lock, because they may run off the test's
		/// thread while Texts reads it.
		/// </summary>
		private readonly List<string> texts = new List<string>();

		private TextLCD NewLCD()
		{
			TextLCD lcd = new TextLCD(container);
			lcd.TextChange += delegate(object sender, TextLCDEventArgs e) { lock (texts) texts.Add(e.Text); };
			return lcd;
		}

		private string[] Texts()
		{
			lock (texts)
				return texts.ToArray();
		}

		/// <summary>
		/// As the device server stand-in does, the server shows at display what a client writes
		/// to display/set.
		/// </summary>
		private void ShowWrittenText()
		{
			server.ClientWrote += delegate(string path, object value, string sender)
			{
				if (path == LCD + "display/set")
					server.Set(LCD + "display", value, sender);
			};
		}

		[Fact]
		public void AnLCDAttachesFromAChangeReadsItsEntriesAndDetachesOnRemoval()
		{
			PublishLCD(false);
			Connect();
			TextLCD lcd = NewLCD();
			server.Set(LCD + "attached", true);
			WaitFor(() => lcd.Attached, "the attach");
			// The LCD is published with the backlight off, yet it reads true, and a write of true
			// is expected, so attaching turns the backlight on.
			Assert.Equal(new object[] { 2, 20, "Hello", true, true }, new object[] { lcd.NumRows, lcd.NumColumns, lcd.Display, lcd.Backlight, lcd.CursorBlink });
			WaitFor(() => true.Equals(Written(LCD + "backlight")), "the backlight to turn on");

			lcd.CursorBlink = false;
			WaitFor(() => false.Equals(Written(LCD + "cursorblink")), "the cursor blink write");

			server.Remove(LCD + "attached");
			WaitFor(() => !lcd.Attached, "the detach");
		}

		[Fact]
		public void OwnTextIsShownButNotReportedBackWhileAnotherClientsTextIs()
		{
			ShowWrittenText();
			PublishLCD(true);
			Connect();
			TextLCD lcd = NewLCD();
			Assert.True(lcd.Attached);
			// The LCD's own text reaches display through the echo, but the final assertion shows
			// that it raises no TextChange.
			lcd.Display = "mine";
			WaitFor(() => lcd.Display == "mine", "the LCD to show the text");

			// A second client with its own SharedDictionary writes display/set, so the echoed text
			// carries a sender other than this component's.
			SharedDictionary other = new SharedDictionary();
			other.Url = server.Url;
			other.Open();
			WaitFor(() => other.Status == ConnectionStatus.Connected, "the other client");
			other[LCD + "display/set"] = "theirs";
			// Once as display/set, once as the display that shows it.
			WaitFor(() => Texts().Length == 2, "their text");
			// A value set by the server without a sender is reported as well.
			server.Set(LCD + "display", "shown");
			WaitFor(() => Array.IndexOf(Texts(), "shown") >= 0, "the text the LCD shows");
			other.Close();
			Assert.Equal(new[] { "theirs", "theirs", "shown" }, Texts());
		}

		[Fact]
		public void TheSkinShowsTheLCDAndSetsIt()
		{
			ShowWrittenText();
			PublishLCD(true);
			Connect();
			TextLCDSkin skin = Show(new TextLCDSkin());
			// The skin is shown before it gets the LCD, so it must fill in its fields once the LCD
			// is handed to it.
			skin.TextLCD = NewLCD();
			GroupBox box = Field<GroupBox>(skin, "textLCDGroupBox");
			TextBox text = Field<TextBox>(skin, "textBoxDisplay");
			CheckBox backlight = Field<CheckBox>(skin, "checkBoxBacklight");
			Assert.Equal("Text LCD - Serial# 34567", box.Text);
			Assert.True(box.Enabled);
			Assert.Equal("Hello", text.Text);
			Assert.True(backlight.Checked);

			server.Set(LCD + "display", "from the LCD");
			WaitFor(() => text.Text == "from the LCD", "the new text");

			text.Text = "typed";
			Field<Button>(skin, "buttonSetDisplay").PerformClick();
			WaitFor(() => "typed".Equals(Written(LCD + "display/set")), "the display write");
			// OnClick is raised by reflection, and it toggles the checkbox from true to false
			// before the backlight write is checked.
			Call(backlight, typeof(CheckBox), "OnClick", EventArgs.Empty);
			Assert.False(backlight.Checked);
			WaitFor(() => false.Equals(Written(LCD + "backlight")), "the backlight write");

			server.Set(LCD + "attached", false);
			WaitFor(() => box.Text == "Text LCD - Not Attached", "the detach");
			Assert.False(box.Enabled);
		}
	}
}

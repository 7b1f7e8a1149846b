/*
 * Drives the main menu through a GameHost that writes its reports into a StringWriter, using text
 * commands such as click, wait and screen. Each test starts a new host, lets it run briefly, and
 * stops it afterwards. screen() clears the writer before asking for a report, so the text it
 * returns holds only that report. The tests match drawn items, music state and browser requests in
 * that text, and check resource lookup through Application.GetResourceStream.
 */
using System;
using System.IO;
using System.Windows;
using StickRun.Host;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// The main menu, driven through the host as the program runs it: App, Startup, frames, input
    /// lines and the `screen` report. The game and the stand-in keep static state, so tests that
    /// start the game share the "Game" collection and never run side by side.
    /// </summary>
    [Collection("Game")]
    public class MenuTests : IDisposable
    {
        private readonly StringWriter m_output = new StringWriter();
        private readonly GameHost m_host;

        public MenuTests()
        {
            m_host = new GameHost(m_output);
            m_host.Start();
            // Lets the host run for a moment so the menu is up before any test reads or clicks it.
            m_host.Execute("wait 0.1");
        }

        public void Dispose()
        {
            m_host.Stop();
        }

        private string screen()
        {
            // Dropping earlier output keeps text from the constructor or from past commands out of
            // this report.
            m_output.GetStringBuilder().Clear();
            m_host.Execute("screen");
            return m_output.ToString();
        }

        [Fact]
        public void StartShowsTheMainMenu()
        {
            // Each expected line gives kind, position, z order, then size and image or the text,
            // in the form the screen report prints.
            string s = screen();
            Assert.Contains("rect 114,40 z=0 572x61 image=data/Logo.png", s);
            Assert.Contains("text 300,186 z=6 \"Deathmatch 1\"", s);
            Assert.Contains("text 300,226 z=6 \"Deathmatch 2\"", s);
            Assert.Contains("text 580,446 z=6 \"X360 Demo\"", s);
            Assert.Contains("text 10,306 z=6 \"Music: On\"", s);
            Assert.Contains("text 10,346 z=6 \"SFX: On\"", s);
            Assert.Contains("text 0,375 z=0 \"Like this? Try '", s);
            Assert.Contains("text 20,375 z=0 \"BETA Version 1.0\"", s);
            Assert.Matches("music http://\\S+/menu\\.mp3 Playing", s);
        }

        [Fact]
        public void MusicButtonStopsAndRestartsTheMusic()
        {
            // The click lands 90 px right of and 10 px below the top-left of the "Music: On" text
            // at 10,306; a second click must turn the music back on.
            m_host.Execute("click 100 316");
            string off = screen();
            Assert.Contains("\"Music: Off\"", off);
            Assert.Contains("music none", off);

            m_host.Execute("click 100 316");
            string on = screen();
            Assert.Contains("\"Music: On\"", on);
            Assert.Matches("music http://\\S+/menu\\.mp3 Playing", on);
        }

        [Fact]
        public void SfxButtonTurnsTheSoundCuesOffAndOn()
        {
            // The SFX label sits 40 px below the music label; the toggle must show both in its
            // label and in the static AudioManager.m_sfx flag, and the second click leaves that
            // flag on, as other tests expect to find it.
            m_host.Execute("click 100 356");
            Assert.Contains("\"SFX: Off\"", screen());
            Assert.False(AudioManager.m_sfx);

            m_host.Execute("click 100 356");
            Assert.Contains("\"SFX: On\"", screen());
            Assert.True(AudioManager.m_sfx);
        }

        [Fact]
        public void DemoButtonSendsTheBrowserToTheMarketplace()
        {
            // Clicks inside the "X360 Demo" text at 580,446; the host reports the page it would
            // open as a browser line.
            m_host.Execute("click 680 456");
            Assert.Matches("browser http://marketplace\\.xbox\\.com/\\S+", screen());
        }

        [Fact]
        public void ResourcesMatchEachPathPartIgnoringCaseAndAMissingOneIsNull()
        {
            Assert.Contains("image=data/Logo.png", screen());
            // Every path part is cased differently from the file on disk, yet the lookup must open
            // the real data/Logo.png.
            var info = Application.GetResourceStream(new Uri("DATA/logo.PNG", UriKind.Relative));
            Assert.NotNull(info);
            Assert.EndsWith(Path.Combine("data", "Logo.png"), ((FileStream)info.Stream).Name);
            // Closing the stream releases the file handle.
            info.Stream.Dispose();
            // A missing file and a missing folder must both give null rather than throw.
            Assert.Null(Application.GetResourceStream(new Uri("data/no_such_file.png", UriKind.Relative)));
            Assert.Null(Application.GetResourceStream(new Uri("no_such_folder/Logo.png", UriKind.Relative)));
        }
    }
}

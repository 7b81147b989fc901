/*
 * Drives the player the way its page does, doing every read and touch of it on the UI thread and
 * blocking the test until that queued work has run. Each test writes its own media file into a new
 * temporary folder, asks the player to play it, and waits until the media element reports Playing.
 * It then compares a one-line summary of the page, or checks the time, slider and position. Waits
 * poll up to 1500 times, 20 ms apart, which is about 30 seconds, before failing.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using solbeBex.Utility.Extensions;

namespace solbeBex.Client.Presentation.Multimedia.Players.Tests
{
  public class jMusicPlayerTests
  {
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh player, though all
    /// players share the one dispatcher thread.
    /// </summary>
    private readonly jMusicPlayer _player = new jMusicPlayer();

    /// <summary>
    /// Queues a task that the UI thread runs inline. Result blocks here until it has run, and an
    /// exception thrown inside, such as a failed Assert, comes back wrapped in an
    /// AggregateException.
    /// </summary>
    private T On<T>(Func<T> read)
    {
      Task<T> task = new Task<T>(read);
      _player.Dispatcher.BeginInvoke(task.RunSynchronously);
      return task.Result;
    }

    private void On(Action act)
    {
      On<object>(() =>
      {
        act();
        return null;
      });
    }

    private void WaitFor(Func<bool> shown)
    {
      for (int tries = 0; !On(shown); tries++)
      {
        Assert.True(tries < 1500);
        Thread.Sleep(20);
      }
    }

    // The play image, bars, fail mark, slider enabled, total time and media state.
    private string Page()
    {
      // One call reads all six values, so they come from the same moment on the UI thread.
      return On(() => string.Join(" ", Path.GetFileName(((BitmapImage)_player.playStop.Source).UriSource.OriginalString),
        _player.playingPanel.Visibility, _player.failImage.Visibility, _player.curPosition.IsEnabled, _player.overAllTime.Text,
        _player.mainPlayer.CurrentState));
    }

    private static Uri TempFile(string name)
    {
      return new Uri(Path.Combine(Directory.CreateTempSubdirectory().FullName, name));
    }

    // Plays a new silent 16-bit mono WAV file of that many seconds until it is playing.
    private Uri Play(int seconds)
    {
      Uri file = TempFile("media.wav");
      using (BinaryWriter writer = new BinaryWriter(File.Create(file.LocalPath)))
      {
        writer.Write("RIFF"u8);
        // The data runs at 16000 bytes a second, so Play(10) writes 160000 zero bytes and a RIFF
        // size of 160036, which counts the 36 header bytes after the size field.
        writer.Write(36 + seconds * 16000);
        writer.Write("WAVEfmt "u8);
        foreach (int value in new[] { 16, 0x10001, 8000, 16000, 0x100002 })
          writer.Write(value);
        writer.Write("data"u8);
        writer.Write(seconds * 16000);
        writer.Write(new byte[seconds * 16000]);
      }
      On(() => _player.Play(file));
      WaitFor(() => _player.mainPlayer.CurrentState == MediaElementState.Playing);
      return file;
    }

    [Fact]
    public void PlayingANewFileShowsItsLengthAndPlays()
    {
      Play(10);
      Assert.Equal("play_Pause.png Visible Collapsed True 0:10 Playing", Page());
    }

    [Fact]
    public void ClickingThePlayImagePausesAndResumesAndIsIgnoredWithNoMedia()
    {
      On(_player.playStop.Click);
      Assert.Equal("play_Disabled.png Collapsed Collapsed False 0:00 Closed", Page());

      Play(10);
      On(_player.playStop.Click);
      Assert.Equal("play_Play.png Collapsed Collapsed True 0:10 Paused", Page());
      On(_player.playStop.Click);
      Assert.Equal("play_Pause.png Visible Collapsed True 0:10 Playing", Page());
    }

    [Fact]
    public void PlayingTheSameAddressAgainResumesIt()
    {
      Uri file = Play(10);
      On(_player.playStop.Click);
      // The same address in upper case counts as the same media: the player resumes, and Source
      // keeps the first Uri object.
      On(() => _player.Play(new Uri(file.AbsoluteUri.ToUpperInvariant())));
      Assert.Equal("play_Pause.png Visible Collapsed True 0:10 Playing", Page());
      Assert.Same(file, On(() => _player.mainPlayer.Source));
    }

    [Fact]
    public void TheTimeAndSliderFollowPlaybackEachSecond()
    {
      Play(10);
      WaitFor(() => _player.curTime.Text != "0:00");
      On(() =>
      {
        // Set on one tick: s seconds into 10 put the slider in [10 s, 10 s + 10).
        int seconds = int.Parse(_player.curTime.Text.Substring(2));
        Assert.InRange(_player.curPosition.Value, seconds * 10, seconds * 10 + 10);
        Assert.True(_player.mainPlayer.Position.TotalSeconds >= seconds);
      });
    }

    [Fact]
    public void SeekingWithTheSliderMovesThePosition()
    {
      Play(10);
      On(() =>
      {
        _player.curPosition.Value = 50;
        _player.curPosition.Click();
      });
      // On the tenfold scale the previous test checks, 50 maps to 5 s of the 10-second file; the
      // upper bound allows for time passing before the read.
      Assert.InRange(On(() => _player.mainPlayer.Position.TotalSeconds), 5, 6);
      WaitFor(() => _player.curTime.Text != "0:00");
      Assert.Equal(50, On(() => _player.curPosition.Value));
    }

    [Fact]
    public void TheEndOfTheMediaLeavesItPaused()
    {
      Play(1);
      WaitFor(() => _player.mainPlayer.CurrentState == MediaElementState.Paused);
      Assert.Equal("play_Play.png Collapsed Collapsed True 0:01 Paused", Page());
    }

    [Fact]
    public void AFileThatFailsShowsTheFailMarkUntilOneOpens()
    {
      Uri file = TempFile("text.wav");
      File.WriteAllText(file.LocalPath, "not media");
      On(() => _player.Play(file));
      WaitFor(() => _player.failImage.Visibility == Visibility.Visible);
      Assert.Equal("play_Disabled.png Collapsed Visible False 0:00 Closed", Page());

      Play(10);
      Assert.Equal("play_Pause.png Visible Collapsed True 0:10 Playing", Page());
    }

    [Fact]
    public void TimesShowAsMinutesOrHours()
    {
      Assert.Equal("2:05", TimeSpan.FromSeconds(125).ToHHMMSS());
      Assert.Equal("1:02:05", TimeSpan.FromSeconds(3725).ToHHMMSS());
    }
  }
}

/*
 * A user control that plays one audio address through the mainPlayer media element and mirrors its
 * progress in a slider and two time labels. Assigning State restyles the play button, time labels,
 * slider and animated panel before storing the new value, so every transition goes through that
 * setter. Play sets the source, and the opened handler then starts playback. A one-second
 * thread-pool timer marshals to the dispatcher to advance the slider. Two public flags keep timer
 * updates from fighting a slider drag. Loading and unloading the control resume and suspend the
 * timer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using solbeBex.Utility.Extensions;

namespace solbeBex.Client.Presentation.Multimedia.Players
{
  public partial class jMusicPlayer : UserControl
  {
    #region Fields

    /// <summary>
    /// Created only outside the designer, so it stays null there, which is why loaded and unloaded
    /// use null-conditional calls.
    /// </summary>
    private System.Threading.Timer _timer;
    private jMusicPlayerState _state = jMusicPlayerState.NoMedia;

    #endregion

    #region Public Properties

    /// <summary>
    /// The Playing branch reads NaturalDuration, so it is entered only from the opened handler or
    /// from a paused, already opened media element.
    /// </summary>
    private jMusicPlayerState State
    {
      get
      {
        return _state;
      }
      set
      {
        switch (value)
        {
          case jMusicPlayerState.NoMedia:
            // Clears both time labels and disables and zeroes the slider, so no stale progress
            // stays visible.
            playStop.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/play_Disabled.png", UriKind.RelativeOrAbsolute));
            curTime.Text = "0:00";
            overAllTime.Text = "0:00";
            curPosition.IsEnabled = false;
            playingPanel.Visibility = Visibility.Collapsed;
            curPosition.Value = 0;
            break;
          case jMusicPlayerState.Playing:
            playStop.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/play_Pause.png", UriKind.RelativeOrAbsolute));
            curPosition.IsEnabled = true;
            overAllTime.Text = mainPlayer.NaturalDuration.TimeSpan.ToHHMMSS();
            failImage.Visibility = Visibility.Collapsed;
            ShowPlaying();
            break;
          case jMusicPlayerState.Paused:
            curPosition.IsEnabled = true;
            playStop.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/play_Play.png", UriKind.RelativeOrAbsolute));
            HidePlaying();
            break;
        }

        _state = value;
      }
    }

    #endregion

    #region Events

    #endregion

    #region Constructors

    public jMusicPlayer()
    {
      this.InitializeComponent();

      if (!DesignerProperties.IsInDesignTool)
      {
        // The control itself is the timer state, so the static callback needs no captured
        // instance; the first tick comes after one second and then every second.
        _timer = new System.Threading.Timer(player => UpdatePosition((jMusicPlayer)player), this,
          new TimeSpan(0, 0, 1), new TimeSpan(0, 0, 1));
      }
    }

    private static void UpdatePosition(jMusicPlayer player)
    {
      // Timer callbacks run on a thread-pool thread, so every control access is marshalled to the
      // UI thread.
      player.Dispatcher.BeginInvoke(() =>
      {
        if (player.State == jMusicPlayerState.Playing)
          if (player.mainPlayer.CurrentState == MediaElementState.Playing)
          {
            // While the slider is held down, its value is left alone so the drag is not
            // overwritten; right after a seek, one tick is skipped and the flag is cleared.
            if (!player.IsSeekingStarted)
              if (!player.IsSeeking)
              {
                double pos = player.mainPlayer.Position.TotalSeconds / player.mainPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                // For example, 30 s into a 120 s track gives 0.25, which on a 0 to 100 slider is
                // 25.
                player.curPosition.Value = pos * (player.curPosition.Maximum - player.curPosition.Minimum);
              }
              else
              {
                player.IsSeeking = false;
              }

            // The elapsed-time label keeps updating even while the slider is being dragged.
            player.curTime.Text = player.mainPlayer.Position.ToHHMMSS();
          }
      });
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Set by seekToMedia on release and cleared by the next timer tick.
    /// </summary>
    public bool IsSeeking = false;
    public bool IsSeekingStarted = false;

    #endregion

    #region Implementation

    public void Play(Uri file)
    {
      if (file != null)
      {
        // A different address, compared case-insensitively, loads new media; playback then starts
        // in the opened handler. Passing the same address reloads failed media and only resumes
        // it if it is paused.
        if (State == jMusicPlayerState.NoMedia || mainPlayer.Source == null || mainPlayer.Source.AbsoluteUri == null || file.AbsoluteUri.ToUpper() != mainPlayer.Source.AbsoluteUri.ToUpper())
        {
          ShowPlaying();
          mainPlayer.Source = file;
        }
        else
        {
          // The same address while already playing does nothing.
          if (mainPlayer.CurrentState == MediaElementState.Paused)
          {
            mainPlayer.Play();
            State = jMusicPlayerState.Playing;
            ShowPlaying();
          }
        }
      }
    }

    private void media_Ended(object sender, RoutedEventArgs e)
    {
      // The button returns to Play without rewinding, so playing again continues from the media
      // element's current position.
      State = jMusicPlayerState.Paused;
    }

    private void media_Failed(object sender, ExceptionRoutedEventArgs e)
    {
      // NoMedia makes the next Play call reload the address, even if it is unchanged.
      State = jMusicPlayerState.NoMedia;
      failImage.Visibility = Visibility.Visible;
    }

    private void ShowPlaying()
    {
      playingPanel.Visibility = Visibility.Visible;
      PlayPlaying.Begin();
    }

    private void HidePlaying()
    {
      playingPanel.Visibility = Visibility.Collapsed;
      PlayPlaying.Stop();
    }

    #endregion

    private void playStop_Clicked(object sender, MouseButtonEventArgs e)
    {
      switch (_state)
      {
        case jMusicPlayerState.Playing:
          mainPlayer.Pause();
          State = jMusicPlayerState.Paused;
          break;
        case jMusicPlayerState.Paused:
          mainPlayer.Play();
          State = jMusicPlayerState.Playing;
          break;
        case jMusicPlayerState.NoMedia:
          break;
      }
    }

    private void opened(object sender, RoutedEventArgs e)
    {
      mainPlayer.Play();
      failImage.Visibility = Visibility.Collapsed;
      State = jMusicPlayerState.Playing;
    }

    /// <summary>
    /// Runs on slider release; for example, a value of 50 on a 0 to 100 slider over 200 s seeks to
    /// 100 s.
    /// </summary>
    private void seekToMedia(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // Cleared before the state check, so the timer resumes even when no seek happens.
      IsSeekingStarted = false;
      if (mainPlayer.CurrentState == MediaElementState.Playing || mainPlayer.CurrentState == MediaElementState.Paused)
      {
        mainPlayer.Position = TimeSpan.FromSeconds(curPosition.Value / (curPosition.Maximum - curPosition.Minimum) * mainPlayer.NaturalDuration.TimeSpan.TotalSeconds);
        IsSeeking = true;
      }
    }

    private void seekToMediaStarted(object sender, MouseButtonEventArgs e)
    {
      IsSeekingStarted = true;
    }

    private void loaded(object sender, RoutedEventArgs e)
    {
      _timer?.Change(new TimeSpan(0, 0, 1), new TimeSpan(0, 0, 1));
    }

    /// <summary>
    /// Stops ticks while the control is out of the visual tree; loaded restarts them with the
    /// original one-second schedule.
    /// </summary>
    private void unloaded(object sender, RoutedEventArgs e)
    {
      _timer?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
    }
  }

  internal enum jMusicPlayerState
  {
    NoMedia,
    Playing,
    Paused
  }
}

// The part Silverlight's build generates from jMusicPlayer.xaml, kept in step with the XAML by hand.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace solbeBex.Client.Presentation.Multimedia.Players
{
  public partial class jMusicPlayer
  {
    internal Storyboard PlayPlaying;
    internal Grid LayoutRoot;
    internal Image playStop;
    internal TextBlock curTime;
    internal TextBlock overAllTime;
    internal Image failImage;
    internal StackPanel playingPanel;
    internal Image image;
    internal Image image1;
    internal Image image2;
    internal Slider curPosition;
    internal MediaElement mainPlayer;

    public void InitializeComponent()
    {
      Application.LoadComponent(this, new Uri("/jMusicPlayer;component/jMusicPlayer.xaml", UriKind.Relative));
      PlayPlaying = (Storyboard)FindName("PlayPlaying");
      LayoutRoot = (Grid)FindName("LayoutRoot");
      playStop = (Image)FindName("playStop");
      curTime = (TextBlock)FindName("curTime");
      overAllTime = (TextBlock)FindName("overAllTime");
      failImage = (Image)FindName("failImage");
      playingPanel = (StackPanel)FindName("playingPanel");
      image = (Image)FindName("image");
      image1 = (Image)FindName("image1");
      image2 = (Image)FindName("image2");
      curPosition = (Slider)FindName("curPosition");
      mainPlayer = (MediaElement)FindName("mainPlayer");
    }
  }
}

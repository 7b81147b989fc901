// The host page's part: plays a file, shows the control each second, acts on each line typed.
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using solbeBex.Client.Presentation.Multimedia.Players;

jMusicPlayer player = new jMusicPlayer();
Image playStop = (Image)player.FindName("playStop");
Slider slider = (Slider)player.FindName("curPosition");
string Text(string name) => ((TextBlock)player.FindName(name)).Text;
// Play goes through the dispatcher like every later touch of the control, so it runs on the one UI
// thread; the first argument becomes an absolute file address.
player.Dispatcher.BeginInvoke(() => player.Play(new Uri(Path.GetFullPath(args[0]))));

using Timer show = new Timer(_ => player.Dispatcher.BeginInvoke(() => Console.WriteLine("{0} / {1}  slider {2:0.#}  {3}  fail mark {4}",
  Text("curTime"), Text("overAllTime"), slider.Value, Path.GetFileName(((BitmapImage)playStop.Source).UriSource.OriginalString),
  ((Image)player.FindName("failImage")).Visibility)), null, 1000, 1000);

// Reading stops at end of input. A line of "p" presses the play image, and a line that parses as a
// number moves the slider there and then presses it, as a seek.
for (string line; (line = Console.ReadLine()) != null;)
{
  if (line.Trim() == "p")
    player.Dispatcher.BeginInvoke(playStop.Click);
  else if (double.TryParse(line, out double value))
    player.Dispatcher.BeginInvoke(() =>
    {
      slider.Value = value;
      slider.Click();
    });
}

// A stand-in for the Silverlight runtime: one UI thread, the page built from its XAML, the types the
// control uses; no drawing, no sound.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.ComponentModel
{
  public static class DesignerProperties
  {
    // This is never the designer.
    public static bool IsInDesignTool { get; }
  }
}

namespace System.Windows.Ink
{
  public class Stroke
  {
  }
}

namespace System.Windows.Threading
{
  public class Dispatcher
  {
    private static readonly BlockingCollection<Action> _actions = new BlockingCollection<Action>();

    // The one UI thread, which runs the queued actions in order.
    internal static readonly Dispatcher UI = new Dispatcher();

    private Dispatcher()
    {
      new Thread(() =>
      {
        foreach (Action action in _actions.GetConsumingEnumerable())
          action();
      }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Nothing is returned here, whereas Silverlight's BeginInvoke gives back a
    /// DispatcherOperation.
    /// </summary>
    public void BeginInvoke(Action action)
    {
      _actions.Add(action);
    }
  }
}

namespace System.Windows
{
  public enum Visibility
  {
    Visible,
    Collapsed
  }

  public record struct Duration(TimeSpan TimeSpan);

  public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

  public class RoutedEventArgs : EventArgs
  {
  }

  public class ExceptionRoutedEventArgs : RoutedEventArgs
  {
  }

  public class DependencyObject
  {
    public Dispatcher Dispatcher { get; } = Dispatcher.UI;
  }

  public class UIElement : DependencyObject
  {
    public Visibility Visibility { get; set; }

    public event MouseButtonEventHandler MouseLeftButtonDown;
    public event MouseButtonEventHandler MouseLeftButtonUp;

    // Stands in for the mouse: the left button pressed and released on this element. A disabled
    // control gets no input.
    public void Click()
    {
      if (this is Control control && !control.IsEnabled)
        return;
      MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
      MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
    }
  }

  public class FrameworkElement : UIElement
  {
    internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

    public object FindName(string name)
    {
      return Names.GetValueOrDefault(name);
    }
  }

  public static class Application
  {
    // Builds the XAML embedded in the component's assembly onto it; what the stand-in lacks is passed over.
    public static void LoadComponent(object component, Uri resourceLocator)
    {
      // The resource is looked up by the XAML file's name alone, whereas Silverlight resolves the
      // assembly and path given in the component address.
      using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(Path.GetFileName(resourceLocator.OriginalString)))
        Build(XElement.Load(stream), component, (FrameworkElement)component);
    }

    private static void Build(XElement element, object target, FrameworkElement component)
    {
      foreach (XAttribute attribute in element.Attributes())
      {
        EventInfo handler = target.GetType().GetEvent(attribute.Name.LocalName);
        PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
        if (attribute.Name.LocalName == "Name")
          component.Names[attribute.Value] = target;
        else if (handler != null)
          handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, attribute.Value));
        else if (property?.PropertyType == typeof(ImageSource))
          property.SetValue(target, new BitmapImage(new Uri(attribute.Value, UriKind.RelativeOrAbsolute)));
        else if (property != null)
          property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
      }

      foreach (XElement child in element.Elements())
      {
        Type type = typeof(Application).Assembly.GetTypes().FirstOrDefault(t => t.Name == child.Name.LocalName);
        // A property element such as UserControl.Resources holds elements of its own.
        if (type == null && child.Name.LocalName.Contains('.'))
          Build(child, target, component);
        // An element whose type is not found is skipped along with everything under it, whereas
        // Silverlight's XAML parser throws a XamlParseException.
        if (type == null)
          continue;

        object item = Activator.CreateInstance(type);
        Build(child, item, component);
        if (target is Panel panel)
          panel.Children.Add((UIElement)item);
        else if (item is UIElement content)
          ((UserControl)target).Content = content;
      }
    }
  }
}

namespace System.Windows.Input
{
  public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

  public class MouseButtonEventArgs : RoutedEventArgs
  {
  }
}

namespace System.Windows.Media
{
  public enum MediaElementState
  {
    Closed,
    Opening,
    Playing,
    Paused,
    Stopped
  }

  public abstract class ImageSource
  {
  }
}

namespace System.Windows.Media.Imaging
{
  public class BitmapImage(Uri uriSource) : ImageSource
  {
    public Uri UriSource { get; set; } = uriSource;
  }
}

namespace System.Windows.Media.Animation
{
  // Nothing is drawn, so a storyboard does nothing.
  public class Storyboard
  {
    public void Begin()
    {
    }

    public void Stop()
    {
    }
  }
}

namespace System.Windows.Controls
{
  public class Control : FrameworkElement
  {
    public bool IsEnabled { get; set; } = true;
  }

  public class UserControl : Control
  {
    public UIElement Content { get; set; }
  }

  public class Panel : FrameworkElement
  {
    public List<UIElement> Children { get; } = new List<UIElement>();
  }

  public class Grid : Panel
  {
  }

  public class StackPanel : Panel
  {
  }

  public class TextBlock : FrameworkElement
  {
    public string Text { get; set; }
  }

  public class Image : FrameworkElement
  {
    public ImageSource Source { get; set; }
  }

  public class Slider : Control
  {
    public double Minimum { get; set; }
    public double Maximum { get; set; }
    public double Value { get; set; }
  }

  // Stands in for the media device: opens a local file on the UI thread, reads its length with
  // TagLibSharp, and runs Position with the clock while playing.
  public class MediaElement : FrameworkElement
  {
    private readonly Timer _end;
    private TimeSpan _position;
    private DateTime _since;

    public MediaElement()
    {
      _end = new Timer(_ => Dispatcher.BeginInvoke(Ended));
    }

    public event RoutedEventHandler MediaOpened;
    public event RoutedEventHandler MediaEnded;
    public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

    public MediaElementState CurrentState { get; private set; }
    public Duration NaturalDuration { get; private set; }

    public Uri Source
    {
      get;
      set
      {
        field = value;
        _position = TimeSpan.Zero;
        CurrentState = MediaElementState.Opening;
        Dispatcher.BeginInvoke(() => Open(value));
      }
    }

    public TimeSpan Position
    {
      get
      {
        TimeSpan position = CurrentState == MediaElementState.Playing ? _position + (DateTime.UtcNow - _since) : _position;
        return position < NaturalDuration.TimeSpan ? position : NaturalDuration.TimeSpan;
      }
      set
      {
        _position = value;
        _since = DateTime.UtcNow;
        if (CurrentState == MediaElementState.Playing)
          _end.Change(NaturalDuration.TimeSpan - value, Timeout.InfiniteTimeSpan);
      }
    }

    public void Play()
    {
      TimeSpan position = Position;
      CurrentState = MediaElementState.Playing;
      Position = position;
    }

    public void Pause()
    {
      _position = Position;
      CurrentState = MediaElementState.Paused;
    }

    private void Open(Uri source)
    {
      try
      {
        using (TagLib.File file = TagLib.File.Create(source.LocalPath))
          NaturalDuration = new Duration(file.Properties.Duration);
      }
      catch (Exception)
      {
        CurrentState = MediaElementState.Closed;
        MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs());
        return;
      }

      // Opening ends in Stopped, and playback waits for Play, whereas Silverlight's MediaElement
      // has AutoPlay on by default and starts playing once opened.
      CurrentState = MediaElementState.Stopped;
      MediaOpened?.Invoke(this, new RoutedEventArgs());
    }

    // A tick queued before a seek or a pause may come early: playing then goes on.
    private void Ended()
    {
      if (CurrentState != MediaElementState.Playing)
        return;
      if (Position < NaturalDuration.TimeSpan)
        Play();
      else
      {
        Pause();
        MediaEnded?.Invoke(this, new RoutedEventArgs());
      }
    }
  }
}

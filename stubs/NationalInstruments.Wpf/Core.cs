// Stand-in for the host framework (NationalInstruments.Core, UI part): visuals, brushes, images, positions,
// commands and their parameters. Compile-only: no UI runs here, so bodies are the simplest that compile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NationalInstruments.Composition;
using NationalInstruments.Shell;

namespace NationalInstruments.Core
{
    /// <summary>A visual of the platform: a WPF element (or none).</summary>
    public sealed class PlatformVisual
    {
        public static readonly PlatformVisual NullVisual = new PlatformVisual(null);

        public PlatformVisual(FrameworkElement visual)
        {
            Visual = visual;
        }

        public FrameworkElement Visual { get; }

        public object DataContext
        {
            get => Visual?.DataContext;
            set
            {
                if (Visual != null)
                {
                    Visual.DataContext = value;
                }
            }
        }

        public static implicit operator PlatformVisual(FrameworkElement visual) => visual == null ? null : new PlatformVisual(visual);

        public static explicit operator FrameworkElement(PlatformVisual visual) => visual?.Visual;
    }

    /// <summary>A brush of the platform; converts to and from a WPF brush.</summary>
    public sealed class PlatformBrush
    {
        public PlatformBrush(Brush brush)
        {
            Brush = brush;
        }

        public Brush Brush { get; }

        public static implicit operator PlatformBrush(Brush brush) => new PlatformBrush(brush);

        public static implicit operator Brush(PlatformBrush brush) => brush?.Brush;
    }

    public static class PlatformBrushes
    {
        public static PlatformBrush NIGrayBrush { get; } = Brushes.Gray;

        public static PlatformBrush NIGrayNeutral68 { get; } = Brushes.LightGray;
    }

    public sealed class PlatformImage
    {
        public static readonly PlatformImage NullImage = new PlatformImage();
    }

    /// <summary>An image resource of an assembly, by path.</summary>
    public sealed class ResourceUri
    {
        public static readonly ResourceUri Empty = new ResourceUri(null, string.Empty);

        public ResourceUri(Type assemblyType, string path)
        {
            AssemblyType = assemblyType;
            Path = path;
        }

        public Type AssemblyType { get; }

        public string Path { get; }
    }

    public static class ResourceHelpers
    {
        public static ImageSource LoadBitmapImage(Type assemblyType, string path) => null;
    }

    /// <summary>A position on the screen, relative to a visual.</summary>
    public sealed class UIPosition
    {
        public UIPosition(PlatformVisual relativeTo, MouseEventArgs e)
        {
        }

        public SMPoint GetPosition(PlatformVisual relativeTo) => default(SMPoint);

        public static UIPosition GetMousePositionRelativeTo(PlatformVisual relativeTo) => null;
    }

    public static class PlatformMouse
    {
        public static bool UserStartedDrag(MouseEventArgs e) => false;

        public static SMPoint GetPosition(PlatformVisual relativeTo) => default(SMPoint);
    }

    public enum PlatformModifierKeys
    {
        None,
        Control
    }

    public enum AsyncTaskPriority
    {
        Background
    }

    public static class PlatformDispatcher
    {
        public static readonly object AsyncOperationAlwaysValid = new object();
    }

    public static class DispatcherExtensions
    {
        /// <summary>
        /// The action is dropped here and never runs, whereas WPF's Dispatcher.BeginInvoke queues
        /// the delegate to run later on the dispatcher's thread.
        /// </summary>
        public static void BeginInvoke(this Dispatcher dispatcher, AsyncTaskPriority priority, object validity, Action action, string name)
        {
        }
    }

    public static class KeyboardHelpers
    {
        /// <summary>
        /// Nothing gets focus in this stub, whereas WPF's Keyboard.Focus moves keyboard focus to
        /// the element and returns the element that got it.
        /// </summary>
        public static void Focus(IInputElement element)
        {
        }
    }

    /// <summary>A view model of the platform (diagram elements, tables, tools).</summary>
    public interface IViewModel
    {
    }

    /// <summary>Something that hands out services by type.</summary>
    public interface IQueryService
    {
        IEnumerable<T> QueryService<T>();
    }

    public static class QueryServiceExtensions
    {
        /// <summary>The services of type T an object offers: its queried services, or itself.</summary>
        public static IEnumerable<T> QueryService<T>(this object source) =>
            source is IQueryService service ? service.QueryService<T>() : source is T item ? new[] { item } : Enumerable.Empty<T>();
    }

    /// <summary>The id of a kind of command visual (text box, combo box, ...).</summary>
    public struct NIStringId
    {
        public NIStringId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static implicit operator NIStringId(string value) => new NIStringId(value);
    }

    /// <summary>A shell command: an ICommand with the texts and images of its visuals.</summary>
    public interface ICommandEx : ICommand
    {
        string UniqueId { get; set; }

        string LabelTitle { get; set; }

        NIStringId UIType { get; set; }

        ImageSource SmallImageSource { get; set; }

        ImageSource LargeImageSource { get; set; }

        double Weight { get; set; }
    }

    public static class CommandExtensions
    {
        public static ICommandEx SetWeight(this ICommandEx command, double weight)
        {
            command.Weight = weight;
            return command;
        }

        public static void InvalidateRequerySuggested() => CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>What a command's visual hands to the command: visibility, a value, attached services.</summary>
    public interface ICommandParameter : IQueryService
    {
        bool Visible { get; set; }

        object Parameter { get; set; }

        ImageSource SmallImageSource { get; set; }

        object AssociatedVisual { get; }
    }

    public class BaseCommandParameter : ICommandParameter
    {
        private readonly List<object> _services = new List<object>();

        public bool Visible { get; set; } = true;

        public object Parameter { get; set; }

        public ImageSource SmallImageSource { get; set; }

        public object AssociatedVisual { get; set; }

        public void AttachService(object service) => _services.Add(service);

        public IEnumerable<T> QueryService<T>() => _services.OfType<T>();
    }

    public class TextCommandParameter : BaseCommandParameter
    {
        public string Text { get; set; }

        public static void SetText(ICommandParameter parameter, string text)
        {
            if (parameter is TextCommandParameter textParameter)
            {
                textParameter.Text = text;
            }
        }

        public static string GetText(ICommandParameter parameter) => (parameter as TextCommandParameter)?.Text;
    }

    public class ValueCommandParameter : BaseCommandParameter
    {
        public object Value { get; set; }
    }

    public class CheckableCommandParameter : BaseCommandParameter
    {
        public bool? IsChecked { get; set; }
    }

    public class ChoiceCommandParameter : BaseCommandParameter
    {
        public IEnumerable<ChoiceCommandParameterChoice> Choices { get; set; }

        /// <summary>The value of the selected choice.</summary>
        public object Chosen { get; set; }

        public ChoiceCommandParameterChoice SelectedChoice => Choices?.FirstOrDefault(c => Equals(c.Value, Chosen));
    }

    public class ChoiceCommandParameterChoice
    {
        public ChoiceCommandParameterChoice(object value, PlatformImage image, string name)
        {
            Value = value;
            Name = name;
        }

        public object Value { get; }

        public string Name { get; }
    }

    public static class UIElementTypes
    {
        public const string ComboBox = "comboBox";
        public const string TextBox = "textBox";
        public const string CheckBox = "checkBox";
    }

    public static class PropertyNames
    {
        public const string ExportIdentifier = "ExportIdentifier";
    }

    public static class NIMessageBox
    {
        /// <summary>
        /// No dialog is shown here: defaultResult comes back at once, as if the user had picked it,
        /// whereas WPF's MessageBox.Show waits until the user picks a button and returns that
        /// choice.
        /// </summary>
        public static MessageBoxResult Show(string message, string title, NIMessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => defaultResult;
    }

    public enum NIMessageBoxButton
    {
        YesNo
    }

    /// <summary>A view model with property change notification.</summary>
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged, IWeakEventListener
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) => true;

        protected virtual void NotifyPropertyChanged(string name) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportProvidePresentationResourcesAttribute : System.ComponentModel.Composition.ExportAttribute
    {
        public ExportProvidePresentationResourcesAttribute(string key) : base(typeof(PresentationResourceProvider))
        {
            Key = key;
        }

        public string Key { get; }
    }

    /// <summary>A XAML resource dictionary of an assembly offered to the views bound to a key.</summary>
    public class PresentationResourceProvider
    {
        public PresentationResourceProvider(string resourcePath, Guid id)
        {
        }

        public PresentationResourceProvider(Type assemblyType, Guid id, string resourcePath)
        {
        }
    }
}

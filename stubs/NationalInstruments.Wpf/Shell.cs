// Stand-in for the host framework (NationalInstruments.Shell, .Controls.Shell, .Controls, .ContextualHelp UI part):
// documents, edit controls, shell commands, command presentation and the visual factories of the panes.
// Compile-only: no UI runs here, so bodies are the simplest that compile.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.Shell;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Core
{
    /// <summary>What a command presentation context offers (the selection and the content being built).</summary>
    public static class CommandPresentationContextExtensions
    {
        /// <summary>
        /// Every member of this extension block is inert in this stub. Selection is always empty,
        /// both scope methods return a scope whose Dispose does nothing, and Add and Remove discard
        /// their command and factory, so no tool bar, menu or pane content is ever built.
        /// </summary>
        extension(ICommandPresentationContext context)
        {
            public IEnumerable<IViewModel> Selection => Enumerable.Empty<IViewModel>();

            public IDisposable AddConfigurationPaneContent(string name = null) => new ContentScope();

            public IDisposable AddGroup(ICommandEx group, VisualFactory factory = null) => new ContentScope();

            public void Add(ICommandEx command, VisualFactory factory = null)
            {
            }

            public void Add(ShellCommandInstance command, VisualFactory factory = null)
            {
            }

            public void Remove(ICommandEx command)
            {
            }
        }

        private sealed class ContentScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace NationalInstruments.Shell
{
    /// <summary>An open document: its definition and its editors.</summary>
    public abstract class Document
    {
        public Definition Definition { get; protected set; }

        public string StoragePath { get; set; }

        public InputBindingCollection InputBindings { get; } = new InputBindingCollection();

        public DocumentEditSite EditSite { get; set; }

        /// <summary>
        /// Always empty in this stub, whatever edit controls were created, so loops over a
        /// document's editors never run.
        /// </summary>
        public IEnumerable<DocumentEditControl> Editors => Enumerable.Empty<DocumentEditControl>();

        public ICompositionHost Host { get; set; }

        public virtual void InitializeToEnvoy(Envoy envoy)
        {
        }

        protected virtual IEnumerable<IDocumentEditControlInfo> CreateDefaultEditControls() => Enumerable.Empty<IDocumentEditControlInfo>();

        protected virtual void CreateCommandContentForDocument(ICommandPresentationContext context)
        {
        }
    }

    public abstract class SourceFileDocument : Document
    {
    }

    public abstract class SourceFileDocumentType : IDocumentType
    {
        public ICompositionHost Host { get; set; }

        public abstract Document CreateDocument(Envoy envoy);
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        /// <summary>
        /// Through System.ComponentModel.Composition's ExportAttribute, the type is exported under
        /// the IDocumentType contract. Every other argument (file extension, icons, weight, default
        /// editor and the rest) is discarded by this stub, so none of it reaches any metadata.
        /// </summary>
        public ExportDocumentAndFileTypeAttribute(Type documentType, string modelDefinitionType, string DefaultFileName = null, string Namespace = null,
            string FileExtension = null, string FileDescription = null, double Weight = 0, string SmallIconName = null, bool CanCreateNew = false,
            string DefaultEditor = null, string OpenActionFormat = null, string LargeIconName = null, string XLargeIconName = null, string XXLargeIconName = null)
            : base(typeof(IDocumentType))
        {
        }
    }

    /// <summary>Where a document is edited: the active document and edit control.</summary>
    public class DocumentEditSite
    {
        public Document ActiveDocument { get; set; }

        public DocumentEditControl EditControl { get; set; }

        public DocumentEditControl ActiveDocumentEditor => EditControl;

        public IEnumerable<IDocumentEditControlInfo> ActiveEditors => Enumerable.Empty<IDocumentEditControlInfo>();

        public void SwitchToEditor(IDocumentEditControlInfo editorInfo)
        {
        }
    }

    /// <summary>The edit control of one editor of a document.</summary>
    public class DocumentEditControl : UserControl
    {
        public Document Document => EditorInfo?.Document;

        public IDocumentEditControlInfo EditorInfo { get; set; }

        public bool IsReadOnly { get; set; }

        public virtual DesignerEditControl Designer => null;

        protected virtual void Initialize()
        {
        }

        protected virtual IDesignerToolViewModel CreateDefaultTool() => null;

        public virtual void CreateContextMenuContent(ICommandPresentationContext context, PlatformVisual sourceVisual)
        {
        }
    }

    public enum SplitEditControlViewState
    {
        FirstFull,
        SecondFull,
        Vertical
    }

    /// <summary>An edit control showing two editors, each full or both side by side.</summary>
    public class SplitEditControl : DocumentEditControl
    {
        public SplitEditControlViewState SplitViewState { get; private set; }

        public void SetFirstFullView() => SplitViewState = SplitEditControlViewState.FirstFull;

        public void SetSecondFullView() => SplitViewState = SplitEditControlViewState.SecondFull;

        public void SetVerticalView() => SplitViewState = SplitEditControlViewState.Vertical;
    }

    /// <summary>Describes an editor of a document: its edit control type and the element it edits.</summary>
    public interface IDocumentEditControlInfo
    {
        Document Document { get; }

        object DataContext { get; }

        Element RootElement { get; }
    }

    public class DocumentEditControlInfo<T> : IDocumentEditControlInfo
        where T : DocumentEditControl
    {
        /// <summary>
        /// Only the document and the data context are kept; the unique id, name, palette identifier
        /// and images are dropped. DataContext and RootElement return the same element.
        /// </summary>
        public DocumentEditControlInfo(string uniqueId, Document document, Element dataContext, string name, string paletteIdentifier, string largeImage, string smallImage)
        {
            Document = document;
            RootElement = dataContext;
        }

        public Document Document { get; }

        public object DataContext => RootElement;

        public Element RootElement { get; }

        public bool ShowInSelector { get; set; }

        public string ClipboardDataFormat { get; set; }

        public virtual IEnumerable<BindingKeyword> BindingKeywords => Enumerable.Empty<BindingKeyword>();
    }

    public class SplitEditControlInfo : IDocumentEditControlInfo
    {
        /// <summary>
        /// The first editor's info is dropped and only the second is kept. MakeSecondEditorActive
        /// does nothing, so nothing switches editors.
        /// </summary>
        public SplitEditControlInfo(string uniqueId, Document document, Element dataContext, string name, IDocumentEditControlInfo firstControlInfo, IDocumentEditControlInfo secondControlInfo)
        {
            Document = document;
            RootElement = dataContext;
            SecondControlInfo = secondControlInfo;
        }

        public Document Document { get; }

        public object DataContext => RootElement;

        public Element RootElement { get; }

        public IDocumentEditControlInfo SecondControlInfo { get; }

        public bool ShowInSelector { get; set; }

        public bool StartInFull { get; set; }

        public bool CanMaximizeAndRestore { get; set; }

        public void MakeSecondEditorActive()
        {
        }
    }

    public static class DocumentCommands
    {
        public static readonly ICommand SaveDocument = new RoutedCommand();
        public static readonly ICommandEx SwitchEditor = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx Zoom = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx NextDocumentEditor = new Controls.Shell.ShellRelayCommand();
    }

    public static class ConfigurationPaneCommands
    {
        public static readonly ICommandEx DefaultGroupCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx VisualStyleGroupCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx DocumentationGroupCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx TerminalsGroupCommand = new Controls.Shell.ShellRelayCommand();

        public static ICommandEx CreateGenericGroupCommand() => new Controls.Shell.ShellRelayCommand();
    }

    public static class ShellCommands
    {
        public static readonly RoutedCommand DoubleClick = new RoutedCommand();

        public static IDisposable AddDocumentToolBarContent(ICommandPresentationContext context) => context.AddGroup(null);

        public static IDisposable AddMenuContent(ICommandPresentationContext context) => context.AddGroup(null);

        public static ImageSource LoadResource(string path) => null;
    }

    public static class MenuPathCommands
    {
        public static readonly ICommandEx ViewMenu = new Controls.Shell.ShellRelayCommand();
    }

    public static class CommandHelpers
    {
        public static readonly ICommandEx SeparatorItem = new Controls.Shell.ShellRelayCommand();

        public static ICommandEx CreateAdjacentSeparator(ICommandEx command, bool after) => new Controls.Shell.ShellRelayCommand();
    }

    /// <summary>The tool bar of a document (XAML element).</summary>
    public class ShellToolBar : ToolBar
    {
        public static readonly ICommandEx LeftGroupCommand = new Controls.Shell.ShellRelayCommand();
        public static readonly ICommandEx RightGroupCommand = new Controls.Shell.ShellRelayCommand();
    }

    public sealed class ShellKeyGesture
    {
        public ShellKeyGesture(Key key, PlatformModifierKeys modifiers)
        {
        }
    }

    /// <summary>One presentation of a command: its own texts, place and parameter.</summary>
    public class ShellCommandInstance
    {
        public ShellCommandInstance(ICommandEx command)
        {
        }

        public string UniqueId { get; set; }

        public string LabelTitle { get; set; }

        public double Weight { get; set; }

        public ICommandEx MenuParent { get; set; }

        public ShellKeyGesture Shortcut { get; set; }

        public object CommandParameter { get; set; }
    }

    /// <summary>Adds the command content of a selection or element to the panes.</summary>
    public abstract class PushCommandContent
    {
        public virtual void CreateCommandContentForSelection(ICommandPresentationContext context)
        {
        }

        public virtual void CreateCommandContentForElement(ICommandPresentationContext context)
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportPushCommandContentAttribute : ExportAttribute
    {
        public ExportPushCommandContentAttribute() : base(typeof(PushCommandContent))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(string keyword)
        {
            Keyword = keyword;
        }

        public string Keyword { get; }
    }

    /// <summary>What a visual factory creates a visual for.</summary>
    public class CreateVisualContext
    {
        public ICommandEx Command { get; set; }
    }

    /// <summary>A created visual and the parameter its command is queried and executed with.</summary>
    public sealed class CreateVisualResult
    {
        public CreateVisualResult(FrameworkElement visual, ICommandParameter parameter)
        {
            Visual = visual;
            Parameter = parameter;
        }

        public FrameworkElement Visual { get; }

        public ICommandParameter Parameter { get; }
    }

    /// <summary>Creates the visual of a command in a pane, tool bar or menu.</summary>
    public class VisualFactory
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public Orientation LabelOrientation { get; set; }

        public bool CreateLabel { get; set; } = true;

        public virtual CreateVisualResult Create(CreateVisualContext context) => new CreateVisualResult(null, new BaseCommandParameter());
    }

    public class TextBoxFactory : VisualFactory
    {
        public bool IsReadOnly { get; set; }

        public bool SelectOnFocus { get; set; }
    }

    public class StaticTextFactory : VisualFactory
    {
        public string Text { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public TextTrimming TextTrimming { get; set; }
    }

    public class CheckBoxFactory : VisualFactory
    {
    }

    public class NumericTextBoxFactory : VisualFactory
    {
        public NumericTextBoxFactory(NIType dataType, object range, object increment, bool coerce, string unit)
        {
        }
    }

    public class ChoiceComboBoxFactory : VisualFactory
    {
    }

    public class ButtonFactory : VisualFactory
    {
    }

    public class HyperlinkButtonFactory : VisualFactory
    {
    }

    public class FixedSizeButtonFactory : VisualFactory
    {
        public override CreateVisualResult Create(CreateVisualContext context)
        {
            var parameter = new BaseCommandParameter();
            return new CreateVisualResult(new Button { CommandParameter = parameter }, parameter);
        }
    }

    public class DropDownButtonLayoutFactory : VisualFactory
    {
        public static readonly DropDownButtonLayoutFactory ForToolBar = new DropDownButtonLayoutFactory();
    }

    public class ZoomControlFactory : VisualFactory
    {
        public static readonly ZoomControlFactory ForToolBar = new ZoomControlFactory();
    }

    /// <summary>Lays out a group's commands in columns.</summary>
    public class NColumnLayoutFactory : VisualFactory
    {
        public List<ColumnDefinition> ColumnDefinitions { get; set; }

        public double ColumnSpacing { get; set; }

        public VerticalAlignment LabelVerticalAlignment { get; set; }

        public SMThickness MarginForChildren { get; set; }
    }

    /// <summary>Adds a page to the preferences dialog.</summary>
    public abstract class UserPreferencesProvider
    {
        public ICompositionHost Host { get; set; }

        public abstract string PreferencesPageName { get; }

        public abstract IUserPreferencesPage CreatePage();
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportUserPreferencesAttribute : ExportAttribute
    {
        public ExportUserPreferencesAttribute() : base(typeof(UserPreferencesProvider))
        {
        }

        public double Weight { get; set; }
    }

    public interface IUserPreferencesPage
    {
    }

    public interface IApplicationFeatureSet
    {
    }

    /// <summary>The about page of the preferences dialog.</summary>
    public class AboutOptionsControlPage : UserControl, IUserPreferencesPage
    {
        public IApplicationFeatureSet FeatureSet { get; set; }

        public AboutOptionsControl AboutOptionsControl { get; } = new AboutOptionsControl();
    }

    public class AboutOptionsControl : UserControl
    {
        public string CustomText { get; set; }

        public string Copyright { get; set; }
    }
}

namespace NationalInstruments.PlatformFramework.Resources
{
    public static class LocalizedStrings
    {
        public static string AboutOptionsControlPage_PreferencesPageName => "About";
    }
}

namespace NationalInstruments.Controls
{
    /// <summary>A range of values (of a numeric text box).</summary>
    public static class Range
    {
        public static Tuple<T, T> Create<T>(T minimum, T maximum) => Tuple.Create(minimum, maximum);
    }

    public class PopupMenuItem : MenuItem
    {
    }
}

namespace NationalInstruments.Controls.Shell
{
    /// <summary>A shell command whose handlers get the parameter, the composition host and the edit site.</summary>
    public class ShellRelayCommand : ICommandEx
    {
        public ShellRelayCommand()
        {
        }

        /// <summary>
        /// Both handlers are ignored here. The framework's relay command calls them with the
        /// parameter, host and edit site, but in this stub no command built with handlers ever runs
        /// its code.
        /// </summary>
        public ShellRelayCommand(Action<ICommandParameter, ICompositionHost, DocumentEditSite> execute,
            Func<ICommandParameter, ICompositionHost, DocumentEditSite, bool> canExecute = null)
        {
        }

        public event EventHandler CanExecuteChanged;

        public string UniqueId { get; set; }

        public string LabelTitle { get; set; }

        public NIStringId UIType { get; set; }

        public ImageSource SmallImageSource { get; set; }

        public ImageSource LargeImageSource { get; set; }

        public double Weight { get; set; }

        /// <summary>
        /// CanExecute is always false and Execute does nothing, so WPF command sources bound to any
        /// of these commands stay disabled.
        /// </summary>
        public bool CanExecute(object parameter) => false;

        public void Execute(object parameter)
        {
        }
    }

    /// <summary>A shell command whose handlers also get the selection.</summary>
    public class ShellSelectionRelayCommand : ShellRelayCommand
    {
        public ShellSelectionRelayCommand(Action<ICommandParameter, IEnumerable<IViewModel>, ICompositionHost, DocumentEditSite> execute,
            Func<ICommandParameter, IEnumerable<IViewModel>, ICompositionHost, DocumentEditSite, bool> canExecute = null)
        {
        }

        /// <summary>
        /// The parameter is stored on a new instance each call; the command itself is left
        /// unchanged.
        /// </summary>
        public ShellCommandInstance SetParameter(object parameter) => new ShellCommandInstance(this) { CommandParameter = parameter };
    }

    /// <summary>Where a context menu was opened.</summary>
    public class ContextMenuInfo
    {
        public UIPosition ClickPosition { get; set; }
    }
}

namespace NationalInstruments.ContextualHelp
{
    public static class HelpCommonHelpers
    {
        /// <summary>
        /// Empty in this stub: no help link is opened.
        /// </summary>
        public static void InvokeNIHelpLink(ICompositionHost host, string link)
        {
        }
    }
}

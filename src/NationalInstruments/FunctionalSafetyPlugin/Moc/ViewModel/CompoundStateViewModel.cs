using ActiproSoftware.Text.Implementation;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.FunctionalSafetyPlugin.Moc.View;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.VI.Design;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using CompoundState = NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel.CompoundState;

namespace NationalInstruments.FunctionalSafetyPlugin.Moc.ViewModel
{
    /// <summary>
    /// This class represents the UI of an instance of a state within a state machine.
    /// </summary>
    public class CompoundStateViewModel : StructureEditor, IStateViewModel, IHelpContent
    {
        #region Constructors

        /// <summary>
        /// This constructor initialization the view model with an instance of the model.  This
        /// constructor uses the default editor.
        /// </summary>
        /// <param name="compoundState">The model that the view model represents.</param>
        public CompoundStateViewModel(CompoundState compoundState)
            : base(compoundState)
        {
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Returns the state model of this view model.
        /// </summary>
        public IState StateModel
        {
            get
            {
                // The "as" cast yields null when the model is not an IState, so callers get null
                // rather than an exception.
                return CompoundState as IState;
            }
        }
        /// <summary>
        /// Returns the compound state associated with this viewmodel.
        /// </summary>
        public CompoundState CompoundState
        {
            get
            {
                // This is null if the model is not a CompoundState. Every member below
                // dereferences it without a check.
                return Model as CompoundState;
            }
        }

        /// <summary>Returns or sets the name of the state.</summary>
        public string StateName
        {
            get
            {
                return CompoundState.Name;
            }
            set
            {
                // A null name is rejected here, while the SignalValues setter turns null into an
                // empty string.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Skipping an unchanged value means no transaction is opened, so a no-op edit adds
                // no undo step.
                if (CompoundState.Name != value)
                {
                    using (var transaction = TransactionManager.BeginTransaction("Change the state name"))
                    {
                        CompoundState.Name = value;
                        NotifyPropertyChanged("StateName");

                        // BeginTransaction can return null. The name is still written, but nothing
                        // is committed.
                        if (transaction != null)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>Returns or sets the SignalValues associated with a SignalsPanel.</summary>
        /// <value>String value representing the signal values</value>
        public string SignalValues
        {
            get
            {
                return CompoundState.SignalValues;
            }
            set
            {
                // Null is normalized so that the comparison below, and the IsNullOrEmpty
                // visibility checks, treat null and empty alike.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (CompoundState.SignalValues != value)
                {
                    using (var transaction = TransactionManager.BeginTransaction("Changing Signal Values"))
                    {
                        CompoundState.SignalValues = value;
                        NotifyPropertyChanged("SignalValues");
                        // The editor is bound to CollapsibleSignalValues, not SignalValues. The
                        // notification above does not refresh it, so the target is pushed by hand.
                        UpdateTarget();
                        if (transaction != null)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the collapsible signal values.
        /// </summary>
        /// <value>
        /// The collapsible signal values.
        /// </value>
        public string CollapsibleSignalValues
        {
            get
            {
                // While collapsed, the editor shows the "..." placeholder instead of the real
                // values.
                if (CompoundState.SignalsCollapsed)
                {
                    return "...";
                }
                else
                {
                    return SignalValues;
                }
            }
            set
            {
                // Writes go straight to SignalValues. Editing therefore has to stay disabled while
                // collapsed, or the "..." placeholder would be stored as the signal values.
                SignalValues = value;
            }
        }

        /// <summary>
        /// Returns the syntax language of the compound state.
        /// </summary>
        public SyntaxLanguage Language
        {
            get
            {
                return CompoundState.Language;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Generates a customized context menu.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnCreateContextMenu(CreateContextMenuRoutedEventArgs args)
        {
            // If I'm selected, then offer up the context menu.  The context menu is *only*
            // offered up if the only thing in my view model list is a viewmodel for me
            // (or a nested diagram that contains states, those count for this purpose too as
            // long as they're in my nested diagram)
            if (args.Selection.Contains(this))
            {
                // State commands are offered only when no state inside this state's nested diagram
                // is also selected.
                if (!NestedDiagram.ChildViewModels.OfType<IStateViewModel>().Any(e => args.Selection.Contains(e)))
                {
                    // Add commands for manipulating this single selected state
                    if (!CompoundState.IsInitial)
                    {
                        args.Add(StateCommands.ChangeToInitialCommand);
                    }

                    args.Add(StateCommands.AddCompoundStateTunnelCommand);
                    args.Add(StateCommands.RemoveCompoundStateCommand);
                }

                // Expand and collapse are offered only when the menu was raised on this state
                // itself and it has visible signals.
                if (args.ViewModelSource.Equals(this)
                    && _defaultSignalsAdorner.Visibility == Visibility.Visible)
                {
                    args.Add(SafetyStateMachineCommands.ExpandSignalsCommand);
                    args.Add(SafetyStateMachineCommands.CollapseSignalsCommand);
                }
            }

            base.OnCreateContextMenu(args);
        }
        /// <summary>When implemented in a derived class, this returns the new view to use.</summary>
        /// <param name="parent">Parent the view is being created for or null if the view is top-level.</param>
        /// <returns>New view instance or <see langword="null" /> if the default logic should be used.</returns>
        public override PlatformVisual CreateView(PlatformVisual parent)
        {
            // OnViewLoaded casts View.Visual to CompoundStateControl. Without that type, no signal
            // editor or adorners are set up.
            return new CompoundStateControl();
        }
        #endregion

        #region Internal

        private ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor _defaultSignalsEditor;
        private CompoundStateControl _compoundStateControl;
        private ExpandCollapseAdorner _buttonAdorner;
        private DiagramSignalsAdorner _defaultSignalsAdorner;
        private ResourceUri _foregroundImage;
        #endregion

        #region Overrides

        /// <summary>
        /// Called when the view is loaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // This is null if the view is not a CompoundStateControl, and then the whole signals
            // setup is skipped.
            _compoundStateControl = View.Visual as CompoundStateControl;

            // initialize the singals editor
            if (_compoundStateControl != null)
            {
                // The editor is created once and reused across unload and reload, so its binding
                // and language survive. Only the adorners are rebuilt.
                if(_defaultSignalsEditor == null)
                {
                    _defaultSignalsEditor = new ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor
                    {
                        DataContext = this,
                        Visibility = Visibility.Visible,
                        // don't allow hscrollbar
                        VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        FontSize = 11,
                        CanSplitHorizontally = false,
                        IsSelectionMarginVisible = false,
                        IsOutliningMarginVisible = false,
                        AreLineModificationMarksVisible = false,
                        IsTextDataBindingEnabled = true,
                        IsViewLineMeasureEnabled = true,
                        MinWidth = 25,
                        IsMouseWheelZoomEnabled = false,
                        Margin = new Thickness(0, 11, 10, 0)
                    };
                    // The binding source is this view model, through DataContext. Binding to
                    // CollapsibleSignalValues makes the collapsed state show "...".
                    Binding textBinding = new Binding("CollapsibleSignalValues")
                    {
                        BindsDirectlyToSource = true
                    };
                    _defaultSignalsEditor.SetBinding(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor.TextProperty, textBinding);
                    // The language is applied only when the editor is created.
                    _defaultSignalsEditor.Document.Language = Language;
                }

                if (_defaultSignalsEditor != null)
                {
                    // The adorner layer is looked up from the view's visual ancestors.
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer((FrameworkElement)this.View);

                    // Create and add the adorner
                    _defaultSignalsAdorner = new DiagramSignalsAdorner((FrameworkElement)this.View, _defaultSignalsEditor);
                    // With no signal values, the signals panel starts hidden.
                    _defaultSignalsAdorner.Visibility = string.IsNullOrEmpty(this.SignalValues) ? Visibility.Collapsed : Visibility.Visible;
                    adornerLayer.Add(_defaultSignalsAdorner);

                    // The button adorner is also cleared on unload, so in practice it is recreated
                    // on each load as well.
                    if (_buttonAdorner == null)
                    {
                        _buttonAdorner = new ExpandCollapseAdorner((FrameworkElement)this.View, CompoundState)
                        {
                            Margin = new Thickness(-7, 7, 0, 0)
                        };
                        // The expand/collapse button is shown exactly when the signals panel is
                        // shown.
                        _buttonAdorner.Visibility = _defaultSignalsAdorner.Visibility;
                        adornerLayer.Add(_buttonAdorner);
                    }

                    // This mirrors the SignalsCollapsed branch of ModelPropertyChanged. Keep both
                    // in step.
                    if (CompoundState.SignalsCollapsed)
                    {
                        // The editor may already show "...", so the tooltip takes the model's values.
                        _defaultSignalsAdorner.ToolTip = CompoundState.SignalValues;
                        _defaultSignalsEditor.Document.IsReadOnly = true;
                        _defaultSignalsEditor.IsEnabled = false;
                    }
                    else
                    {
                        _defaultSignalsAdorner.ToolTip = null;
                        _defaultSignalsEditor.IsEnabled = true;
                        _defaultSignalsEditor.Document.IsReadOnly = false;
                    }

                    // The editor text is pulled from CollapsibleSignalValues so that it matches
                    // the collapsed state just applied.
                    UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Called when the view is unloaded.
        /// </summary>
        protected override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            if (_compoundStateControl != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(_compoundStateControl);
                if (adornerLayer != null)
                {
                    var adorners = adornerLayer.GetAdorners(_compoundStateControl);
                    if (adorners != null)
                    {
                        // Only adorners this layer still holds are removed.
                        if (adorners.Contains(_buttonAdorner))
                        {
                            adornerLayer.Remove(_buttonAdorner);
                        }
                        if (adorners.Contains(_defaultSignalsAdorner))
                        {
                            adornerLayer.Remove(_defaultSignalsAdorner);
                        }
                    }
                }

                // Clearing these fields makes the next load build fresh adorners. The editor
                // itself is kept.
                _defaultSignalsAdorner = null;
                _buttonAdorner = null;
                _compoundStateControl = null;
            }
        }
        /// <summary>
        /// Updates the image and the signal adorners when a property of the model changes.
        /// </summary>
        /// <param name="modelElement">Model element that changed.</param>
        /// <param name="propertyName">Property that changed; this will not be null or empty.  It will be a standard .Net property
        /// name (ie: uses simple dot notation for nested properties).</param>
        /// <param name="transactionItem">The current transaction item, if the property change is contained within a transaction.  This may be null.</param>
        public override void ModelPropertyChanged(Element modelElement, string propertyName, TransactionItem transactionItem)
        {
            base.ModelPropertyChanged(modelElement, propertyName, transactionItem);
            // ForegroundUri depends on IsInitial, so the shape image has to be re-read.
            if (propertyName.Equals("IsInitial"))
            {
                NotifyPropertyChanged("ForegroundImageData");
            }
            else if (propertyName.Equals("SignalValues"))
            {
                // The signals editor exists once the view has loaded at least once; the adorners
                // only while it is loaded.
                if(_defaultSignalsEditor != null)
                {
                    // Empty values hide both the panel and its button, just as on load.
                    if (String.IsNullOrEmpty(CompoundState.SignalValues))
                    {
                        _defaultSignalsAdorner?.Visibility = Visibility.Collapsed;
                        _buttonAdorner?.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _defaultSignalsAdorner?.Visibility = Visibility.Visible;
                        _buttonAdorner?.Visibility = Visibility.Visible;
                    }

                    // A collapsed panel shows the values only in its tooltip, so it follows them.
                    if (CompoundState.SignalsCollapsed)
                    {
                        _defaultSignalsAdorner?.ToolTip = CompoundState.SignalValues;
                    }

                    // Model changes that bypass the setter, such as undo, reach the bound editor
                    // only through this notification and refresh.
                    NotifyPropertyChanged(propertyName);
                    UpdateTarget();
                }
            }
            else if (propertyName == "SignalsCollapsed")
            {
                if (_defaultSignalsEditor != null)
                {
                    if (CompoundState.SignalsCollapsed)
                    {
                        // The tooltip must be read before UpdateTarget. At this point the editor
                        // still holds the full values; after the refresh it shows "...".
                        _defaultSignalsAdorner?.ToolTip = _defaultSignalsEditor.Text;
                        _defaultSignalsEditor.Document.IsReadOnly = true;
                        _defaultSignalsEditor.IsEnabled = false;
                    }
                    else
                    {
                        _defaultSignalsAdorner?.ToolTip = null;
                        _defaultSignalsEditor.IsEnabled = true;
                        _defaultSignalsEditor.Document.IsReadOnly = false;
                    }
                    // Only now is the editor switched to "..." or back to the full values.
                    UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Refreshes the signals editor text from its binding source.
        /// </summary>
        private void UpdateTarget()
        {
            // Before the first load there is no editor, so this does nothing.
            var textBindingExpression = _defaultSignalsEditor?.GetBindingExpression(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor.TextProperty);
            if (textBindingExpression != null)
            {
                textBindingExpression.UpdateTarget();
            }
        }

        /// <summary>
        /// Returns the command bindings for this view model.
        /// </summary>
        protected override IEnumerable<CommandBinding> CommandBindings
        {
            get
            {
                foreach (var commandBinding in base.CommandBindings)
                {
                    yield return commandBinding;
                }
                // Double-click handling is added after all inherited bindings.
                yield return new CommandBinding(ShellCommands.DoubleClick, HandleDoubleClick);
            }
        }

        private void HandleDoubleClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Prevent double-clicking adornment tunnels from opening this command.  They have custom double-click handle behaviors already.
            if (object.Equals(e.OriginalSource, View.Visual) && !e.Handled)
            {
                // The position is relative to this state's visual, so the tunnel is placed in the
                // state's own coordinates.
                SMPoint pos = PlatformMouse.GetPosition(View.Visual);
                AddTunnelAtPoint(pos);
                e.Handled = true;
            }
        }
        internal void AddTunnelAtPoint(SMPoint pos)
        {
            // The tunnel creation, its view and its docking form a single undo step.
            using (IActiveTransaction t = CompoundState.TransactionManager.BeginTransaction("Add a tunnel to an internal state machine"))
            {
                BorderNode dataTunnel = CompoundState.MakeDefaultBorderNode((Diagram)CompoundState.Owner, CompoundState.Diagram, null, null);
                // The click point becomes the tunnel's top-left corner, and the default size is
                // kept.
                dataTunnel.Bounds = new SMRect(pos.X, pos.Y, dataTunnel.Width, dataTunnel.Height);
                // The interface uses the default input tunnel, but the alignment should be set to null manually
                dataTunnel.EnsureView(EnsureViewHints.TunnelAndWiresOnly | EnsureViewHints.InitializeAlignmentToNull);
                dataTunnel.EnsureDocking();
                // A null transaction is tolerated. The tunnel stays in place, but nothing is
                // committed.
                if (t != null)
                {
                    t.Commit();
                }
            }
        }
        #endregion
        #region IHelpContent Implementations
        /// <summary>
        /// Returns the help title.
        /// </summary>
        public string HelpTitle
        {
            get
            {
                return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompoundStateHelpTitle;
            }
        }

        /// <summary>
        /// Returns the help summary.
        /// </summary>
        public string HelpSummary
        {
            get
            {
                return NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings.CompoundStateHelpSummary;
            }
        }

        /// <summary>
        /// Returns the help URL.
        /// </summary>
        public string HelpURL
        {
            get
            {
                // The help URL is marked as not to be translated.
                return LocalizationHelpers.NotLocalized("nihelp://namespace=*installed*&version=*installed*&module=safety-manual&topic=compound-states");
            }
        }

        #endregion

        /// <summary>
        /// Gets the Default Foreground uri
        /// </summary>
        protected override ResourceUri ForegroundUri
        {
            get
            {
                // The image is chosen anew on every read. This is why an IsInitial change notifies
                // ForegroundImageData.
                if(this.StateModel.IsInitial)
                {
                    _foregroundImage = new ResourceUri(typeof(CompoundStateViewModel), "Resources/Diagram/CompoundInitial");
                }
                else
                {
                    _foregroundImage = new ResourceUri(typeof(CompoundStateViewModel), "Resources/Diagram/CompoundNormal");
                }
                return _foregroundImage;
            }
        }

        /// <summary>
        /// Gets the ForegroundImageData to be used in rendering the shape of state.
        /// </summary>
        public override NineGridData ForegroundImageData
        {
            get
            {
                // adjust the default image data here
                var imageData = base.ForegroundImageData;
                // A 15-unit nine-grid slice on every side keeps the corners from stretching when
                // the state is resized.
                imageData.Slicing = new Thickness(15);
                imageData.HorizontalAlignment = HorizontalAlignment.Stretch;
                imageData.VerticalAlignment = VerticalAlignment.Stretch;

                return imageData;
            }
        }
    }
}

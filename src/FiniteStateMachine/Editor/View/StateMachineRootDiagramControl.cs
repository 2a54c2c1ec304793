using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.ViewModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.Controls.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    /// <summary>
    /// The Finite State Machine document's edit Control. The main area where the SSM diagram is displayed and edited.
    /// </summary>
    public partial class StateMachineRootDiagramControl : DocumentEditControl
    {
        /// <summary>
        /// Assigned only in Initialize, and only for a FiniteStateMachineDocument whose definition
        /// is a FiniteStateMachineDefinition; otherwise FiniteStateMachineDefinition returns null.
        /// </summary>
        private FiniteStateMachineDefinition _finiteStateMachineDefinition;

        /// <summary>
        /// Defines the editor's integration identifier.
        /// </summary>
        public const String UniqueId = "NI.CompactRio.FiniteStateMachine.StateMachineRootDiagramEditor";

        /// <summary>
        /// The file identifier associated with a file containing the state machine diagram - the problem data.
        /// </summary>
        public const string StateMachineRootDiagramControlIdentifier = "NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View.StateMachineRootDiagramControl";

        /// <summary>
        /// The FiniteStateMachineDefinition being edited.
        /// </summary>
        public FiniteStateMachineDefinition FiniteStateMachineDefinition => _finiteStateMachineDefinition; 

        /// <summary>
        /// Access to the parts of this <see cref="DocumentEditControl"/>.
        /// </summary>
        protected StateMachineRootDiagram Diagram => PART_diagram;

        /// <summary>
        /// State machine editor's document edit control constructor.
        /// </summary>
        public StateMachineRootDiagramControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// See <see cref="DocumentEditControl.Designer"/>.
        /// </summary>
        public override DesignerEditControl Designer => _designer;

        /// <summary>
        /// Control initializer used to initialize the data context of the control and to keep the edited definition.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Both type tests must pass before the data context is taken from EditorInfo; for any
            // other document the control keeps its inherited data context.
            if (EditorInfo.Document is FiniteStateMachineDocument document
                && document.Definition is FiniteStateMachineDefinition stateMachineDefinition)
            {
                DataContext = EditorInfo.DataContext;

                _finiteStateMachineDefinition = stateMachineDefinition;
            }
        }

        /// <summary>
        /// Create a new instance of an AutoToolViewModel, that allows automatic switching between a Selection tool and a Placement tool
        /// </summary>
        /// <returns>The AutoTool</returns>
        protected override IDesignerToolViewModel CreateDefaultTool()
        {
            // These four tools are the only ones the auto tool can switch between.
            return new AutoToolViewModel(new Collection<IDesignerToolViewModel> { new PlacementViewModel(), new TransitionWiringToolViewModel(), new TextToolViewModel(), new SelectionToolViewModel() });
        }

        /// <summary>
        /// Creates the context menu content for the State Machine, adding the wire commands when the source is a wire
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="sourceVisual">The source visual</param>
        public override void CreateContextMenuContent(ICommandPresentationContext context, PlatformVisual sourceVisual)
        {
            base.CreateContextMenuContent(context, sourceVisual);
            // A direct cast, so a context of any other type throws InvalidCastException here.
            CreateContextMenuRoutedEventArgs args = (CreateContextMenuRoutedEventArgs)context;
            // The base entries are already added by now, so a menu with no view model source, or a
            // read-only document, still shows them without the wire commands.
            if (args.ViewModelSource == null)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            object model = args.ViewModelSource.Model;
            // Wire commands are added only when the model is a Wire and the source is a
            // WireViewModel; the method returns after any wire either way.
            if (model is Wire wire)
            {
                WireViewModel viewModel = args.ViewModelSource as WireViewModel;
                if (viewModel != null)
                {
                    PlatformVisual modelVisual = Designer.ViewModel.TryGetVisualForModel(wire);
                    IWiringStart nearestSegment = viewModel.GetNearestWiringStart(args.Position, modelVisual, false);
                    foreach (ShellCommandInstance command in CreateWireMenu(this, nearestSegment))
                    {
                        args.Add(command);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Places the input text at the specified position.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="position">The position.</param>
        /// <param name="editText">if set to <c>true</c> [edit text].</param>
        /// <returns>boolean value.</returns>
        public bool PlaceTextAsComment(string text, UIPosition position, bool editText)
        {
            // "SsmPalette" must match the palette name given in
            // FiniteStateMachineRootDiagramControlInfo.
            return CommentViewModel.PlaceTextAsComment(text, position, editText, "Comment", "SsmPalette", this, Designer.ViewModel.Definition.TransactionManager, Designer.ViewModel.Definition.TransactionManager.InteractiveTransactionOwner);
        }

        /// <summary>
        /// Creates the wire menu based on the wire's starting point (either a terminal or a segment).
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="wiringStart">The wiring start.</param>
        /// <returns>Returns list of shell command instance selected.</returns>
        private IEnumerable<ShellCommandInstance> CreateWireMenu(object sender, IWiringStart wiringStart)
        {
            // Both commands get the control itself as their parameter, and they appear in the
            // order they are added here.
            List<ShellCommandInstance> commands = new List<ShellCommandInstance>();
            ShellRelayCommand createWireCommand = new ShellRelayCommand(null, (parameter, host, site) => !site.EditControl.IsReadOnly) { LabelTitle = FunctionalSafety.Resources.LocalizedStrings.CreateWireCommand_Name, Weight = 0.1 };
            commands.Add(new ShellCommandInstance(WireViewModel.CleanupWireCommand) { CommandParameter = sender });
            commands.Add(new ShellCommandInstance(TransitionViewModel.CreateTransitionConditionCommand) { CommandParameter = sender });
            return commands;
        }
    }
}

/*
 * Hosts the editor for a finite state machine source file, showing one state machine per root
 * diagram of its definition, each paired with a shared table editor in a split control.
 * InitializeToEnvoy must run first, because it captures the definition that
 * CreateDefaultEditControls and TableViewEditorInfo read. CreateDefaultEditControls builds the
 * per-diagram trackers once; most other diagram members require it to have run, since they read
 * that list. Adding and removing a state machine only toggles a root diagram's in-use flag and
 * resets its content and name, so the set of root diagrams never changes.
 * CreateCommandContentForDocument lays out the configuration pane, toolbar and View menu entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;
using FiniteStateMachineSctEditor = NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.View.FiniteStateMachineSctEditControl;
using static NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor
{
   /// <summary>
   /// A Finite State Machine's document that is responsible with the Document content and Commands
   /// </summary>
   [Export(typeof(FiniteStateMachineDocument))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public sealed class FiniteStateMachineDocument : SourceFileDocument
   {
      #region Private fields
      /// <summary>
      /// One tracker per root diagram, built once by CreateDefaultEditControls and null until then.
      /// After sorting, its order fixes the number in each default name and the index used by
      /// RemoveDiagram(int).
      /// </summary>
      private List<StateMachineDiagram> _stateMachineDiagrams;
      /// <summary>
      /// Created lazily by TableViewEditorInfo, and the same instance is the first half of every
      /// split control.
      /// </summary>
      private DocumentEditControlInfo<FiniteStateMachineSctEditor> _tableViewEditorInfo;
      /// <summary>
      /// Set by InitializeToEnvoy from the envoy's reference definition; it is the source of the
      /// root diagrams and the table editor's data.
      /// </summary>
      private FiniteStateMachineDefinition _definition;
      #endregion

      #region Constructors
      /// <summary>
      /// Constructor
      /// </summary>
      public FiniteStateMachineDocument()
      {
         // Ctrl+S saves the document.
         InputBindings.Add(new InputBinding(DocumentCommands.SaveDocument, new KeyGesture(Key.S, ModifierKeys.Control)));
         // Ctrl+Return runs the finish-editing command of the diagram editor.
         InputBindings.Add(new InputBinding(FiniteStateMachineDiagramCommands.FinishEditingCommand, new KeyGesture(Key.Return, ModifierKeys.Control)));
      }
      #endregion


      #region Public Properties
      /// <summary>
      /// Gets the FiniteStateMachine SourceModel element
      /// </summary>
   public FiniteStateMachineDefinition FiniteStateMachineDefinition => Definition as FiniteStateMachineDefinition;
   /// <summary>
      /// Gets the DocumentType of this document
      /// </summary>
      public IDocumentType DocumentType => new FiniteStateMachineDocumentType();
      /// <summary>
      /// Gets the list of all state machine root diagram controls displayed at the current moment
      /// </summary>
      public IEnumerable<StateMachineRootDiagramControl> SafetyStateMachineControls => Editors.OfType<StateMachineRootDiagramControl>();

      #endregion

      /// <summary>
      /// Creates the content of the FSM document and initializes the State-Transition Editors.
      /// </summary>
      protected override IEnumerable<IDocumentEditControlInfo> CreateDefaultEditControls()
      {
         // Built only on the first call, so later calls return the same edit control infos and
         // keep each diagram's state.
         if (_stateMachineDiagrams is null)
         {
            // Counter for the numbered default names, starting at 1.
            var i = 1;

            _stateMachineDiagrams = new List<StateMachineDiagram>();
            foreach (var rootDiagram in _definition.RootDiagrams)
            {
               var stateMachineEditorInfo = new FiniteStateMachineRootDiagramControlInfo(
                   "NI.CompactRio.FiniteStateMachine.StateMachineRootDiagramEditor", this, rootDiagram);

               // The table editor is the first control and the diagram editor the second;
               // StateMachineDiagram reads its root diagram from the second control's data
               // context, so this order matters.
               var stateMachineGraphSplitControl = new SplitEditControlInfo(
                   "NI.SplitEditControl", this, rootDiagram, null, TableViewEditorInfo, stateMachineEditorInfo)
               {
                  ShowInSelector = false, StartInFull = true, CanMaximizeAndRestore = true
               };
               // The tracker records the diagram's current name as its default and starts with
               // UpdateNeeded set.
               _stateMachineDiagrams.Add(new StateMachineDiagram(stateMachineGraphSplitControl));
            }

            // Makes sure at least one state machine is in use; this requires the definition to
            // have at least one root diagram, because First throws on an empty list.
            if (!_stateMachineDiagrams.Any(s => s.IsDiagramActive))
            {
               _stateMachineDiagrams.First().IsDiagramActive = true;
            }

            // Moves in-use diagrams before unused ones; for example [unused A, used B, used C]
            // becomes B and C followed by A.
            _stateMachineDiagrams.Sort((s1, s2) =>
            {
               if (s1.IsDiagramActive && !s2.IsDiagramActive)
               {
                  return -1;
               }
               else if (!s1.IsDiagramActive && s2.IsDiagramActive)
               {
                  return 1;
               }
               else
               {
                  return 0;
               }
            });
            // Numbers the default names by sorted position, so with a default name of "State
            // Machine" they become "State Machine 1", "State Machine 2" and so on. This replaces
            // the default recorded by each tracker's constructor.
            _stateMachineDiagrams.ForEach(s =>
            {
               s.DefaultStateMachineName = $"{StateMachineDefaultName} {i}";
               i++;
            });
         }
         // Returns every diagram's split control, including those not in use.
         return _stateMachineDiagrams.Select(sm => sm.EditControlInfo);
      }

      /// <summary>
      /// Gets the FSM StateMachine SystemConfigurationTable Editor Info (the table editor that does the mapping between Input/Outputs and FSM StateMachines)
      /// </summary>
      internal DocumentEditControlInfo<FiniteStateMachineSctEditor> TableViewEditorInfo => _tableViewEditorInfo ??
          (_tableViewEditorInfo = new DocumentEditControlInfo<FiniteStateMachineSctEditor>(
             "NI.CompactRio.FiniteStateMachine.FiniteStateMachineSctEditor", this, _definition, FiniteStateMachineDocument_TableEditorName, string.Empty, string.Empty, string.Empty)
          {
             ShowInSelector = false
          });


      /// <summary>
      /// Gets the SplitEditControl containing the table and diagram view.
      /// </summary>
      internal SplitEditControl SplitEditControl => EditSite?.EditControl as SplitEditControl;

      /// <summary>
      /// Looks to see if any of the displayed FSM StateMachineRootDiagram controls were updated.
      /// </summary>
      internal bool EditorsUpdated => _stateMachineDiagrams.Any(sm => sm.UpdateNeeded);

      /// <summary>
      /// Updates the editors to a new updated state (UpdateNeeded is set to false).
      /// </summary>
      internal void DisplayUpdated()
      {
         // Clears the UpdateNeeded flag of every tracker after the display has caught up.
         foreach (var stateDiagram in _stateMachineDiagrams)
         {
            stateDiagram.DisplayUpdated();
         }
      }


      /// <summary>
      /// Split controls of the diagrams in use, in the sorted list order.
      /// </summary>
      internal IEnumerable<IDocumentEditControlInfo> ActiveEditorInfos => _stateMachineDiagrams.Where(sm => sm.IsDiagramActive).Select(sm => sm.EditControlInfo);

      /// <summary>
      /// Reuses the first unused root diagram, marks it in use and gives it its numbered default
      /// name. It returns null when every root diagram is already in use.
      /// </summary>
      internal IDocumentEditControlInfo AddDiagram()
      {
         var diagram = _stateMachineDiagrams.FirstOrDefault(sm => sm.IsDiagramActive == false);
         if (diagram != null)
         {
            diagram.IsDiagramActive = true;
            diagram.DiagramName = diagram.DefaultStateMachineName;
            return diagram.EditControlInfo;
         }
         return null;
      }

      /// <summary>
      /// Finds the tracker by its split control; an unknown control is ignored. The tracker stays
      /// in the list so AddDiagram can reuse it later.
      /// </summary>
      internal void RemoveDiagram(IDocumentEditControlInfo editControl)
      {
         var diagram = _stateMachineDiagrams.FirstOrDefault(sm => sm.EditControlInfo.Equals(editControl));
         if (diagram != null)
         {
            diagram.RemoveStateMachine();
         }
      }

      /// <summary>
      /// The index refers to the list order set by the sort in CreateDefaultEditControls; an index
      /// outside the list throws ArgumentOutOfRangeException.
      /// </summary>
      internal void RemoveDiagram(int indexToRemove)
      {
            var diagram = _stateMachineDiagrams[indexToRemove];
            if (diagram != null)
            {
                diagram.RemoveStateMachine();
            }

        }
      /// <summary>
      /// Initializes the Safety State Machine Document to a valid Envoy instance.
      /// </summary>
      /// <param name="envoy">The envoy that define the SourceModel of the document.</param>
      public override void InitializeToEnvoy(Envoy envoy)
      {
         base.InitializeToEnvoy(envoy);
         // The cast throws InvalidCastException if the envoy's definition is of another type.
         _definition = (FiniteStateMachineDefinition)envoy.ReferenceDefinition;
      }

      #region ICommandPresentationRegistrar Implementation

      /// <summary>
      /// Creates the command content.
      /// </summary>
      /// <param name="context">The command context.</param>
      protected override void CreateCommandContentForDocument(ICommandPresentationContext context)
      {
         base.CreateCommandContentForDocument(context);
         // Configuration pane content appears under the document tab name and holds the module,
         // identity, auto-start, fault latch time, name and signal default settings.
         using (context.AddConfigurationPaneContent(DocumentTabName))
         {
            using (context.AddGroup(ConfigurationPaneCommands.DefaultGroupCommand))
            {
               context.Add(SafetyStateMachineCommands.SelectSafetyModuleCommand);
               context.Add(SafetyStateMachineCommands.SafetyStateMachineGUIDCommand, new TextBoxFactory { IsReadOnly = true, SelectOnFocus = true });
               context.Add(SafetyStateMachineCommands.SafetyStateMachineBuildNumberCommand, new TextBoxFactory { IsReadOnly = true });
               // Groups the auto-start label with a checkbox that has no label of its own, using a
               // dedicated layout factory.
               using (context.AddGroup(SafetyStateMachineCommands.SafetyStateMachineAutoStartSubgroupCommand, SafetyStateMachineCommands.SafetyStateMachineAutoStartCheckboxLayoutFactory))
               {
                  context.Add(SafetyStateMachineCommands.SafetyStateMachineAutoStartLabelCommand, new StaticTextFactory());
                  context.Add(SafetyStateMachineCommands.SafetyStateMachineAutoStartCommand, new CheckBoxFactory { CreateLabel = false });
               }
               // Fault latch time is entered as an Int64 in microseconds, limited to the range 61
               // through 58978800000000 with a step of 1.
               context.Add(SafetyStateMachineCommands.SafetyStateMachineFaultLatchTimeCommand, new NumericTextBoxFactory(PFTypes.Int64, NationalInstruments.Controls.Range.Create<long>(61, 58978800000000), 1L, true, "µs"));
               context.Add(CommandHelpers.SeparatorItem);
               context.Add(SafetyStateMachineCommands.SafetyStateMachineNameCommand);
               context.Add(SafetyStateMachineCommands.SafetyStateMachineSignalValuesDefaultsCommand, new TextBoxFactory { Height = 200, IsReadOnly = true, LabelOrientation = System.Windows.Controls.Orientation.Vertical });
            }
         }

         // Weights order the left toolbar group: previous view 0.50, view chooser 0.55, remove
         // 0.58, next view 0.60, compile 0.70, compile status 0.71.
         using (ShellCommands.AddDocumentToolBarContent(context))
         {
            using (context.AddGroup(ShellToolBar.LeftGroupCommand))
            {
               context.Add(FiniteStateMachineDiagramCommands.DecrementStateMachineViewCommand.SetWeight(0.50));
                context.Add(FiniteStateMachineDiagramCommands.SwitchStateDiagramViewCommand.SetWeight(0.55), new ChoiceComboBoxFactory { Width = 150 });
               context.Add(FiniteStateMachineDiagramCommands.RemoveStateMachineViewCommand.SetWeight(0.58));
               context.Add(FiniteStateMachineDiagramCommands.IncrementStateMachineViewCommand.SetWeight(0.60));
               context.Add(RunCommands.CompileCommand.SetWeight(.70), new ButtonFactory());
               context.Add(RunCommands.CompileStatusCommand.SetWeight(0.71), new StaticTextFactory());
               // Removes the standard editor switch from this group; switching between diagram,
               // table and split views uses the drop-down in the right group instead.
               context.Remove(DocumentCommands.SwitchEditor);
            }
            using (context.AddGroup(ShellToolBar.RightGroupCommand))
            {
               using (context.AddGroup(FiniteStateMachineDiagramCommands.SwitchDocumentViewCommand, DropDownButtonLayoutFactory.ForToolBar))
               {
                  context.Add(FiniteStateMachineDiagramCommands.SwitchToDiagramViewCommand);
                  context.Add(FiniteStateMachineDiagramCommands.SwitchToTableViewCommand);
                  context.Add(FiniteStateMachineDiagramCommands.SwitchToSplitViewCommand);
               }
               // The zoom control sits between separators placed before and after it.
               context.Add(CommandHelpers.CreateAdjacentSeparator(DocumentCommands.Zoom, false));
               context.Add(DocumentCommands.Zoom, ZoomControlFactory.ForToolBar);
               context.Add(CommandHelpers.CreateAdjacentSeparator(DocumentCommands.Zoom, true));
            }
         }

         using (ShellCommands.AddMenuContent(context))
         {
            context.Add(MenuPathCommands.ViewMenu);
            // Adds Ctrl+E under the View menu to move to the next document editor, labelled with
            // the show-table/diagram text.
            context.Add(new ShellCommandInstance(DocumentCommands.NextDocumentEditor)
            {
               Weight = 0.1,
               MenuParent = MenuPathCommands.ViewMenu,
               Shortcut = new ShellKeyGesture(Key.E, PlatformModifierKeys.Control),
               LabelTitle = LocalizedStrings.ShowTableDiagram
            });
         }
      }

      #endregion

      #region TableView Helper methods
      /// <summary>
      /// Determines whether the document is currently showing its diagram control.
      /// </summary>
      /// <returns></returns>
      internal bool IsDiagramViewActive() => SplitEditControl != null && SplitEditControl.SplitViewState == SplitEditControlViewState.SecondFull;

      /// <summary>
      /// Determines whether the document is currently showing its table control.
      /// </summary>
      /// <returns></returns>
      internal bool IsTableViewActive() => SplitEditControl != null && SplitEditControl.SplitViewState == SplitEditControlViewState.FirstFull;

      /// <summary>
      /// Determines whether the document is currently showing both its diagram and table controls.
      /// </summary>
      /// <returns></returns>
      internal bool IsSplitViewActive() => SplitEditControl != null && SplitEditControl.SplitViewState == SplitEditControlViewState.Vertical;

      /// <summary>
      /// Falls back to the plain localized default name when the control belongs to no tracked
      /// diagram.
      /// </summary>
      public string GetStateMachineName(IDocumentEditControlInfo editControlInfo)
      {
         var diagram = _stateMachineDiagrams.FirstOrDefault(sm => sm.EditControlInfo.Equals(editControlInfo));
         return diagram == null ? LocalizedStrings.StateMachineDefaultName : diagram.DiagramName;
      }

      /// <summary>
      /// Returns null when the control belongs to no tracked diagram.
      /// </summary>
      public FiniteStateMachineRootDiagram GetStateMachineRootDiagram(IDocumentEditControlInfo editControlInfo)
      {
         var diagram = _stateMachineDiagrams.FirstOrDefault(sm => sm.EditControlInfo.Equals(editControlInfo));
         return diagram == null ? null : diagram.RootDiagram;
      }

      /// <summary>
      /// The rename runs inside a transaction on the root diagram's transaction manager; an unknown
      /// control does nothing, and the null-conditional means nothing is committed if no
      /// transaction is returned.
      /// </summary>
      public void SetStateMachineName(IDocumentEditControlInfo editControlInfo, string name)
      {
         var diagram = _stateMachineDiagrams.FirstOrDefault(sm => sm.EditControlInfo.Equals(editControlInfo));
         if (diagram != null)
         {
            using (var activeTransaction = diagram.RootDiagram.TransactionManager.BeginTransaction("Update State Machine Name"))
            {
               diagram.DiagramName = name;
               activeTransaction?.Commit();
            }
         }
      }

      /// <summary>
      /// A private class containing some properties and methods to check if a Fsm State Machine should be updated or not.
      /// </summary>
      private class StateMachineDiagram
      {
         #region Constructor
         /// <summary>
         /// GetRootDiagram must run before DiagramName is read, because the name comes from
         /// RootDiagram.
         /// </summary>
         public StateMachineDiagram(IDocumentEditControlInfo documentEditControlInfo)
         {
            EditControlInfo = documentEditControlInfo;
            GetRootDiagram();
            DefaultStateMachineName = DiagramName;
            UpdateNeeded = true;
         }
         #endregion

         #region Public Properties
         /// <summary>
         /// Stored on the root diagram's InUse flag, so the active state is kept in the source
         /// model; only a real change sets UpdateNeeded.
         /// </summary>
         public bool IsDiagramActive
         {
            get
            {
               return RootDiagram.InUse;
            }
            set
            {
               if (IsDiagramActive != value)
               {
                  RootDiagram.InUse = value;
                  UpdateNeeded = true;
               }
            }
         }
         /// <summary>
         /// The comparison uses the untrimmed value, so setting "Main " over "Main" stores "Main"
         /// again but still sets UpdateNeeded.
         /// </summary>
         public string DiagramName
         {
            get
            {
               return RootDiagram.Name;
            }
            set
            {
               if (DiagramName != value)
               {
                  RootDiagram.Name = value.Trim();
                  UpdateNeeded = true;
               }
            }
         }
         public FiniteStateMachineRootDiagram RootDiagram { get; private set; }
         /// <summary>
         /// True from construction and after any change in name or in-use state, until
         /// DisplayUpdated clears it.
         /// </summary>
         public bool UpdateNeeded { get; private set; }
         public IDocumentEditControlInfo EditControlInfo { get; private set; }
         /// <summary>
         /// Assigned from the numbered list in CreateDefaultEditControls and restored by AddDiagram
         /// and RemoveStateMachine.
         /// </summary>
         internal string DefaultStateMachineName { get; set; }

         #endregion
         public void DisplayUpdated()
         {
            UpdateNeeded = false;
         }

         /// <summary>
         /// Clears the diagram, restores its default name and then marks it unused; each step that
         /// changes state also sets UpdateNeeded.
         /// </summary>
         public void RemoveStateMachine()
         {
            RootDiagram.RemoveAllContent();
            DiagramName = DefaultStateMachineName;
            IsDiagramActive = false;
         }

         /// <summary>
         /// RootDiagram stays null when the edit control info is not a split control.
         /// </summary>
         private void GetRootDiagram()
         {
            var splitControlInfo = EditControlInfo as SplitEditControlInfo;
            if (splitControlInfo != null)
            {
               RootDiagram = splitControlInfo.SecondControlInfo.DataContext as FiniteStateMachineRootDiagram;
            }
         }
      }
      #endregion
   }
}

/*
 * Holds a safety state machine document: a set of root diagrams sized by MaxStateMachines, one
 * active configuration component chosen from a per-module-type map, and document settings such as
 * auto start, GUID, build number and fault latch time. A new document goes through Init, which
 * builds the map, selects NI9350, renames the constructor's root diagram and adds unused spare
 * diagrams. A parsed document instead drops its root diagrams and lets AddParsedComponent refill
 * them and the map. At compile time CreateDfirNode bumps the build number at most once while the
 * document stays dirty, then packs the settings into a ProgramInfoNode.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Core;
using NationalInstruments.Dfir;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
  /// <summary>
  /// NonShared makes each MEF request, including Host.CreateInstance in Create, produce a separate
  /// definition instance.
  /// </summary>
  [Export(typeof(FiniteStateMachineDefinition))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class FiniteStateMachineDefinition : FunctionDefinition
  {
    public const string PaletteIdentifier = "SsmPalette";
    public const string PaletteTypeIdentifier = "SsmPalettePaletteType";
    public const string ElementName = "FiniteStateMachineDefinition";
    public const string DefinitionType = ElementName;
    public const string SignalValuesPropertyName = "SignalValues";
    public const string AutoStartPropertyName = "AutoStart";
    public const string GUIDPropertyName = "GUID";
    public const string BuildNumPropertyName = "BuildNumber";
    public const string FaultLatchTimePropertyName = "FaultLatchTime";
    public const string IsInitialPropertyName = "IsInitial";
    public const string SignalsCollapsedPropertyName = "SignalsCollapsed";
    public const string CollapsibleSignalValuesPropertyName = "CollapsibleSignalValues";
    public const string DiagramCleanupPropertyName = "CleanRootStateMachine";
    public const string StateMachineRegionLabelPropertyName = "StateMachineRegionLabel";
    public const string StateMachineTransitionLabelPropertyName = "StateMachineTransitionLabel";
    public const string StateMachineTransitionTypePropertyName = "StateMachineTransitionType";
    public const string StateMachineTransitionPriorityPropertyName = "StateMachineTransitionPriority";
    public const string StateMachineTransitionDelayPropertyName = "StateMachineTransitionDelay";
    public const string StateMachineStateCollapsedPropertyName = "StateMachineStateCollapsed";
    public const string NamePropertyName = "Name";

    /// <summary>
    /// Unique type identifier for this SSM
    /// </summary>
    public static readonly BindingKeyword TypeIdentifier = new BindingKeyword(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

    /// <summary>
    /// Name of the "AutoStart" property.
    /// </summary>
    public static readonly String AutoStartProperty = LocalizationHelpers.NotLocalized(AutoStartPropertyName);

    /// <summary>
    /// Describes the "AutoStart" property
    /// </summary>
    public static readonly PropertySymbol AutoStartPropertySymbol = Element.ExposeStaticProperty<FiniteStateMachineDefinition>(AutoStartPropertyName,
      obj => obj.AutoStart,
      (obj, value) => obj.AutoStart = (bool)value,
      PropertySerializers.BooleanSerializer,
      defaultValue: true);

    /// <summary>
    /// Name of the "GUID" property.
    /// </summary>
    public static readonly String GUIDproperty = LocalizationHelpers.NotLocalized("FileGUID");

    /// <summary>
    /// Describes the "GUID" property
    /// </summary>
    public static readonly PropertySymbol GuidPropertySymbol = Element.ExposeStaticProperty<FiniteStateMachineDefinition>(GUIDproperty,
      obj => obj.DocumentGUID,
      (obj, value) => obj.DocumentGUID = (Guid)value,
      PropertySerializers.GuidSerializer,
      defaultValue: default(Guid));

    /// <summary>
    /// Name of the "GBuildN" property.
    /// </summary>
    public static readonly String BuildNproperty = LocalizationHelpers.NotLocalized("FileBuildNumber");

    /// <summary>
    /// Describes the "BuildN" property
    /// </summary>
    public static readonly PropertySymbol BuildNPropertySymbol = Element.ExposeStaticProperty<FiniteStateMachineDefinition>(BuildNproperty,
      obj => obj.BuildNumber,
      (obj, value) => obj.BuildNumber = (int)value,
      PropertySerializers.IntegerSerializer,
      defaultValue: 0);

    /// <summary>
    /// Name of the "FaultLatchTime" property.
    /// </summary>
    public static readonly string FaultLatchTimeProperty = LocalizationHelpers.NotLocalized(FaultLatchTimePropertyName);

    /// <summary>
    /// Describes the "FaultLatchTime" property
    /// </summary>
    public static readonly PropertySymbol FaultLatchTimePropertySymbol = Element.ExposeStaticProperty<FiniteStateMachineDefinition>(FaultLatchTimeProperty,
      obj => obj.FaultLatchTime,
      (obj, value) => obj.FaultLatchTime = System.Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture),
      PropertySerializers.LongSerializer,
      defaultValue: 61);

    /// <summary>
    /// Clipboard data identifier for copy and paste for Safety State Machine.
    /// </summary>
    public static readonly string ClipboardDataFormat = ClipboardFormatHelper.RegisterClipboardFormat(DragDrop.NIDataFormatPrefix + PaletteIdentifier, LocalizationHelpers.NotLocalized("Safety State Machine"));

    /// <summary>
    /// Format we use to create custom signals in the editor
    /// </summary>
    public static readonly string SignalFormat = "{0} = {1}";

    /// <summary>
    /// Denotes if the Safety State Machine has actually been modified.
    /// </summary>
    private bool _buildIncremented = false;

    /// <summary>
    /// Ssm TRansaction Wiring Behavior.
    /// </summary>
    private IWiringBehavior _ssmWiringBehavior;

    #region ElementOverrides

    /// <summary>
    /// Builds the transition behavior only on first access, through the Lazy wrapper.
    /// </summary>
    protected override Lazy<IWiringBehavior> DefaultWiringBehavior { get; } = new Lazy<IWiringBehavior>(() => new FiniteStateMachineTransitionBehavior());

    public override BindingKeyword ModelDefinitionType => TypeIdentifier;

    public override XName XmlElementName => XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);

    /// <summary>
    /// Gets or sets the state machine root diagram.
    /// </summary>
    public new RootDiagram RootDiagram
    {
      get
      {
        return base.RootDiagram;
      }
      set
      {
        base.RootDiagram = value;
      }
    }

    /// <summary>
    /// Gets the wiring behavior used for transitions.
    /// </summary>
    public IWiringBehavior TransitionBehavior
    {
      get
      {
        if (_ssmWiringBehavior == null)
        {
          // Caches the first IWiringBehavior the host offers; First throws if the host offers
          // none, and later calls reuse the cached instance without querying again.
          _ssmWiringBehavior = Host.QueryService<IWiringBehavior>().First();
        }
        return _ssmWiringBehavior;
      }
    }

    #endregion

    #region GUID and Build number

    /// <summary>
    /// The constructor replaces this default at once by calling UpdateGUID; a parsed document
    /// restores its stored value through GuidPropertySymbol.
    /// </summary>
    public Guid DocumentGUID { get; private set; } = (Guid)GuidPropertySymbol.GetDefaultValue(typeof(Guid));

    public void UpdateGUID()
    {
      // A new identity restarts build numbering, so the build number counts compiles of this GUID
      // only.
      DocumentGUID = Guid.NewGuid();
      BuildNumber = 0;
    }

    /// <summary>
    /// Starts from the symbol default, true.
    /// </summary>
    private bool _autoStart = (bool)AutoStartPropertySymbol.GetDefaultValue(typeof(bool));

    /// <summary>
    /// Gets or sets whether the state machine starts automatically.
    /// </summary>
    public bool AutoStart
    {
      get
      {
        return _autoStart;
      }
      set
      {
        // Enlists a transaction only on a real change; the undo/redo callback writes the field
        // directly, so replaying it does not pass through this setter and enlist again.
        if (!AutoStart.Equals(value))
        {
          bool oldValue = _autoStart;
          _autoStart = value;
          TransactionRecruiter.EnlistPropertyItem(this, AutoStartProperty, oldValue, value, (newValue, reason) => { _autoStart = newValue; }, TransactionHints.Semantic);
        }
      }
    }

    /// <summary>
    /// Starts from the symbol default, 0; the private setter leaves UpdateGUID,
    /// IncrementBuildNumber and BuildNPropertySymbol's setter during parsing as the only writers.
    /// </summary>
    private int _buildNum = (int)BuildNPropertySymbol.GetDefaultValue(typeof(int));

    public int BuildNumber
    {
      get
      {
        return _buildNum;
      }
      private set
      {
        _buildNum = value;
      }
    }

    internal void IncrementBuildNumber()
    {
      // Setting the flag stops CreateDfirNode from bumping again until the flag is cleared.
      BuildNumber++;
      _buildIncremented = true;
    }

    public void ClearBuildIncrementFlag()
    {
      _buildIncremented = false;
    }

    /// <summary>
    /// Written by CompileStarted and CompileFinished, and reset to CompileNotStarted by
    /// CreateDfirNode unless a compile is running.
    /// </summary>
    public SafetyCompileStatus CompileStatus { get; private set; }

    public void CompileStarted()
    {
      CompileStatus = SafetyCompileStatus.CompileInProgress;
    }

    public void CompileFinished(bool succeeded, bool warnings)
    {
      // Failure wins regardless of warnings; on success, warnings pick between the two succeeded
      // states. For example, (true, true) gives CompileSucceededWithWarnings and (false, true)
      // gives CompileFailed.
      if (!succeeded)
        CompileStatus = SafetyCompileStatus.CompileFailed;
      else if (succeeded && warnings)
        CompileStatus = SafetyCompileStatus.CompileSucceededWithWarnings;
      else if (succeeded && !warnings)
        CompileStatus = SafetyCompileStatus.CompileSucceeded;
    }

    #endregion

    /// <summary>
    /// The base receives a fresh state machine root diagram, which Init later renames or, when
    /// parsing, removes.
    /// </summary>
    public FiniteStateMachineDefinition() : base(new FiniteStateMachineRootDiagram(), false)
    {
      UpdateGUID();

      ClearBuildIncrementFlag();
    }

    protected override void Init(IElementCreateInfo info)
    {
      // The map is created before any parsed component arrives, because AddParsedComponent writes
      // into it.
      base.Init(info);

      _configurationMap = new Dictionary<SafetyModuleType, FunctionalSafetyConfigurationModel>();

      // ToList snapshots the diagrams before removal, so the loop does not enumerate the component
      // collection it is changing. Parsed diagrams then arrive through AddParsedComponent.
      if (info.ForParse)
      {
        // Elements parsed from XML
        foreach (RootDiagram element in RootDiagrams.ToList())
        {
          RemoveComponent(element);
        }
      }
      else
      {
        PopulateConfigurationMap();

        // The indexer is safe here because PopulateConfigurationMap has just added an entry for
        // every module type.
        Configuration = _configurationMap[SafetyModuleType.NI9350];

        var existingRoot = RootDiagram as FiniteStateMachineRootDiagram;

        if (existingRoot != null)
        {
          // The existing diagram becomes number 1 and the only one in use.
          existingRoot.Name += " 1";
          existingRoot.InUse = true;
        }

        // MaxStateMachines is read after Configuration is set, so the count comes from NI9350. For
        // example, if it returns 4, the loop runs for i = 0, 1 and 2 and adds unused diagrams
        // numbered 2, 3 and 4. If it returns 1, no diagram is added.
        for (int i = 0; i < MaxStateMachines-1; i++)
        {
          // Create a state machine diagram.
          FiniteStateMachineRootDiagram stateMachineDiagram = FiniteStateMachineRootDiagram.Create(ElementCreateInfo.ForNew);
          stateMachineDiagram.Name += " " + (i + 2);
          stateMachineDiagram.InUse = false;
          AddComponent(stateMachineDiagram);
        }
      }
    }

    /// <summary>
    /// Create definition from XML parsing or exiting script data.
    /// </summary>
    /// <param name="elementCreateInfo">Element create info.</param>
    /// <returns>Function definition model.</returns>
    [ExportDefinitionFactory(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
    [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
    public static FiniteStateMachineDefinition Create(IElementCreateInfo elementCreateInfo)
    {
      // Init runs on the host-created instance, and info.ForParse there picks the parse path or
      // the new-document path.
      var result = elementCreateInfo.Host.CreateInstance<FiniteStateMachineDefinition>();
      result.Init(elementCreateInfo);
      return result;
    }

    /// <summary>
    /// Gives the base class the state machine subtype whenever it needs a fresh root diagram.
    /// </summary>
    protected override RootDiagram CreateNewRootDiagram()
    {
      return new FiniteStateMachineRootDiagram();
    }

    protected override void CreateBatchRules(ICollection<ModelBatchRule> rules)
    {
      // Replaces the base rule set with these six rules; the last one handles compound states.
      rules.Add(new CoreBatchRule());
      rules.Add(new WiringBatchRule());
      rules.Add(new VerticalGrowNodeBoundsRule());
      rules.Add(new ContentBatchRule());
      rules.Add(new WireCommentBatchRule());
      rules.Add(new Rules.CompoundStateBatchRule());
    }

    public override IEnumerable<IDiagramParameter> Parameters
    {
      // Returns null rather than an empty sequence, so callers must check for null before
      // enumerating.
      get { return null; }
    }

    public override void AcceptVisitor(IElementVisitor visitor)
    {
      // The base traversal runs before or after the state machine callback according to
      // BaseCalling. Visitors that are not IStateMachineVisitor get only the base traversal.
      if (visitor.BaseCalling == ElementVisitorBaseCalling.Before)
      {
        base.AcceptVisitor(visitor);
      }

      var stateMachineVisitor = visitor as IStateMachineVisitor;

      if (stateMachineVisitor != null)
      {
        stateMachineVisitor.VisitFiniteStateMachine(this);
      }

      if (visitor.BaseCalling == ElementVisitorBaseCalling.After)
      {
        base.AcceptVisitor(visitor);
      }
    }

    /// <summary>
    /// Gets the configuration data source for this state machine.
    /// </summary>
    public ConfigurationDataSource ConfigurationDataSource
    {
      get
      {
        // Each read builds a new data source around this definition, so nothing is cached between
        // reads.
        return new ConfigurationDataSource(this);
      }
    }

    /// <summary>
    /// DFIR node for the native FunctionalSafetyNode.
    /// </summary>
    /// <param name="diagram">The state machine diagram.</param>
    /// <returns>DFIR node.</returns>
    internal ProgramInfoNode CreateDfirNode(Dfir.Diagram diagram)
    {
      // only update the diagram build number when something has been changed and
      // when the build number has not been updated before
      if (TransactionManager != null && TransactionManager.IsDirty)
      {
        // While the document stays dirty, only the first compile increments. Once the transaction
        // manager reports it clean, the flag is cleared so the next edit bumps again. For example,
        // build 5, then an edit and two compiles gives 6 and 6; after it is clean, another edit
        // and compile gives 7.
        if (!_buildIncremented)
        {
          IncrementBuildNumber();
        }
      }
      else
      {
        ClearBuildIncrementFlag();
      }

      if (CompileStatus != SafetyCompileStatus.CompileInProgress)
      {
        // Any status left from an earlier compile is reset so that a stale result is not shown.
        CompileStatus = SafetyCompileStatus.CompileNotStarted;
      }

      // Module type comes from the currently active configuration, so SetModuleType must be called
      // before this to compile for another module.
      return new ProgramInfoNode(diagram
                                , Configuration.ModuleType
                                , AutoStart
                                , DocumentGUID
                                , BuildNumber
                                , FaultLatchTime
                                , CompileOutputLocation
                                , CompileOutputBaseName
                                );
    }

    #region RootDiagrams and Configurations

    /// <summary>
    /// Gets the root diagram containing the state machine.
    /// </summary>
    public IEnumerable<FiniteStateMachineRootDiagram> RootDiagrams
    {
      get
      {
        // Includes spare diagrams that are not in use. The query is lazy and re-evaluated on each
        // enumeration.
        return Components.OfType<FiniteStateMachineRootDiagram>();
      }
    }

    public IEnumerable<FiniteStateMachineRootDiagram> RootDiagramsInUse
    {
      get
      {
        // Only diagrams flagged InUse, which is the subset shown as active state machines.
        return Components.OfType<FiniteStateMachineRootDiagram>().Where(d => d.InUse);
      }
    }

    protected override void AddParsedComponent(Element component)
    {
      // Root diagrams return early and never reach the base handler.
      if (component is FiniteStateMachineRootDiagram)
      {
        AddComponent(component);
        return;
      }
      else if (component is FunctionalSafetyConfigurationModel)
      {
        var config = (FunctionalSafetyConfigurationModel)component;
        // A later configuration for the same module type replaces an earlier one in the map.
        // Control then falls through to the base handler, so the parsed configuration also becomes
        // a component.
        _configurationMap[config.ModuleType] = config;

        // Make sure the map is complete
        PopulateConfigurationMap();
      }

      base.AddParsedComponent(component);
    }

    public FunctionalSafetyConfigurationModel Configuration
    {
      get
      {
        // When no configuration component exists, a new unattached NI9350 placeholder is built on
        // every read, so changes to it are not kept.
        var result = Components.OfType<FunctionalSafetyConfigurationModel>().FirstOrDefault();
        if (result == null)
        {
          result = new FunctionalSafetyConfigurationModel(SafetyModuleType.NI9350, String.Empty);
        }
        return result;
      }

      private set
      {
        var result = Components.OfType<FunctionalSafetyConfigurationModel>().FirstOrDefault();
        // Swaps the component only when it differs. The replaced configuration leaves the
        // components but stays in the map, so switching back to its module type restores its
        // settings.
        if (result != value)
        {
          RemoveComponent(result);
          AddComponent(value);
        }
      }
    }

    public void SetModuleType(SafetyModuleType moduleType)
    {
      // Selecting the current type does nothing; any other type relies on the map having an entry
      // for every module type.
      if (moduleType != Configuration.ModuleType)
      {
        Configuration = _configurationMap[moduleType];
      }
    }

    private void PopulateConfigurationMap()
    {
      // Covers every value of the enum, so the map lookups in Init and SetModuleType find an
      // entry.
      var moduleTypes = Enum.GetValues(typeof(SafetyModuleType)).Cast<SafetyModuleType>().ToList();

      foreach (SafetyModuleType moduleType in moduleTypes)
      {
        // Existing entries, including parsed ones, are kept; only missing types get a default
        // configuration named "Mod1".
        if (!_configurationMap.ContainsKey(moduleType))
        {
          _configurationMap[moduleType] = new FunctionalSafetyConfigurationModel(moduleType, "Mod1");
        }
      }
    }

    /// <summary>
    /// Null until Init runs; keyed by module type and holding one configuration per type.
    /// </summary>
    private Dictionary<SafetyModuleType, FunctionalSafetyConfigurationModel> _configurationMap;

    #endregion

    /// <summary>
    /// The maximum number of SSMs that can be PDs.
    /// </summary>
    /// <returns>Max number of SSMs that can be PDs.</returns>
    public int MaxStateMachines => ModuleCapabilities.Modules[Configuration.ModuleType].NumberOfStateMachineDiagrams;

    public Task UpdateDiagramWithNewSignalName(string oldName, string newName)
    {
      // The word boundaries stop partial names from matching, so renaming A leaves AB untouched.
      // The old name is escaped, so any regex characters in it match only themselves.
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\b" + System.Text.RegularExpressions.Regex.Escape(oldName) + @"\b");

      // Searches the whole element tree, so states inside compound states are included.
      var states = GetDescendantsBreadthFirst().OfType<IState>();

      foreach (var state in states)
      {
        // The match is case-sensitive, so a reference spelled with different case is not renamed.
        state.SignalValues = regex.Replace(state.SignalValues, newName);
      }

      var transitions = GetDescendantsBreadthFirst().OfType<Transition>();

      foreach (var transition in transitions)
      {
        // Transitions without a comment are skipped.
        if (transition.Comment != null)
          transition.Comment.Text = regex.Replace(transition.Comment.Text, newName);
      }

      // All work is done synchronously before returning, so the task is already complete.
      return AsyncHelpers.CompletedTask;
    }

    /// <summary>
    /// The symbol default is a boxed int, so it is unboxed as int and widened to long. The symbol's
    /// setter uses Convert.ToInt64, so it accepts any numeric value.
    /// </summary>
    public long FaultLatchTime { get; set; } = (int)FaultLatchTimePropertySymbol.GetDefaultValue(typeof(int));

    /// <summary>
    /// Passed unchanged to ProgramInfoNode along with CompileOutputBaseName. Both start empty.
    /// </summary>
    public string CompileOutputLocation { get; set; } = string.Empty;

    public string CompileOutputBaseName { get; set; } = string.Empty;
  }
}

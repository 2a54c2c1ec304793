using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.Core;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.CompactRio.FunctionalSafety.Common.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model;
using NationalInstruments.CompactRio.FunctionalSafety.FunctionalSafetyCompiler.Dfir;
using NationalInstruments.Dfir;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel
{
    /// <summary>
    /// Root diagram of a parallel state machine.
    /// </summary>
    public class FiniteStateMachineRootDiagram : RootDiagram, IStateMachineDiagram
    {
        #region Private Fields
        /// <summary>
        /// Field defaults come from the property symbols, so a fresh diagram and a deserialized one
        /// without the attribute start with the same values.
        /// </summary>
        private bool _inUse = (bool)InUsePropertySymbol.GetDefaultValue(typeof(bool));
        private bool _signalsCollapsed = (bool)SignalsCollapsedPropertySymbol.GetDefaultValue(typeof(bool));
        private string _name = (string)NamePropertySymbol.GetDefaultValue(typeof(string));
        #endregion
        #region Public Members
        /// <summary>
        /// The ID of the InUse property.
        /// </summary>
        public static readonly string InUseProperty = "InUse".NotLocalized();
        
        /// <summary>
        /// A static helper for setting up a PropertySymbol to hold the InUse property.
        /// </summary>
        public static readonly PropertySymbol InUsePropertySymbol = ExposeStaticProperty(
            InUseProperty,
            (FiniteStateMachineRootDiagram obj) => obj.InUse,
            (FiniteStateMachineRootDiagram obj, object value) => obj.InUse = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// A static helper for setting up a PropertySymbol to hold the SignalsCollapsed property.
        /// </summary>
        public static readonly PropertySymbol SignalsCollapsedPropertySymbol = ExposeStaticProperty(
            "SignalsCollapsed",
            (FiniteStateMachineRootDiagram obj) => obj.SignalsCollapsed,
            (FiniteStateMachineRootDiagram obj, object value) => obj.SignalsCollapsed = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// The ID of the Name property.
        /// </summary>
        public static readonly string NameProperty = "Name".NotLocalized();

        /// <summary>
        /// A static helper for setting up a PropertySymbol to hold the Name property.
        /// </summary>
        public static readonly PropertySymbol NamePropertySymbol = ExposeStaticProperty(
            NameProperty,
            (FiniteStateMachineRootDiagram obj) => obj.Name,
            (FiniteStateMachineRootDiagram obj, object value) => obj.Name = (string)value,
            PropertySerializers.StringSerializer,
            LocalizedStrings.StateMachineDefaultName);
        
        /// <summary>
        /// The ID of the SignalValues property.
        /// </summary>
        public static readonly string SignalValuesProperty = "SignalValues".NotLocalized();

        /// <summary>
        /// A static helper for setting up a PropertySymbol to hold the SignalValues property.
        /// </summary>
        public static readonly PropertySymbol SignalValuesPropertySymbol = ExposeStaticProperty(
            SignalValuesProperty,
            (FiniteStateMachineRootDiagram obj) => obj.SignalValues,
            (FiniteStateMachineRootDiagram obj, object value) => { return; },
            PropertySerializers.StringSerializer,
            string.Empty,
            PropertySymbolAttributes.Derived);

        private const string ElementName = "FiniteStateMachineRootDiagram";

        /// <summary>
        /// Contruct a new FiniteStateMachineRootDiagram.
        /// </summary>
        public FiniteStateMachineRootDiagram()
        { }

        /// <summary>
        /// Constructor used during reload.
        /// </summary>
        public FiniteStateMachineRootDiagram(bool reload)
        { }

        /// <summary>
        /// The definition for the root diagram.
        /// </summary>
        public FiniteStateMachineDefinition FiniteStateMachineDefinition => Definition as FiniteStateMachineDefinition;

        /// <summary>
        /// Is the state machine in use or is it free for use
        /// </summary>
        public bool InUse
        {
            get
            {
                return _inUse;
            }
            set
            {
                // An unchanged value returns before enlisting, so repeated evaluation by the
                // compiler or a debug value never creates a transaction.
                if (InUse.Equals(value)) return; //avoid transactions (possible infinite loop) from evaluation of props by compiler or a debug value
                bool oldValue = _inUse;
                _inUse = value;

                // The undo action writes the field directly, so an undo never reenters this setter
                // or enlists a new transaction.
                TransactionRecruiter.EnlistPropertyItem(this, InUseProperty, oldValue, value, (f, _) => { _inUse = f; }, TransactionHints.Semantic);
            }
        }

        /// <summary>
        /// Are the signals showing in closed or open mode
        /// </summary>
        public bool SignalsCollapsed
        {
            get
            {
                return _signalsCollapsed;
            }
            set
            {
                // Same guard as InUse: writing the current value records no transaction.
                if (SignalsCollapsed.Equals(value)) return; //avoid transactions (possible infinite loop) from evaluation of props by compiler or a debug value
                bool oldValue = _signalsCollapsed;
                _signalsCollapsed = value;

                TransactionRecruiter.EnlistPropertyItem(this, "SignalsCollapsed", oldValue, value, (f, _) => { _signalsCollapsed = f; }, TransactionHints.Semantic);
            }
        }

        /// <summary>
        /// The name of the state machine.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The name is trimmed before comparison and storage, so leading or trailing blanks
                // never reach the stored name.
                string newName = value.Trim();
                // A null value throws at Trim above rather than being ignored.
                if (Name.Equals(newName)) return;
                // check unique
                if (FiniteStateMachineDefinition?.RootDiagrams.All(d => (!d.InUse || d.Name != newName)) ?? true)
                {
                    int result = 0;
                    // Spaces are stripped before native validation, so inner spaces are allowed
                    // while other characters must pass the native user-name rule. Both the result
                    // flag of 1 and a zero return are required.
                    int returnCode = NativeMethods.IsValidUserNameUTF16(newName.Replace(" ", string.Empty), ref result);
                    if (result == 1 && returnCode == 0)
                    {
                        string oldName = _name;
                        _name = newName;

                        TransactionRecruiter.EnlistPropertyItem(this, NameProperty, oldName, newName, (f, _) => { _name = f; }, TransactionHints.Semantic);
                    }
                }
            }
        }

        /// <summary>
        /// Output signals of the embedded states..
        /// </summary>
        public string SignalValues
        {
            get
            {
                string signalValues = null;

                // Signal names from every descendant state are gathered and duplicates removed
                // ignoring case, so "Out1" and "out1" produce one entry.
                IEnumerable<IState> states = GetDescendantsBreadthFirst(null).OfType<IState>();
                IEnumerable<string> signals =
                    states.SelectMany(state => state.SignalsWritten())
                        .Distinct(StringComparer.InvariantCultureIgnoreCase);

                FunctionalSafetyConfigurationModel config = FiniteStateMachineDefinition?.Configuration;

                // Each signal is matched, ignoring case, against digital output or variable
                // channels in the configuration. Signals with no matching channel, or no
                // configuration at all, are dropped.
                List<Tuple<string, FunctionalSafetyConfigurable>> configurablesToWrite = signals.Select(s => config?.Channels
                                                                                              .Where(c => c is DigitalOutputChannel || c is VariableChannel)
                                                                                              .FirstOrDefault(c => c.Name.Equals(s, StringComparison.InvariantCultureIgnoreCase)) is FunctionalSafetyConfigurable configurable
                                                                                                  ? new Tuple<string, FunctionalSafetyConfigurable>(s, configurable)
                                                                                                  : null).Where(t => t != null).ToList();
                // Digital outputs come first in ascending channel number, then variable channels
                // ordered by name. For example, DO 3, DO 1 and variable "B" become DO 1, DO 3,
                // "B".
                configurablesToWrite.Sort((s1, s2) =>
                {
                    FunctionalSafetyConfigurable channel1 = s1.Item2;
                    FunctionalSafetyConfigurable channel2 = s2.Item2;
                    if (channel1 is DigitalOutputChannel)
                    {
                        if (channel2 is DigitalOutputChannel)
                        {
                            DigitalOutputChannel digitalChannel1 = (DigitalOutputChannel)channel1;
                            DigitalOutputChannel digitalChannel2 = (DigitalOutputChannel)channel2;

                            return digitalChannel1.ChannelNumber.CompareTo(digitalChannel2.ChannelNumber);
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (channel2 is DigitalOutputChannel)
                    {
                        return 1;
                    }
                    else
                    {
                        VariableChannel variableChannel1 = channel1 as VariableChannel;
                        VariableChannel variableChannel2 = channel2 as VariableChannel;

                        // Both casts succeed here because only digital output and variable
                        // channels passed the filter above.
                        return variableChannel1.Name.CompareTo(variableChannel2.Name);
                    }
                });

                // Each entry is one formatted name and default value line. The final Trim strips
                // the trailing newline, and an empty list gives an empty string.
                signalValues = string.Empty;
                configurablesToWrite.ForEach(signal =>
                {
                    if (signal.Item2 is DigitalOutputChannel)
                    {
                        DigitalOutputChannel digitalChannel = (DigitalOutputChannel)signal.Item2;

                        signalValues += string.Format(CultureInfo.InvariantCulture, FiniteStateMachineDefinition.SignalFormat, digitalChannel.Name, digitalChannel.DefaultValue) + "\n";
                    }

                    if (signal.Item2 is VariableChannel)
                    {
                        VariableChannel variableChannel = (VariableChannel)signal.Item2;

                        signalValues += string.Format(CultureInfo.InvariantCulture, FiniteStateMachineDefinition.SignalFormat, variableChannel.Name, variableChannel.DefaultValue) + "\n";
                    }
                });

                // signalValues is never null at this point, so the symbol default is not reached
                // in practice.
                return signalValues?.Trim() ?? (string)SignalValuesPropertySymbol.GetDefaultValue(typeof(string));
            }
        }

        #endregion
        #region Element Overrides
        protected override IDocumentation CreateDocumentation()
        {
            return new FsPluginDocumentation(LocalizedStrings.StateMachineTitle);
        }

        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName); }
        }

        /// <summary>
        /// Create function for deserialization.
        /// </summary>
        /// <param name="elementCreateInfo">The create info for the element.</param>
        /// <returns>The root diagram for XML.</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static FiniteStateMachineRootDiagram Create(IElementCreateInfo elementCreateInfo)
        {
            // The reload constructor is used, and Init then applies the persisted create info.
            var rootDiagram = new FiniteStateMachineRootDiagram(true);
            rootDiagram.Init(elementCreateInfo);
            return rootDiagram;
        }
        #endregion

        #region IElement Members
        /// <summary>
        /// Send a visitor to this element, no extra functionality added at the moment.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void AcceptVisitor(IElementVisitor visitor)
        {
            // The base visit runs before or after the state machine callback according to the
            // visitor's BaseCalling setting, and not at all otherwise.
            if (visitor.BaseCalling == ElementVisitorBaseCalling.Before)
                base.AcceptVisitor(visitor);

            (visitor as IStateMachineVisitor)?.VisitRootStateMachine(this);

            if (visitor.BaseCalling == ElementVisitorBaseCalling.After)
                base.AcceptVisitor(visitor);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Whether this root diagram has an initial state.
        /// </summary>
        public bool HasInitialState(IState state)
        {
            // The given state is excluded, so it answers whether some other child state is already
            // initial. Pass null to ask about any state.
            return Children.OfType<IState>().Any(s => s.IsInitial && !s.Equals(state));
        }

        /// <summary>
        /// Creates the DFIR node.
        /// </summary>
        /// <param name="dfirDiagram">The diagram DFIR node.</param>
        internal ParallelStateMachineNode CreateDfirNode(Dfir.Diagram dfirDiagram)
        {
            // The DFIR node receives the same sorted default signal text and name shown in the
            // editor.
            return new ParallelStateMachineNode(dfirDiagram, SignalValues, Name);
        }

        /// <summary>
        /// Removes all elements in the render of the Diagram.
        /// </summary>
        internal void RemoveAllContent()
        {
            // Children are copied into an array first because RemoveChild changes the collection
            // during the loop.
            IViewElement[] elementDiagramChildren = Children.ToList().ToArray();
            foreach (var viewChild in elementDiagramChildren)
            {
                RemoveChild(viewChild);
            }
        }

        /// <summary>
        /// Removes the initial state flag from all states..
        /// </summary>
        public void RemoveInitialState()
        {
            // Only direct child states are cleared; nested descendants keep their flag.
            Children.OfType<IState>().ForEach(state => state.IsInitial = false);
        }
        #endregion
    }
}

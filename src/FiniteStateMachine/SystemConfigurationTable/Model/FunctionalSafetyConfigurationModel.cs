using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SystemConfigurationTable.Model
{
    /// <summary>
    /// Model used to set the configuration settings and save them for future loading
    /// </summary>
    public class FunctionalSafetyConfigurationModel : Content
    {

        NationalInstruments.SourceModel.OwnerComponentCollection _components;
        private const string ElementName = "FunctionalSafetyConfigurationModel";
        /// <summary>
        /// The xml element name of the current object
        /// The Xml element name
        /// </summary>
        public override XName XmlElementName
        {
            get
            {
                return XName.Get(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName);
            }
        }

         /// <summary>
        /// ModuleType property symbol
        /// </summary>
        public static readonly string ModuleTypeProperty = "moduleType".NotLocalized();
        /// <summary>
        /// ModuleType property symbol
        /// </summary>
        public static readonly PropertySymbol ModuleTypePropertySymbol = Element.ExposeStaticProperty<FunctionalSafetyConfigurationModel>(ModuleTypeProperty, obj => obj.ModuleType, (obj, value) => obj.ModuleType = (SafetyModuleType)value, PropertySerializers.IntegerSerializer, SafetyModuleType.NI9350);

        /// <summary>
        /// The field starts from the symbol's declared default, so a model loaded from xml without
        /// this property still has a defined module type.
        /// </summary>
        private SafetyModuleType _moduleType = (SafetyModuleType)ModuleTypePropertySymbol.GetDefaultValue(typeof(SafetyModuleType));
        /// <summary>
        /// Gets or sets the ModuleType -- This property is enumerable and it is a SystemConfigurationTable property
        /// </summary>
        public SafetyModuleType ModuleType
        {
            get
            {
                return _moduleType;
            }

            set
            {
                // Setting the current value again enlists nothing, so no empty undo step is
                // recorded.
                if (!ModuleType.Equals(value))
                {
                    var oldValue = _moduleType;  
                    // The field is written before the transaction is enlisted. The callback then
                    // restores the old or new value on undo or redo.
                    _moduleType = value;
                    TransactionRecruiter.EnlistPropertyItem(this, ModuleTypeProperty, oldValue, value,
                    (f, _) => { _moduleType = f; }, TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Create the Safety Configuration object model from xml
        /// </summary>
        /// <param name="elementCreateInfo">The xml element info.</param>
        /// <returns>Returns safety model configuration</returns>
        [XmlParserFactoryMethod(ElementName, FunctionalSafetyNamespaceSchema.ParsableNamespaceName)]
        public static FunctionalSafetyConfigurationModel Create(IElementCreateInfo elementCreateInfo)
        {
            var model = new FunctionalSafetyConfigurationModel();
            model.Init(elementCreateInfo);
            return model;
        }

        /// <summary>
        /// FunctionalSafetyConfigurationModel constructor
        /// </summary>
        /// <param name="moduleType">The selected module type</param>
        /// <param name="moduleAlias">The specified module alias</param>
        public FunctionalSafetyConfigurationModel(SafetyModuleType moduleType, string moduleAlias)
        {
            this.ModuleType = moduleType;
            // Channels are built only by this constructor. The parameterless path used when
            // loading from xml relies on the saved components instead.
            CreateModuleChannels(moduleAlias);
        }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        /// <remarks>
        /// Only used when an object needs to be created from xml
        /// </remarks>
        public FunctionalSafetyConfigurationModel()
        {

        }

        /// <summary>
        /// The child from current object
        /// Implementers should look up the element resolver to enumerate the
        /// strongly typed collections they provide.
        /// </summary>
        public override IEnumerable<Element> Components
        {
            get
            {
                // The collection is created lazily on first access and cached for later reads.
                return _components ?? (_components = new NationalInstruments.SourceModel.OwnerComponentCollection(this));
            }
        }

        /// <summary>
        /// Sends a notification to a visitor
        /// As part of visiting this object, the overriding method should call the
        /// base implementation if the visitor wants to continue visiting along the
        /// inheritance hierarchy
        /// In the ambiguous case of the model being both a visitor and an IElementVisitor
        /// the visitor pattern will take precedence
        /// </summary>
        /// <param name="visitor">an object that can visit elements</param>
        public override void AcceptVisitor(IElementVisitor visitor)
        {
            // Only channel visitors get the specific callback. BaseCalling decides whether the
            // base visit happens before or after it. Any other value runs neither, so only
            // VisitConfigurationModel is called.
            if (visitor is IChannelVisitor channelVisitor)
            {
                if (channelVisitor.BaseCalling == ElementVisitorBaseCalling.Before)
                {
                    base.AcceptVisitor(visitor);
                }

                channelVisitor.VisitConfigurationModel(this);

                if (channelVisitor.BaseCalling == ElementVisitorBaseCalling.After)
                {
                    base.AcceptVisitor(visitor);
                }
            }
            else
            {
                base.AcceptVisitor(visitor);
            }
        }


        /// <summary>
        /// Returns models components filtered by <see cref="FunctionalSafetyConfigurable"/> 
        /// </summary>
        public IEnumerable<FunctionalSafetyConfigurable> Channels
        {
            get
            {
                return Components.OfType<FunctionalSafetyConfigurable>();
            }
        }

        /// <summary>
        /// Creates model channels based on module type
        /// </summary>
        /// <param name="moduleAlias">Module Instance Alias</param>
        private void CreateModuleChannels(string moduleAlias)
        {
            // Rows are collected first and then added in one pass, in this order: digital inputs,
            // digital outputs, the user LED and analog inputs. The order of Channels follows the
            // order in which components are added.
            List<FunctionalSafetyConfigurable> rowsCollection = new List<FunctionalSafetyConfigurable>();
            // The indexer is expected to throw when ModuleType has no entry in
            // ModuleCapabilities.Modules. ModuleType is set in the constructor before this method
            // runs.
            var module = ModuleCapabilities.Modules[this.ModuleType];

            for (int i = 0; i < module.NumberOfDI; i++)
            {
                var diRow = new DigitalInputChannel(moduleAlias, i);
                diRow.UpdateConfigurations();
                rowsCollection.Add(diRow);
            }
            // doIndex is declared outside the loop because its final value, the output count, is
            // needed after the loop for the LED row.
            int doIndex = 0;
            for (; doIndex < module.NumberOfDO; doIndex++)
            {
                var doRow = new DigitalOutputChannel(moduleAlias, doIndex);
                doRow.UpdateConfigurations();
                rowsCollection.Add(doRow);
            }
            // The user LED row takes the index that follows the last digital output. With a module
            // that has 4 outputs it gets 4; with no outputs it gets 0.
            var userLEDRow = new UserLEDChannel(moduleAlias, doIndex);
            userLEDRow.UpdateConfigurations();
            rowsCollection.Add(userLEDRow);
            for (int i = 0; i < module.NumberOfAI; i++)
            {
                var aiRow = new AnalogChannel(moduleAlias, i, Direction.Input);
                aiRow.UpdateConfigurations();
                rowsCollection.Add(aiRow);
            }
            foreach (var element in rowsCollection)
            {
                this.AddComponent(element);
            }
        }


        /// <summary>
        /// Returns the channel matching the given channel
        /// </summary>
        /// <param name="channel">The channel for which to find a match</param>
        /// <returns>The matching channel</returns>
        public IOChannel GetMatchingIO(IOChannel channel)
        {
            var items = Channels.OfType<IOChannel>();
            // Pairs a channel with the digital channel of the opposite direction and the same
            // number. Any input type other than DigitalInput looks for a DigitalInput. First
            // throws when no such channel exists.
            return items.First<IOChannel>(chan=> chan.ChannelType == (channel.ChannelType == ChannelType.DigitalInput ? ChannelType.DigitalOutput : ChannelType.DigitalInput )
                                                     && chan.ChannelNumber == channel.ChannelNumber);
        }     
        
        /// <summary>
        /// Returns the digital input channel that is contiguous to the given channel
        /// </summary>
        /// <param name="channel">The channel for which to find a contiguous channel</param>
        /// <returns>The contiguous channel</returns>
        public IOChannel GetAdjacentInput(DigitalInputChannel channel)
        {
            var items = this.Channels.OfType<IOChannel>();
            // The adjacent input is the digital input numbered one higher. First throws for the
            // last input, because it has no neighbour.
            return items.First<IOChannel>(chan => chan.ChannelType == ChannelType.DigitalInput 
                                                  && chan.ChannelNumber == channel.ChannelNumber+1);
        }
        
        public IOChannel CorrespondingInput(IOChannel channel)
        {
            var items = this.Channels.OfType<IOChannel>();
            // First throws when there is no digital input with the same number.
            return items.First<IOChannel>(chan => chan.ChannelType == ChannelType.DigitalInput
                                                  && chan.ChannelNumber == channel.ChannelNumber);
        }
        /// <summary>
        /// Returns the digital output channel that is contiguous to the given channel
        /// </summary>
        /// <param name="channel">The channel for which to find a contiguous channel</param>
        /// <returns>The contiguous channel</returns>
        public IOChannel GetAdjacentOutput(DigitalOutputChannel channel)
        {
            var items = this.Channels.OfType<IOChannel>();
            // The adjacent output is the digital output numbered one higher. First throws for the
            // last output.
            return items.First<IOChannel>(chan => chan.ChannelType == ChannelType.DigitalOutput
                                                  && chan.ChannelNumber == channel.ChannelNumber + 1);
        }
        
        /// <summary>
        /// Returns the analog input channels that are contiguous to the given channel
        /// </summary>
        /// <param name="channel">The channel for which to find the contiguous channels</param>
        /// <param name="count">The number of contiguous channels to find</param>
        /// <returns>The contiguous channels</returns>
        public IEnumerable<AnalogChannel> CorrespondingAnalogInputs(AnalogChannel channel, int count)
        {
            var items = this.Channels.OfType<AnalogChannel>();
            // Selects analog channels numbered from channel+1 through channel+count, inclusive at
            // both ends. Example: channel 2 and count 3 select 3, 4 and 5. A count of zero or less
            // gives an empty result, and numbers beyond the module's range are simply absent.
            return items.Where<AnalogChannel>(chan => channel.ChannelNumber < chan.ChannelNumber && channel.ChannelNumber + count >= chan.ChannelNumber);
        }
        
        /// <summary>
        /// Returns the digital output channel that is corresponding to the given channel
        /// </summary>
        /// <param name="channel">The channel for which to find a corresponding channel</param>
        /// <returns>The corresponding channel</returns>
        public IOChannel CorrespondingOutput(IOChannel channel)
        {
            var items = this.Channels.OfType<IOChannel>();
            // First throws when there is no digital output with the same number.
            return items.First<IOChannel>(chan => chan.ChannelType == ChannelType.DigitalOutput
                                                  && chan.ChannelNumber == channel.ChannelNumber);
        }

        /// <summary>
        /// Gets the variable channels
        /// </summary>
        public IEnumerable<VariableChannel> VariableChannels
        {
            get { return Channels.OfType<VariableChannel>(); }
        }
        
        /// <summary>
        /// Gets the digital input channels 
        /// </summary>
        public IEnumerable<DigitalInputChannel> DigitalInputChannels
        {
            get { return Channels.OfType<DigitalInputChannel>(); }
        }

        /// <summary>
        /// Gets the digital output channels 
        /// </summary>
        public IEnumerable<DigitalOutputChannel> DigitalOutputChannels
        {
            get { return Channels.OfType<DigitalOutputChannel>(); }
        }

        /// <summary>Gets the analog channels</summary>
        public IEnumerable<AnalogChannel> AnalogChannels
        {
            get { return Channels.OfType<AnalogChannel>(); }
        }

        /// <summary>
        /// Adds a variable to this configuration model if there is room available.
        /// </summary>
        /// <returns><c>true</c> when the variable was added, <c>false</c> when there's no room left.</returns>
        public bool AddVariable()
        {
            // The count of existing variables is checked against the module's limit first, so a
            // full model returns false before any number is searched for or any component is
            // added.
            if (Components.OfType<VariableChannel>().Count() >= ModuleCapabilities.Modules[ModuleType].NumberOfVariables)
                return false;
            
            // Finds the lowest variable number not yet in use. Walking the numbers in ascending
            // order, the counter rises for each consecutive match and the walk stops at the first
            // gap. Example: numbers 0, 1, 3 give 2; numbers 0, 1, 2 give 3. The walk uses the
            // stored numbers and keeps no list of free numbers.
            int variableIndex = 0;
            // Any is used only to stop the walk early; its result is discarded, and the lambda
            // changes the captured variableIndex as a side effect.
            Components.OfType<VariableChannel>().OrderBy(v => v.VariableNumber).Any(v =>
                {
                    if (v.VariableNumber == variableIndex)
                        variableIndex++;
                    else
                        return true;

                    return false;
                }
            );

            // The display name is formatted with the invariant culture, so the number in the
            // default name does not depend on the user's locale.
            var variable = new VariableChannel(variableIndex, string.Format(CultureInfo.InvariantCulture,
                LocalizedStrings.FunctionalSafetyConfigurationModel_VarNumbered, variableIndex));

            AddComponent(variable);

            return true;
        }

        /// <summary>
        /// Removes the specified variables from this configuration model
        /// </summary>
        /// <param name="variables"></param>
        public void RemoveVariables(IEnumerable<VariableChannel> variables)
        {
            // The list is copied first, so a caller can pass a sequence built on Components
            // without it being changed while it is being enumerated.
            variables.ToList().ForEach(v => RemoveComponent(v));
        }

        public static string MapChannelTypeEnumToChannelTypeName(ChannelType type)
        {
            // A type that has no case here returns an empty string.
            var typeString = string.Empty;

            switch (type)
            {
                case ChannelType.DigitalInput:
                    typeString = LocalizedStrings.ChannelType_DigitalInputs;
                    break;

                case ChannelType.DigitalOutput:
                    typeString = LocalizedStrings.ChannelType_DigitalOutputs;
                    break;

                case ChannelType.Analog:
                    typeString = LocalizedStrings.ChannelType_Analog;
                    break;

                case ChannelType.Variable:
                    typeString = LocalizedStrings.ChannelType_Variables;
                    break;

                case ChannelType.FaultOrWarning:
                    typeString = LocalizedStrings.ChannelType_Faults;
                    break;

                case ChannelType.None:
                    typeString = LocalizedStrings.ChannelType_None;
                    break;
            }

            return typeString;
        }
        
        /// <summary>
        /// Check to see if the signal name is empty, null, or a duplicate of the supplied signal name.
        /// </summary>
        /// <param name="newName"></param>
        /// <returns>Returns whether the signal name is empty, null, or a duplicate of the supplied signal name.</returns>
        public bool CheckForDuplicateSignalName(string newName)
        {
            // The search walks every descendant, not only direct channels, and uses an ordinal,
            // case-sensitive comparison.
            return string.IsNullOrEmpty(newName) || this.GetDescendantsBreadthFirst(null).OfType<FunctionalSafetyConfigurable>().Any(c => c.Name == newName);
        }

    }
}

using System.Collections.Generic;
using System.Linq;


namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    /// <summary>
    /// Safety Module Type.
    /// </summary>
    public enum SafetyModuleType
    {
        /// <summary>
        /// Capabilities are defined in Modules. NumberOfAI keeps its default of 0 here.
        /// </summary>
        NI9350,
        /// <summary>
        /// 4-Channel DI, 4-Channel DO
        /// </summary>
        NI9351,
    }

    /// <summary>
    /// Module Capabilities.
    /// </summary>
    public static class ModuleCapabilities
    {
        /// <summary>
        /// Get the resources allocated for each module type, number of Diagrams, number of variables, number of inputs and outputs available respectively.
        /// </summary>
        public static readonly SortedDictionary<SafetyModuleType, ModuleInfo> Modules = new SortedDictionary<SafetyModuleType, ModuleInfo>()
            {
                { SafetyModuleType.NI9350, new ModuleInfo() {ModuleType = SafetyModuleType.NI9350,ModuleName=Resources.LocalizedStrings.NI9350, ModuleNumber="9350", NumberOfDI=8, NumberOfDO=8, NumberOfVariables=24, NumberOfStateMachineDiagrams=8} },
                { SafetyModuleType.NI9351, new ModuleInfo() {ModuleName=Resources.LocalizedStrings.NI9351, ModuleType=SafetyModuleType.NI9351, ModuleNumber="9351", NumberOfDI=4, NumberOfDO=4, NumberOfAI=4, NumberOfVariables=24, NumberOfStateMachineDiagrams=4} }
            };

        /// <summary>
        /// Gets the module name of a given <see cref="SafetyModuleType"/>.
        /// </summary>
        /// <param name="module">The specific <see cref="SafetyModuleType"/>.</param>
        /// <returns>The module name as a string.</returns>
        public static string GetModuleName(SafetyModuleType module)
        {
            // Throws KeyNotFoundException for a type that has no entry in Modules.
            return Modules[module].ModuleName;
        }

        /// <summary>
        /// Gets the module number of a given <see cref="SafetyModuleType"/>.
        /// </summary>
        /// <param name="moduleType">The specific <see cref="SafetyModuleType"/>.</param>
        /// <returns>The module name as a string.</returns>
        public static string GetModuleNumberAsString(SafetyModuleType moduleType)
        {
            return Modules[moduleType].ModuleNumber;
        }

        /// <summary>
        /// Gets the <see cref="SafetyModuleType"/> given a module number as a string.
        /// </summary>
        /// <param name="moduleNumber">Module number (e.g. "9350").</param>
        /// <returns>The <see cref="SafetyModuleType"/>.</returns>
        public static SafetyModuleType GetModuleTypeFromModuleNumberString(string moduleNumber)
        {
            // Matching is exact and case-sensitive; an unknown number makes First throw
            // InvalidOperationException.
            return (from kvp in Modules where kvp.Value.ModuleNumber.Equals(moduleNumber) select kvp).First().Value.ModuleType;
        }

        /// <summary>
        /// Gets the <see cref="ModuleInfo"/> based on the module number.
        /// </summary>
        /// <param name="moduleNumber">Module number (e.g. "9350").</param>
        /// <returns>The <see cref="ModuleInfo"/> object.</returns>
        public static ModuleInfo GetModuleInfoByModuleNumberString(string moduleNumber)
        {
            return Modules[GetModuleTypeFromModuleNumberString(moduleNumber)];
        }
    }

    /// <summary>
    /// Module object to hold the number of inputs and outputs.
    /// </summary>
    public class ModuleInfo
    {
        /// <summary>
        /// Gets/sets the <see cref="SafetyModuleType"/> of the module.
        /// </summary>
        public SafetyModuleType ModuleType { get; set; }

        /// <summary>
        /// Gets/sets the fully-qualified name of the module.
        /// </summary>
        public string ModuleName { get; set; } = string.Empty;

        /// <summary>
        /// Gets/sets the model number of the module (e.g. "9350").
        /// </summary>
        public string ModuleNumber { get; set; } = string.Empty;

        /// <summary>
        /// Gets/sets the number of digital inputs the module has.
        /// </summary>
        public int NumberOfDI { get; set; }

        /// <summary>
        /// Gets/sets the number of digital outputs the module has.
        /// </summary>
        public int NumberOfDO { get; set; }

        /// <summary>
        /// Gets/sets the number of analog inputs the module has.
        /// </summary>
        public int NumberOfAI { get; set; }

        /// <summary>
        /// Gets/sets the number of variables the module has.
        /// </summary>
        public int NumberOfVariables { get; set; }

        /// <summary>
        /// Gets/sets the number of state machine diagrams the module has.
        /// </summary>
        public int NumberOfStateMachineDiagrams { get; set; }
    }
}

/*
 * Checks ModuleCapabilities' lookups between SafetyModuleType values, module-number strings and
 * module info records.
 */
using System;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using Xunit;

namespace FunctionalSafety.Tests
{
    public class ModuleCapabilitiesTests
    {
        [Fact]
        public void ModuleNamesComeFromTheResources()
        {
            Assert.Contains("9350", ModuleCapabilities.GetModuleName(SafetyModuleType.NI9350));
            Assert.Contains("9351", ModuleCapabilities.GetModuleName(SafetyModuleType.NI9351));
        }

        [Fact]
        public void ModuleNumbersAndTypesMapBothWays()
        {
            // For every enum value, the number string maps back to the same type and to the
            // identical info object held in Modules.
            foreach (SafetyModuleType type in Enum.GetValues(typeof(SafetyModuleType)))
            {
                string number = ModuleCapabilities.GetModuleNumberAsString(type);
                Assert.Equal(type, ModuleCapabilities.GetModuleTypeFromModuleNumberString(number));
                Assert.Same(ModuleCapabilities.Modules[type], ModuleCapabilities.GetModuleInfoByModuleNumberString(number));
            }
            Assert.Equal(4, ModuleCapabilities.GetModuleInfoByModuleNumberString("9351").NumberOfAI);
        }

        [Fact]
        public void UnknownModuleNumberThrows()
        {
            // A number that names no module throws instead of returning a default.
            Assert.Throws<InvalidOperationException>(() => ModuleCapabilities.GetModuleTypeFromModuleNumberString("9352"));
        }
    }
}

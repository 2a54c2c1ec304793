using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.CompactRio.FunctionalSafety.Resources;

namespace NationalInstruments.CompactRio.FunctionalSafety.SourceModel
{
    /// <summary>
    /// Palette Type for SSM. The default ctor for PaletteType
    /// and its subclasses take no arguments and this is intentional.
    /// Overridden methods should describe the 
    /// palette behavior in a general manner and define no actual members.
    /// </summary>
    [ExportPaletteType("SsmPalette", "SsmPalettePaletteType",
        typeof(LocalizedStrings), "SsmPalette_DisplayName", false),
        PartCreationPolicy(CreationPolicy.Shared),
        PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    
    public class SsmPaletteType : PaletteType
    {
        /// <summary>
        /// Constructs a new SsmPaletteType
        /// </summary>
        public SsmPaletteType()
            : base()
        {
        }
    }
}

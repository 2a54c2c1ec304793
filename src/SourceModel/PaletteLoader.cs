/*
 * Registers a shared palette loader for "SsmPalette" at ProductLevel:Base. Its only customization
 * is the embedded resource path of the palette XML; ResourcePaletteLoader does the loading.
 */
using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.Shell;

namespace NationalInstruments.CompactRio.FunctionalSafety.SourceModel
{
    /// <summary>
    /// Loader class for the Base File palette.
    /// </summary>
    [ExportPaletteLoader("SsmPalette"), PartCreationPolicy(CreationPolicy.Shared), PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    internal class PaletteLoader : ResourcePaletteLoader
    {
        /// <inheritdoc />
        protected override string ResourcePath
        {
            // The path names an embedded resource, so it must match the manifest name of the XML
            // file exactly.
            get { return "NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.Palette.FiniteStateMachinePalette.xml"; }
        }
    }
}

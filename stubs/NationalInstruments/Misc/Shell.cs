// Stand-in for the host framework (NationalInstruments.Shell, .ContextualHelp; .Design, .Controls, .LabVIEW.VI, .SCTCommon, .CommonModel are only imported): palettes, documents, help (non-UI).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.Shell
{
    /// <summary>A type of document the shell can open.</summary>
    public interface IDocumentType
    {
    }

    /// <summary>A palette: a named set of entries the user places on a diagram.</summary>
    public abstract class PaletteType
    {
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportPaletteTypeAttribute : ExportAttribute
    {
        public ExportPaletteTypeAttribute(string paletteIdentifier, string paletteTypeName, Type resourceType, string displayNameKey, bool isDefault)
            : base(typeof(PaletteType))
        {
            PaletteIdentifier = paletteIdentifier;
            PaletteTypeName = paletteTypeName;
            ResourceType = resourceType;
            DisplayNameKey = displayNameKey;
            IsDefault = isDefault;
        }

        public string PaletteIdentifier { get; }

        public string PaletteTypeName { get; }

        public Type ResourceType { get; }

        public string DisplayNameKey { get; }

        public bool IsDefault { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportPaletteLoaderAttribute : ExportAttribute
    {
        public ExportPaletteLoaderAttribute(string paletteIdentifier) : base(typeof(ResourcePaletteLoader))
        {
            PaletteIdentifier = paletteIdentifier;
        }

        public string PaletteIdentifier { get; }
    }

    /// <summary>Reads a palette from an XML resource embedded in the loader's assembly.</summary>
    public abstract class ResourcePaletteLoader
    {
        protected abstract string ResourcePath { get; }

        /// <summary>The palette document; its entries are its descendant elements that carry a <c>Name</c> attribute.</summary>
        public XDocument LoadPalette()
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(ResourcePath)
                ?? throw new FileNotFoundException("Palette resource not found: " + ResourcePath))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>The names of the palette's entries, in document order.</summary>
        public IEnumerable<string> LoadEntryNames() =>
            LoadPalette().Root.Descendants().Select(e => (string)e.Attribute("Name")).Where(n => n != null).ToList();
    }
}

namespace NationalInstruments.ContextualHelp
{
    /// <summary>Where the online help of a plug-in lives.</summary>
    public interface IOnlineHelpSupport
    {
        string OnlineHelpLocatorUrl();

        string OnlineHelpVersion { get; }

        string OnlineHelpNamespace { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportOnlineHelpSupportAttribute : ExportAttribute
    {
        public ExportOnlineHelpSupportAttribute(double priority) : base(typeof(IOnlineHelpSupport))
        {
            Priority = priority;
        }

        public double Priority { get; }
    }
}

namespace NationalInstruments.Design
{
    public static class ClipboardFormatHelper
    {
        public static string RegisterClipboardFormat(string format, string description) => format;
    }

    public static class DragDrop
    {
        public const string NIDataFormatPrefix = "NationalInstruments.";
    }
}

namespace NationalInstruments.Core
{
    /// <summary>Where commands are presented (the stand-in has no UI).</summary>
    public interface ICommandPresentationContext
    {
    }
}
